/// <summary>
/// A key with a number: an equipment key with its level, a skill with its level, a saved counter.
/// A null pair or one without a key is an empty slot.
/// </summary>
[System.Serializable]
public class StringPairInt
{
	public string key = string.Empty;
	public int val;

	public static bool IsNullOrEmpty(StringPairInt spi)
	{
		return spi == null || string.IsNullOrEmpty(spi.key);
	}
}
