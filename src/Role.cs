using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One hero or monster of a RoleManager database: its look, its skills and its stats per level
/// (profileList[level - 1]; monsters have one entry).
/// </summary>
public class Role : MonoBehaviour
{
	public string key = string.Empty;
	public string nameKey = string.Empty;
	public string icon = string.Empty;
	public UIAtlas iconAtlas;
	public List<RoleProfile> profileList = new List<RoleProfile>();

	public SkillData firstSkill;
	public SkillData secondSkill;
	public SkillData thirdSkill;

	/// <summary>
	/// A boss with autoSkill uses its second skill every autoHappenTurns turns.
	/// </summary>
	public bool autoSkill;
	public int autoHappenTurns;
	public List<BattleEventData> attackEndEvents = new List<BattleEventData>();
}
