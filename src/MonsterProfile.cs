using System.Collections.Generic;

/// <summary>
/// A map monster: its role key in the monster database, boss flag, the mission it belongs to with
/// the dialogs played around the fight, and the events of its death in classic mode (deadEvent0
/// at its tile, deadEvent1 elsewhere).
/// </summary>
public class MonsterProfile : Profile
{
	public string monsterKey = string.Empty;
	public bool isBoss;
	public int missionId;
	public int beginMission;
	public int happyEnd;
	public int badEnd;
	public List<EeventHandler> deadEvent0 = new List<EeventHandler>();
	public List<EeventHandler> deadEvent1 = new List<EeventHandler>();

	/// <summary>
	/// A monster always stops the hero in front of it; the caller then offers the fight.
	/// </summary>
	public bool Encounter(NodeData stayIn, NodeData wantTo)
	{
		return false;
	}
}
