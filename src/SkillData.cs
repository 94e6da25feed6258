/*
 * BattleEventData describes one effect gated by chance. SkillData holds a skill's price, unlock
 * level, damage scaling and icons, with helpers for upgrade cost, unlock check and per-hit damage.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BattleEventData
{
	public BattleEventTypes type;
	public int intValue;
	public float floatValue;
	public string key = string.Empty;
	public bool affectSelf = true;
	[Range(0f, 1f)]
	public float odds = 1f;
	
	public string stringValue = string.Empty;
	
	// Methods
	public bool Try()
	{
		// Odds at or below 0 always fail and odds at or above 1 always succeed; otherwise the roll
		// succeeds when Random.value is below odds.
		if(odds <= 0f)
		{
			return false;
		}
		
		if(odds >= 1f)
		{
			return true;
		}
		
		return Random.value < odds;
	}
}

[System.Serializable]
public class SkillData : MonoBehaviour
{
	public int money;
	public int precondition;
	public bool timesOverlay;
	public bool affectOverlay;
	
	public string sKey = string.Empty;
	public string sName = string.Empty;
	public string sDesc = string.Empty;

	public int attackTurns = 1;
	public float multiple = 1f;
	public float growUp = 0.02f;
	
	public List<BattleEventData> skillEndEvents = new List<BattleEventData>();
	
	public string activeIconInSkillMenu = string.Empty;		// 技能菜单中可用时候
	public string inactiveIconInSkillMenu = string.Empty;
	public string activeIconInBattleRoom = string.Empty;		// 战斗界面中可用
	public string inactiveIconInBattleRoom = string.Empty;
	public int PayForLvUp(int wantLv, bool payDiamond = false)
	{
		// For wantLv 3 and money 50 the cost is floor(2 × 50 × 1.1) = 110; paying in diamonds is a
		// flat 100.
		return !payDiamond ? Mathf.FloorToInt((wantLv - 1) * money * 1.1f) : 100;
	}
	
	public bool UnLock(int lv)
	{
		return lv >= precondition;
	}
	
	public int CalculateDamange(int skLv, int dmg, int def)
	{
		// For multiple 1.5, growUp 0.02, skLv 6, dmg 100 and def 20, this gives 1.6 × 100 − 20 =
		// 140, or 70 per hit over 2 attackTurns. The division is integer division, and the result
		// goes negative when def is larger.
		int damage = Mathf.RoundToInt((multiple + (skLv - 1) * growUp) * dmg) - def;
		if(attackTurns > 1)
		{
			damage /= attackTurns;
		}
		return damage;
	}
	
	[ContextMenu("Clone")]
	public SkillData Clone()
	{
		SkillData sd = Instantiate(this) as SkillData;
		// Instantiate adds a clone suffix to the name, so the original name is copied back.
		sd.name = this.name;
		return sd;
	}
}
