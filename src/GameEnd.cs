using UnityEngine;

/// <summary>
/// The end scene. MapManager sets storyMode when a map starts, so the ending of the mode last
/// played is shown; the back button returns to the main menu.
/// </summary>
public class GameEnd : MonoBehaviour
{
	public static bool storyMode;

	public GameObject storyEnd;
	public GameObject classicEnd;
	public GameObject btnBack;

	void Start()
	{
		storyEnd.SetActive(storyMode);
		classicEnd.SetActive(!storyMode);
		// The scene arrives on a black screen; the back button works only once it has faded out.
		GlobalManager.Instance.guiFader.Fade(false, 0.3f, delegate {
			UIEventListener.Get(btnBack).onClick = delegate(GameObject go) {
				UIEventListener.Get(btnBack).onClick = null;
				GlobalManager.Instance.guiFader.Fade(true, 0.3f, delegate {
					UILoading.LoadLevel(SceneType.MainMenu);
				});
			};
		});
	}
}
