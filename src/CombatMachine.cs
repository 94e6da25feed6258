/*
 * Keeps a use counter in PlayerPrefs under one key, read with a default of 0: SubTimes lowers it
 * only while it is above zero, and AddTimes adds only positive amounts.
 */
using UnityEngine;

public static class CombatMachine {
	public const string CombatMachineKey = "CombatMachine";
	public static  int GetTimes(){
		return PlayerPrefs.GetInt(CombatMachineKey, 0);
	}

	public static bool HasTimes(){
		return PlayerPrefs.GetInt(CombatMachineKey, 0) > 0;
	}

	public static bool SubTimes(){
		int times = PlayerPrefs.GetInt(CombatMachineKey, 0);
		if(times > 0){
			PlayerPrefs.SetInt(CombatMachineKey, times - 1);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false and writes nothing when v0 is zero or negative.
	/// </summary>
	public static bool AddTimes(int v0){
		if(v0 <= 0)
			return false;
		int times = PlayerPrefs.GetInt(CombatMachineKey, 0);
		PlayerPrefs.SetInt(CombatMachineKey, times + v0);
		return true;
	}
}
