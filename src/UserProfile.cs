using System.Collections.Generic;

/// <summary>
/// The saved player profile. A new one is the new-game profile: the three heroes at level 1 with
/// Miller owned and playing, starting gold and diamonds, and an empty bag. Each hero starts at the
/// full health of level 1 (Resources/Heroes.json); damage and defence are filled from the role
/// database (UserManager) when the main menu opens.
/// </summary>
[System.Serializable]
public class UserProfile
{
	public int currentRole = (int)RoleProfile.RoleName.Miller;
	public int glod = 1000;
	public int diamond = 20;
	public List<string> roleKeys = new List<string> { "miller", "bonita", "mary" };
	/// <summary>
	/// Above 0 when the hero at that index is owned.
	/// </summary>
	public List<int> lockingStates = new List<int> { 1, 0, 0 };
	public List<RoleProfile> roleList = new List<RoleProfile>();
	public List<StringPairInt> equipmentsInBag = new List<StringPairInt>();

	public UserProfile()
	{
		int[] startHealth = { 300, 260, 340 };
		for (int i = 0; i < roleKeys.Count; i++)
		{
			RoleProfile rp = new RoleProfile();
			rp.health = startHealth[i];
			rp.skillList.Add(new StringPairInt { key = "first", val = 1 });
			rp.skillList.Add(new StringPairInt { key = "second", val = 1 });
			rp.skillList.Add(new StringPairInt { key = "third", val = 1 });
			roleList.Add(rp);
		}
	}

	/// <summary>
	/// Story reset: every hero back to level 1 with no experience; gear, skills, gems, owned heroes
	/// and money stay.
	/// </summary>
	public void ResetAllRoleLV()
	{
		foreach (RoleProfile rp in roleList)
		{
			rp.level = 1;
			rp.experience = 0;
		}
	}
}
