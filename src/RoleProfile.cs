using System.Collections.Generic;

/// <summary>
/// Stats of a hero or a monster at one level. In the role database experience is what the next
/// level needs and buy the gold a monster gives; in the saved profile experience is what the hero
/// has gathered, red and blue the gems taken (3 attack or 3 defence each).
/// </summary>
[System.Serializable]
public class RoleProfile
{
	/// <summary>
	/// Hero index in UserProfile.roleList and roleKeys.
	/// </summary>
	public enum RoleName
	{
		Miller = 0,
		Bonita = 1,
		Mary = 2,
	}

	public int level = 1;
	public int health;
	public int damage;
	public int defence;
	public int experience;
	public int buy;
	public int red;
	public int blue;
	public StringPairInt head;
	public StringPairInt weapon;
	public StringPairInt cuirass;
	/// <summary>
	/// One entry per skill in the order first, second, third; val is the skill level.
	/// </summary>
	public List<StringPairInt> skillList = new List<StringPairInt>();

	/// <summary>
	/// A deep copy, so a fight can change the copy without touching the database entry.
	/// </summary>
	public RoleProfile Clone()
	{
		RoleProfile rp = (RoleProfile)MemberwiseClone();
		rp.head = Copy(head);
		rp.weapon = Copy(weapon);
		rp.cuirass = Copy(cuirass);
		rp.skillList = skillList.ConvertAll(Copy);
		return rp;
	}

	/// <summary>
	/// The battle prompt's text: HP, ATK and DEF on three lines.
	/// </summary>
	public string GetMonsterInfo()
	{
		return Localization.Get(Def.HpIs) + health + "\n" + Localization.Get(Def.AtkIs) + damage + "\n" + Localization.Get(Def.DefIs) + defence;
	}

	static StringPairInt Copy(StringPairInt spi)
	{
		return spi == null ? null : new StringPairInt { key = spi.key, val = spi.val };
	}
}
