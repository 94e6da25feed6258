using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A table of the Profile components under this object, by hashId once HashProfiles has run.
/// </summary>
public class ProfileManager : MonoBehaviour
{
	List<Profile> profiles = new List<Profile>();
	Dictionary<int, Profile> table = new Dictionary<int, Profile>();

	/// <summary>
	/// Rebuilds the table; with a repeated hashId the later profile wins.
	/// </summary>
	public void HashProfiles()
	{
		profiles.Clear();
		table.Clear();
		profiles.AddRange(GetComponentsInChildren<Profile>(true));
		foreach (Profile p in profiles)
		{
			table[p.hashId] = p;
		}
	}

	/// <summary>
	/// False, with profile null, when no profile has that id or it is not a T.
	/// </summary>
	public bool GetProfile<T>(int hashId, out T profile) where T : Profile
	{
		Profile p = null;
		table.TryGetValue(hashId, out p);
		profile = p as T;
		return profile != null;
	}

	public List<Profile> GetProfileList()
	{
		return profiles;
	}
}
