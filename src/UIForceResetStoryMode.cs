using UnityEngine;

/// <summary>
/// A save from before version 1.3 (no VersionKey13) must reset its story progress. The screen
/// asks (k657); accepting resets what SettingMenu's story reset resets, then tells so (k658) and
/// quits on the next accept. There is no way back: MainMenu waits for good behind it.
/// </summary>
public class UIForceResetStoryMode : MonoSingleton<UIForceResetStoryMode>
{
	public const string VersionKey = "VersionKey13";

	public GameObject rootGo;
	public UILabel labBody;
	public GameObject btnAccept;

	void Awake()
	{
		rootGo.SetActive(false);
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public bool NeedToReset()
	{
		return !PlayerPrefs.HasKey(VersionKey);
	}

	public void Open()
	{
		labBody.text = Localization.Get(Def.AksToResetStoryMode);
		UIEventListener.Get(btnAccept).onClick = delegate(GameObject go) {
			ResetStoryMode();
			labBody.text = Localization.Get(Def.ResetStoryModeOk);
			UIEventListener.Get(btnAccept).onClick = delegate(GameObject go2) {
				Application.Quit();
			};
		};
		rootGo.SetActive(true);
	}

	void ResetStoryMode()
	{
		// Parts 0-6 are the story stages; part 7 is classic mode, which keeps its save.
		var parts = GlobalManager.Instance.mapInfoList;
		var files = new System.Collections.Generic.List<string> { "Save/Missions/mission.unity3d", "Save/Preferences/user.unity3d" };
		for (int i = 0; i < parts.Count && i < UILoading.ClassicPart; i++)
		{
			files.Add("Save/" + parts[i].fileName + ".unity3d");
		}
		foreach (string file in files)
		{
			if (System.IO.File.Exists(Paths.savePath + file))
			{
				System.IO.File.Delete(Paths.savePath + file);
			}
		}
		UserManager.Instance.profile.ResetAllRoleLV();
		UserManager.Instance.itemMgr.ResetDoorKeyNumber();
		SettingMenu.DoNotSaveMissionsAndUserPrefs = true;
		PlayerPrefs.SetInt(VersionKey, 1);
	}
}
