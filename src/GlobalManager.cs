/*
 * Central scene object holding static links to the loader, mover, map manager and player, plus
 * lists of map parts, profile managers, role prefabs, fx clips and loaded dialogs. Awake
 * initialises the play-game handler, hashes the item, monster and event profiles, restores both
 * sound switches from PlayerPrefs, and picks a language on a first run. mapIndex selects the
 * current MapPart, with -1 meaning none has been chosen.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MapPart{
	public int startX = 0;
	public int startY = 0;
	public bool activeCould = false;
	public string fileName = string.Empty;
	public string bossName = string.Empty;
	public Color bgColor = Color.black;
}

public class GlobalManager : MonoSingleton<GlobalManager> {

	public MoreAppHandler moreAppHandler;

	public static LoadToPlay loadToPlay;

	public static MoveController mover;

	public static MapManager mapMgr;

	public static bool playBgm = true;
	public static bool playFxSound = true;

	public static RoleAnimInMap playerAnim;
	public static GameObject roleInMapGo;

	//-1 for undefined
	public static int mapIndex = -1;
	/// <summary>
	/// Does nothing when fx sound is off. A clip name that is not in fxClips only logs a warning.
	/// </summary>
	public void PlayFxSound(string sName){
		if(!playFxSound) return;
		AudioClip clip = GetFxSound(sName);
		if(clip != null){
			NGUITools.PlaySound(clip);
		}else
			Debug.LogWarning(string.Format("Not Find fxSound's Name [{0}]", sName));
	}

	public void ResetMapPart(){
		mapIndex = -1;
	}

	/// <summary>
	/// Indexes mapInfoList directly, so SetMapPart must have set a valid index first; after
	/// ResetMapPart the index is -1.
	/// </summary>
	public MapPart GetMapPart(){
		return mapInfoList[mapIndex];
	}
	
	public MapPart SetMapPart(int index){
		mapIndex = index;
		return mapInfoList[mapIndex];
	}

	public Font font0;
	public Font font1;
	
	[HideInInspector]
	public ProfileManager doorMgr;
	public ProfileManager itemMgr;
	public ProfileManager monsterMgr;
	public ProfileManager eventMgr;
	[HideInInspector]
	public ProfileManager npcMgr;
	[HideInInspector]
	public ProfileManager dengzhuMgr;

	public List<MapPart> mapInfoList = new List<MapPart>();

	public RolePrefabs rolePrefabsInRoom;
	[HideInInspector]
	public RolePrefabs bossInMap;
	[HideInInspector]
	public RolePrefabs monsterInMap;
	[HideInInspector]
	public RolePrefabs monsterInRoom;

	private List<DialogItem> allDialogs = new List<DialogItem>();
	
	/// <summary>
	/// rolePrefabsInRoom must be assigned, since its lookup runs with no null check.
	/// </summary>
	public GameObject GetRolePrefabInRoom(string key){
		return rolePrefabsInRoom.GetGO(key);
	}

	public GameObject AddRoleInRoom(GameObject parent, int index){
		return NGUITools.AddChild(parent, GetRolePrefabInRoom(UserManager.Instance.GetRoleKey(index)));
	}

	/// <summary>
	/// Returns the first dialog with a matching id, or null if none matches.
	/// </summary>
	public DialogItem GetDialog(int id){
		DialogItem dialog = null;
		for(int i=0, imax=allDialogs.Count; i<imax; ++i){
			dialog = allDialogs[i];
			if(dialog.id == id)
				return dialog;
		}
		return null; 
	}

	public GUITexture2D guiFader;

	public List<AudioClip> fxClips = new List<AudioClip>();

	public AudioClip GetFxSound(string soundName){
		AudioClip clip = null;
		for(int i = 0, imax = fxClips.Count; i < imax; ++i){
			clip = fxClips[i];
			if(clip.name == soundName) return clip;
		}
		return null;
	}

	/// <summary>
	/// Clears the old dialog set before adding, so only dialogs under go can be found afterwards.
	/// </summary>
	public void AddDialogItems(GameObject go){
		RemoveDialogItems();
		allDialogs.AddRange(go.GetComponentsInChildren<DialogItem>());
	}

	public void RemoveDialogItems(){
		allDialogs.Clear();
	}

	/// <summary>
	/// Saves 1 or 0 so Awake can restore the setting. It also enables or disables the AudioSource
	/// on an object tagged BGM, if one exists.
	/// </summary>
	public void EnableBGM(bool active){
		playBgm = active;
		PlayerPrefs.SetInt("playBgm", active ? 1 : 0);
		GameObject bgmGo = GameObject.FindWithTag("BGM");
		if(bgmGo != null){
			AudioSource s = bgmGo.GetComponent<AudioSource>();
			if(s != null) s.enabled = active;
		}
	}
	
	/// <summary>
	/// Besides saving the flag, this sets NGUI's global sound volume to 1 or 0.
	/// </summary>
	public void EnableFxSound(bool active){
		playFxSound = active;
		PlayerPrefs.SetInt("playFxSound", active ? 1 : 0);
		NGUITools.soundVolume = active ? 1f : 0f;
	}   

	void Awake(){
		PlayGameHandler.GetInstance.Init();

		itemMgr.HashProfiles();
		monsterMgr.HashProfiles();
		eventMgr.HashProfiles();

		// Missing keys default to 1, so both kinds of sound start on.
		playBgm = PlayerPrefs.GetInt("playBgm", 1) > 0;
		playFxSound = PlayerPrefs.GetInt("playFxSound", 1) > 0;

	    NGUITools.soundVolume = playFxSound ?  1f : 0f;
		// Only when no Language key is stored: a Chinese system language selects Chinese, and any
		// other selects English.
		if(!PlayerPrefs.HasKey("Language"))
			Localization.language = Application.systemLanguage == SystemLanguage.Chinese ? "Chinese" : "English";
	}
}
