using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Role database: the Role components under this object, found by key once Hash has run.
/// </summary>
public class RoleManager : MonoBehaviour
{
	Dictionary<string, Role> roles = new Dictionary<string, Role>();

	/// <summary>
	/// Rebuilds the table, so calling it again after the children changed is safe.
	/// </summary>
	public void Hash()
	{
		roles.Clear();
		foreach (Role r in GetComponentsInChildren<Role>(true))
		{
			roles[r.key] = r;
		}
	}

	/// <summary>
	/// Null for an unknown key.
	/// </summary>
	public Role GetRole(string key)
	{
		Role r = null;
		roles.TryGetValue(key, out r);
		return r;
	}
}
