/// <summary>
/// Seven scene kinds, numbered 0 (Logo) through 6 (GameEnd).
/// </summary>
public enum SceneType
{
	Logo,
	Loading,
	Cartoon,
	MainMenu,
	StoryMode,
	ClassicMode,
	GameEnd
}
