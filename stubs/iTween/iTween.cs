// Stand-in for the iTween tweening plugin: each call adds an iTween component to the target that
// runs over game time (after "delay") for "time" seconds, then calls back by SendMessage
// ("onupdate" with the value, "oncomplete"; to "onupdatetarget"/"oncompletetarget" or the target).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInCubic, easeInBack, easeOutBack }

	enum Kind { Move, Scale, Value, Punch }

	Kind kind;
	Hashtable args;
	EaseType ease = EaseType.linear;
	float time = 1f, delay, elapsed;
	bool begun;
	Vector3[] points;	// Move: the path; Scale: from, to; Punch: start, amount
	float from, to;		// Value

	/// <summary>Argument table from name, value pairs (names in any case).</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	/// <summary>Moves to the world "position", or through the points of "path".</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Move, args);
	}

	/// <summary>Scales to the local "scale".</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Scale, args);
	}

	/// <summary>Counts from "from" to "to" as floats (int bounds too), sending each value with onupdate.</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Value, args);
	}

	/// <summary>Shakes the local position by amount, settling back within time.</summary>
	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.Punch, Hash("amount", amount, "time", time));
	}

	/// <summary>Stops and removes the tweens of target.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween.enabled = false;
			Destroy(tween);
		}
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
		if (args.Contains("time")) tween.time = Convert.ToSingle(args["time"]);
		if (args.Contains("delay")) tween.delay = Convert.ToSingle(args["delay"]);
		if (args.Contains("easetype")) tween.ease = (EaseType)args["easetype"];
	}

	void Update()
	{
		if (elapsed < delay)
		{
			elapsed += Time.deltaTime;
			return;
		}
		if (!begun)
		{
			begun = true;
			elapsed = 0f;
			TakeStart();
		}
		elapsed += Time.deltaTime;
		float p = time > 0f ? Math.Min(1f, elapsed / time) : 1f;
		Apply(p, Ease(p));
		if (p < 1f) return;
		enabled = false;
		Destroy(this);
		Send("oncomplete", null);
	}

	void TakeStart()
	{
		switch (kind)
		{
			case Kind.Move:
				points = args["path"] as Vector3[] ?? new Vector3[] { transform.position, (Vector3)args["position"] };
				break;
			case Kind.Scale:
				points = new Vector3[] { transform.localScale, (Vector3)args["scale"] };
				break;
			case Kind.Value:
				from = Convert.ToSingle(args["from"]);
				to = Convert.ToSingle(args["to"]);
				break;
			case Kind.Punch:
				points = new Vector3[] { transform.localPosition, (Vector3)args["amount"] };
				break;
		}
	}

	void Apply(float p, float e)
	{
		switch (kind)
		{
			case Kind.Move:
				float s = e * (points.Length - 1);
				int i = Mathf.Clamp((int)s, 0, points.Length - 2);
				transform.position = points[i] + (points[i + 1] - points[i]) * (s - i);
				break;
			case Kind.Scale:
				transform.localScale = points[0] + (points[1] - points[0]) * e;
				break;
			case Kind.Value:
				float v = from + (to - from) * e;
				Send("onupdate", v);
				break;
			case Kind.Punch:
				transform.localPosition = points[0] + points[1] * ((float)Math.Sin(p * Math.PI * 4.0) * (1f - p));
				break;
		}
	}

	float Ease(float p)
	{
		const float s = 1.70158f;
		switch (ease)
		{
			case EaseType.easeInCubic:
				return p * p * p;
			case EaseType.easeInBack:
				return p * p * ((s + 1f) * p - s);
			case EaseType.easeOutBack:
				p -= 1f;
				return p * p * ((s + 1f) * p + s) + 1f;
			default:
				return p;
		}
	}

	void Send(string key, object value)
	{
		string method = args[key] as string;
		if (method == null) return;
		GameObject target = args[key + "target"] as GameObject;
		if (target == null) target = gameObject;
		target.SendMessage(method, value);
	}
}
