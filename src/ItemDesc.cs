using UnityEngine;

/// <summary>
/// Sits beside an ItemProfile: title is the name's localization key, key the name ItemManager uses
/// (CanUseItem/UseItem).
/// </summary>
public class ItemDesc : MonoBehaviour
{
	public string title = string.Empty;
	public string key = string.Empty;
}
