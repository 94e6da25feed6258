using UnityEngine;

/// <summary>
/// The rating prompt. Rating or "never" stores DontShowAgain = 1, so MainMenu stops asking; "later"
/// only closes it, and it asks again next run.
/// </summary>
public class UIComment : MonoSingleton<UIComment>
{
	public string url;
	public GameObject rootGo;
	public GameObject btnRate;
	public GameObject btnLater;
	public GameObject btnNever;

	void Awake()
	{
		rootGo.SetActive(false);
		UIEventListener.Get(btnRate).onClick = delegate(GameObject go) {
			Close(true);
			Application.OpenURL(url);
		};
		UIEventListener.Get(btnLater).onClick = delegate(GameObject go) {
			Close(false);
		};
		UIEventListener.Get(btnNever).onClick = delegate(GameObject go) {
			Close(true);
		};
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Open()
	{
		rootGo.SetActive(true);
	}

	public bool IsActive()
	{
		return rootGo.activeSelf;
	}

	void Close(bool dontShowAgain)
	{
		if (dontShowAgain)
		{
			PlayerPrefs.SetInt(Def.DontShowAgain, 1);
		}
		rootGo.SetActive(false);
	}
}
