// Stand-in for the NGUI UI plugin's sprite animation: shows its frames (sprite names) one after
// another on the object's UISprite at framesPerSecond of game time; a non-looping run ends by
// calling the finished callback.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	public int framesPerSecond = 30;
	public bool loop = true;
	public List<string> frames = new List<string>();

	float time;
	bool playing = true;
	EventDelegate.Callback onFinished;

	/// <summary>Called each time a non-looping run ends.</summary>
	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished = del;
	}

	/// <summary>Plays again from the first frame.</summary>
	public void ResetToBeginning()
	{
		time = 0f;
		playing = true;
		ShowFrame(0);
	}

	void Update()
	{
		if (!playing) return;
		time += Time.deltaTime;
		int index = Mathf.FloorToInt(time * framesPerSecond);
		if (index >= frames.Count && !loop)
		{
			playing = false;
			if (onFinished != null) onFinished();
		}
		else if (frames.Count > 0)
		{
			ShowFrame(index % frames.Count);
		}
	}

	void ShowFrame(int index)
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null && index < frames.Count) sprite.spriteName = frames[index];
	}
}
