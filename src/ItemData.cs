/*
 * A serializable pair of an item hash id and an amount, with no behaviour of its own.
 */
using UnityEngine;

[System.Serializable]
public class ItemData {
	public int hashId;
	public int amount;
}
