// Stand-in for the NGUI UI plugin's tweens: a tween component moves its value from `from` to
// `to` over `duration` seconds of game time, then applies the end value, disables itself and
// calls its finished callback (dropped after the call when set as one-shot).
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float factor;
	EventDelegate.Callback onFinished;
	bool oneShot;

	/// <summary>The only finished callback from now on; a one-shot one is dropped once called.</summary>
	public void SetOnFinished(EventDelegate.Callback del, bool oneShot)
	{
		onFinished = del;
		this.oneShot = oneShot;
	}

	protected abstract void Sample(float factor);

	/// <summary>The tween T of go (added if missing), restarted with a new duration.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.factor = 0f;
		tween.enabled = true;
		return tween;
	}

	void Update()
	{
		factor = duration > 0f ? System.Math.Min(1f, factor + Time.deltaTime / duration) : 1f;
		Sample(factor);
		if (factor < 1f) return;
		enabled = false;
		EventDelegate.Callback del = onFinished;
		if (oneShot) onFinished = null;
		if (del != null) del();
	}
}

/// <summary>Tweens the local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from, to;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}

	protected override void Sample(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}

	protected override void Sample(float factor)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}

/// <summary>Tweens the alpha of the first widget on the object or below it.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		UIWidget widget = go.GetComponentInChildren<UIWidget>();
		tween.from = widget != null ? widget.alpha : 1f;
		tween.to = alpha;
		return tween;
	}

	protected override void Sample(float factor)
	{
		UIWidget widget = GetComponentInChildren<UIWidget>();
		if (widget != null) widget.alpha = from + (to - from) * factor;
	}
}
