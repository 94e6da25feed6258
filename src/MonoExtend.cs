using UnityEngine;
using System.Collections;

/// <summary>
/// Delayed calls run as coroutines on the owner, so they follow game time and stop with it
/// (StopAllCoroutines, destroy, deactivate).
/// </summary>
public static class MonoExtend
{
	public static Coroutine YieldOneFrame(this MonoBehaviour mb, Callback callback)
	{
		return mb.YieldFrames(1, callback);
	}

	public static Coroutine YieldFrames(this MonoBehaviour mb, int frames, Callback callback)
	{
		return mb.StartCoroutine(WaitFrames(frames, callback));
	}

	public static Coroutine YieldSeconds(this MonoBehaviour mb, float seconds, Callback callback)
	{
		return mb.StartCoroutine(WaitSeconds(seconds, callback));
	}

	/// <summary>
	/// Shows the text one more character every interval seconds, then calls onFinished.
	/// </summary>
	public static Coroutine TweenText(this MonoBehaviour mb, float interval, string text, Callback<string> onUpdate, Callback onFinished)
	{
		return mb.StartCoroutine(TypeText(interval, text, onUpdate, onFinished));
	}

	static IEnumerator WaitFrames(int frames, Callback callback)
	{
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}
		callback();
	}

	static IEnumerator WaitSeconds(float seconds, Callback callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}

	static IEnumerator TypeText(float interval, string text, Callback<string> onUpdate, Callback onFinished)
	{
		for (int i = 1; i <= text.Length; i++)
		{
			yield return new WaitForSeconds(interval);
			onUpdate(text.Substring(0, i));
		}
		if (onFinished != null)
		{
			onFinished();
		}
	}
}
