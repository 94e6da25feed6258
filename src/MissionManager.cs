using System.Collections.Generic;

/// <summary>
/// The missions are the Mission components under this object; their states are saved in
/// Save/Missions/mission.unity3d.
/// </summary>
public class MissionManager : MonoSingleton<MissionManager>
{
	static string path
	{
		get { return Paths.savePath + "Save/Missions/mission.unity3d"; }
	}

	Mission[] missions
	{
		get { return GetComponentsInChildren<Mission>(true); }
	}

	/// <summary>
	/// Null when no mission has that id.
	/// </summary>
	public Mission GetMission(int id)
	{
		foreach (Mission m in missions)
		{
			if (m.id == id)
			{
				return m;
			}
		}
		return null;
	}

	/// <summary>
	/// True while a finished mission's award waits to be taken.
	/// </summary>
	public bool HasFinishedMission()
	{
		foreach (Mission m in missions)
		{
			if (m.state == 3)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Puts back the saved states; without a save the states the missions start with stand.
	/// </summary>
	public void LoadData()
	{
		List<MissionInfo> infos = null;
		if (SaveOrLoad.Load(path, false, out infos))
		{
			foreach (MissionInfo info in infos)
			{
				Mission m = GetMission(info.id);
				if (m != null)
				{
					m.state = info.state;
				}
			}
		}
	}

	public void SaveData()
	{
		List<MissionInfo> infos = new List<MissionInfo>();
		foreach (Mission m in missions)
		{
			infos.Add(new MissionInfo { id = m.id, state = m.state });
		}
		SaveOrLoad.Save(path, infos);
	}
}
