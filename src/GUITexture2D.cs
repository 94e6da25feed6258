using UnityEngine;

/// <summary>
/// The full-screen fader kept by GlobalManager. Fade(true) darkens the screen over game time,
/// Fade(false) clears it; a new fade replaces a running one and its callback. content is a text
/// shown on the cover (e.g. "Saving..."); the cover, and so its text, is hidden once the screen is
/// clear.
/// </summary>
public class GUITexture2D : MonoBehaviour
{
	/// <summary>
	/// The full-screen widget whose alpha is faded, with labContent below it.
	/// </summary>
	public UIWidget cover;
	public UILabel labContent;

	public string content
	{
		get { return labContent.text; }
		set
		{
			labContent.text = value;
			labContent.gameObject.SetActive(!string.IsNullOrEmpty(value));
		}
	}

	void Awake()
	{
		content = labContent.text;
	}

	public void Fade(bool fadeIn, float time, Callback onFinished = null)
	{
		cover.gameObject.SetActive(true);
		TweenAlpha.Begin(cover.gameObject, time, fadeIn ? 1f : 0f).SetOnFinished(delegate {
			cover.gameObject.SetActive(fadeIn);
			if (onFinished != null)
			{
				onFinished();
			}
		}, true);
	}
}
