using System.Collections.Generic;

/// <summary>
/// The saved form of UserPrefs: its counters as key and value pairs.
/// </summary>
[System.Serializable]
public class UserPrefsData
{
	public List<StringPairInt> ints = new List<StringPairInt>();
}
