using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The common minion: a fallback map prefab, and the skin each monster key wears on it. keys and
/// skins are parallel lists.
/// </summary>
public class XiaoGuai : MonoBehaviour
{
	public GameObject prefab;
	public List<string> keys = new List<string>();
	public List<string> skins = new List<string>();

	/// <summary>
	/// Empty when the key has no skin of its own, so the prefab's skin stays.
	/// </summary>
	public string GetSkin(string monsterKey)
	{
		int i = keys.IndexOf(monsterKey);
		return i >= 0 && i < skins.Count ? skins[i] : string.Empty;
	}
}
