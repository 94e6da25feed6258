/*
 * Describes one equipment entry as a scene component. It carries display keys, a rate grade, a
 * slot type and base buy price and stats, plus static formulas that scale cost and stats by level.
 */
using UnityEngine;

public class Equipment : MonoBehaviour {

	public string hashKey = string.Empty;
	[HideInInspector]
	public string nameKey = string.Empty;
	[HideInInspector]
	public string descKey = string.Empty;
	[HideInInspector]
	public string icon = string.Empty;
	[HideInInspector]
	public UIAtlas atlas = null;
	public EquipmentType equipmentType;
	public RateType rateType = RateType.Normal;
	/// <summary>
	/// Maps rateType to a letter grade from Normal C up to Super S. Any other value gives "-".
	/// </summary>
	public string rateTypeText{
		get{
			if(rateType == RateType.Normal) return "C";
			else if(rateType == RateType.Good) return "B";
			else if(rateType == RateType.High) return "A";
			else if(rateType == RateType.Super) return "S";
			return "-";
		}
	}

	public EquipCombinationTypes combination;
	public int buy = 0;
	public int health = 0;
	public int damage = 0;
	public int defence = 0;

	/// <summary>
	/// Example: wantLv 3 with buy 100 gives floor(2 * 100 * 1.1) = 220, while wantLv 1 costs 0.
	/// </summary>
	public static int CalculatePay(int wantLv, int buy){
		return Mathf.FloorToInt((wantLv - 1) * buy * 1.1f);
	}

	public static int CalculateDiamondPay(int curLv){
		return 10 * curLv;
	}

	/// <summary>
	/// Level 1 returns the base stat unchanged, and higher levels use floor((lv - 1) * base * 1.2).
	/// For base 50 that gives 60 at level 2 and 120 at level 3.
	/// </summary>
	public static int CalculateStat(int lv, int baseStat){
		if(lv == 1)
			return baseStat;
		return  Mathf.FloorToInt((lv - 1) * baseStat * 1.2f);
	}
}
