/// <summary>
/// One line of a dialog; speaker and words are localization keys.
/// </summary>
[System.Serializable]
public class DialogPart
{
	public string speaker = string.Empty;
	public string words = string.Empty;

	public string GetSpeaker()
	{
		return Localization.Get(speaker);
	}

	public string GetWords()
	{
		return Localization.Get(words);
	}
}
