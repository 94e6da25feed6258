using UnityEngine;

/// <summary>
/// Base of the game's panels. Awake runs the subclass's OnAwake, then shows rootGo only when the
/// panel is open, so a panel that sets OpenState.Closed in OnAwake starts hidden.
/// </summary>
public class UIBehaviour : MonoBehaviour
{
	public enum OpenState
	{
		Closed,
		Opened
	}

	/// <summary>
	/// Layer of paused buttons; the UI camera takes no clicks on it.
	/// </summary>
	public static int PausedLayer = 8;
	public static int ResumeLayer = 5;

	public GameObject rootGo;
	public OpenState openState = OpenState.Opened;

	void Awake()
	{
		OnAwake();
		if (rootGo != null)
		{
			rootGo.SetActive(openState == OpenState.Opened);
		}
	}

	protected virtual void OnAwake()
	{
	}

	public virtual void Open(bool active)
	{
		openState = active ? OpenState.Opened : OpenState.Closed;
		if (rootGo != null)
		{
			rootGo.SetActive(active);
		}
	}

	public virtual void OnPause()
	{
		if (rootGo != null)
		{
			NGUITools.SetLayer(rootGo, PausedLayer);
		}
	}

	public virtual void OnResume()
	{
		if (rootGo != null)
		{
			NGUITools.SetLayer(rootGo, ResumeLayer);
		}
	}
}
