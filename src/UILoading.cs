using UnityEngine;

/// <summary>
/// The loading scene between two scenes (scene names are the SceneType names). LoadLevel first
/// loads the "Loading" scene, so the old scene is gone, and has saved, before anything for the
/// next one is made. There UILoading deletes the classic saves when asked, makes the stage content
/// (prefab "LoadToPlay" + map part) and the hero's map prefab ("RoleInMap_" + role key) for a map
/// scene, both kept across the load until MapManager destroys them, and loads the scene asked for.
/// Map part 7, the classic part, plays in the ClassicMode scene: the classic code lives there.
/// </summary>
public class UILoading : MonoBehaviour
{
	public const int ClassicPart = 7;

	public static bool deleteClassicData;

	static SceneType next;

	public static void LoadLevel(SceneType scene)
	{
		next = scene;
		Application.LoadLevel(SceneType.Loading.ToString());
	}

	/// <summary>
	/// Deletes the classic stats and the classic map save; the next classic run starts anew.
	/// </summary>
	public static void DeleteClassicData()
	{
		string[] files = { "Save/Classic/data.unity3d", "Save/" + GlobalManager.Instance.mapInfoList[ClassicPart].fileName + ".unity3d" };
		foreach (string file in files)
		{
			if (System.IO.File.Exists(Paths.savePath + file))
			{
				System.IO.File.Delete(Paths.savePath + file);
			}
		}
	}

	void Start()
	{
		if (deleteClassicData)
		{
			deleteClassicData = false;
			DeleteClassicData();
		}
		if (next == SceneType.StoryMode && GlobalManager.mapIndex == ClassicPart)
		{
			next = SceneType.ClassicMode;
		}
		if (next == SceneType.StoryMode || next == SceneType.ClassicMode)
		{
			GlobalManager.loadToPlay = Keep("LoadToPlay" + GlobalManager.mapIndex).GetComponent<LoadToPlay>();
			GlobalManager.roleInMapGo = Keep("RoleInMap_" + UserManager.Instance.GetRoleKey());
		}
		Application.LoadLevel(next.ToString());
	}

	static GameObject Keep(string prefab)
	{
		GameObject go = (GameObject)Instantiate(Resources.Load<GameObject>(prefab));
		DontDestroyOnLoad(go);
		return go;
	}
}
