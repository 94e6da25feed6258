using System.Collections.Generic;

/// <summary>
/// Saved game counters by key (boss beaten, kills, mission parameters, ...). A key never set
/// reads 0.
/// </summary>
public class UserPrefs
{
	Dictionary<string, int> ints = new Dictionary<string, int>();

	public int GetInt(string key)
	{
		int val;
		ints.TryGetValue(key, out val);
		return val;
	}

	public void SetInt(string key, int val)
	{
		ints[key] = val;
	}

	/// <summary>
	/// True when the key was set; with nonZero, only when it was set to something other than 0.
	/// </summary>
	public bool HasInt(string key, bool nonZero)
	{
		int val;
		return ints.TryGetValue(key, out val) && (!nonZero || val != 0);
	}

	/// <summary>
	/// Replaces every counter with the saved ones.
	/// </summary>
	public void HashData(UserPrefsData data)
	{
		ints.Clear();
		foreach (StringPairInt spi in data.ints)
		{
			ints[spi.key] = spi.val;
		}
	}

	/// <summary>
	/// The counters to save; name (the callers pass "user") is not kept.
	/// </summary>
	public UserPrefsData GetData(string name)
	{
		UserPrefsData data = new UserPrefsData();
		foreach (KeyValuePair<string, int> kv in ints)
		{
			data.ints.Add(new StringPairInt { key = kv.Key, val = kv.Value });
		}
		return data;
	}
}
