/*
 * Gathers the Equipment components under this object into one list and answers lookups by hashKey
 * or by combination type, scanning the list linearly each time.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentManager : MonoBehaviour {

	[HideInInspector]
	public List<Equipment> equipmentsInDB = new List<Equipment>();

	/// <summary>
	/// Appends without clearing first, so each call adds the children again. Lookups still return
	/// the first match.
	/// </summary>
	public void Hash(){
		equipmentsInDB.AddRange(GetComponentsInChildren<Equipment>());
	}

	/// <summary>
	/// Returns the first entry whose hashKey equals key. If none matches, it logs a warning and
	/// returns null.
	/// </summary>
	public Equipment GetEquipmentInDB(string key){
		Equipment e = null;
		for(int i = 0, imax = equipmentsInDB.Count; i < imax; ++i){
			e = equipmentsInDB[i];
			if(e.hashKey == key)
				return e;
		}
		Debug.LogWarning ("[Error] can not find equip in database, key = " + key);
		return null;
	}

	public List<Equipment> GetEquipmentsInDB(EquipCombinationTypes type){
		List<Equipment> res = new List<Equipment>();
		Equipment equip = null;
		for(int i = 0, imax = equipmentsInDB.Count; i < imax; ++i){
			equip = equipmentsInDB[i];
			if(equip.combination == type)
				res.Add(equip);
		}
		return res;
	}

	void OnDestroy(){
		equipmentsInDB.Clear();
	}
}
