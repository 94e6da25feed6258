using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Prefabs of heroes or monsters, each named after its role key.
/// </summary>
public class RolePrefabs : MonoBehaviour
{
	public List<GameObject> prefabs = new List<GameObject>();

	/// <summary>
	/// Null when no prefab has that name.
	/// </summary>
	public GameObject GetGO(string key)
	{
		return prefabs.Find(go => go != null && go.name == key);
	}
}
