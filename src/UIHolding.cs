using UnityEngine;

/// <summary>
/// Holds the UI while a bundle screen loads: Open(true) shows the cover of the current scene (if
/// it has one) and IsActive tells the menus to drop clicks until Open(false). The hold ends with
/// the cover's scene, so a load cut short by a scene change cannot lock the next scene.
/// </summary>
public class UIHolding : MonoBehaviour
{
	static UIHolding instance;
	static bool holding;

	public GameObject rootGo;

	public static bool IsActive()
	{
		return holding;
	}

	public static void Open(bool active)
	{
		holding = active;
		if (instance != null)
		{
			instance.rootGo.SetActive(active);
		}
	}

	void Awake()
	{
		instance = this;
		rootGo.SetActive(holding);
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			holding = false;
		}
	}
}
