/*
 * Holds one bag item's equip flag with its role, type and bag indices.
 */
using UnityEngine;

public class EquipInBag{
	public bool isEquiped = false;
	public int roleIndex;
	public int typeIndex;
	public int inBagIndex;
}
