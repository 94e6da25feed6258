// Stand-in for the FingerGestures input plugin: the host's swipes and drawn shapes become the
// finger and gesture messages (OnFingerDown/Move/Up, OnFingerHover, OnCustomGesture) sent to the
// objects that carry a FingerGesturesReceiver. Shapes are not recognised: the host names them.
using UnityEngine;

public static class FingerGestures
{
	/// <summary>Distance between the sampled finger positions of a swipe (screen units).</summary>
	const float sampleStep = 5f;

	public class Finger
	{
		public Vector2 PreviousPosition { get; internal set; }
	}

	/// <summary>
	/// Host input: a finger goes down at from, moves along the segment to to and goes up. Each time
	/// it comes over a collider (ray along +z, screen and world coordinates being the same) a
	/// receiver gets OnFingerHover with phase Enter.
	/// </summary>
	public static void Swipe(Vector2 from, Vector2 to)
	{
		Finger finger = new Finger { PreviousPosition = from };
		Send("OnFingerDown", new FingerDownEvent(), finger, from);
		foreach (FingerGesturesReceiver receiver in Receivers())
		{
			receiver.hovered = null;
		}
		Hover(finger, from);
		int steps = Mathf.Max(1, (int)System.Math.Ceiling(Vector3.Distance(from, to) / sampleStep));
		for (int i = 1; i <= steps; i++)
		{
			Vector2 at = Vector3.Lerp(from, to, (float)i / steps);
			Send("OnFingerMove", new FingerMotionEvent(), finger, at);
			Hover(finger, at);
			finger.PreviousPosition = at;
		}
		Send("OnFingerUp", new FingerUpEvent(), finger, to);
	}

	/// <summary>
	/// Host input: a finger draws the shape named templateName at at (down, move, up), then the
	/// receivers get OnCustomGesture with that template recognised.
	/// </summary>
	public static void Draw(string templateName, Vector2 at)
	{
		Finger finger = new Finger { PreviousPosition = at };
		Send("OnFingerDown", new FingerDownEvent(), finger, at);
		Send("OnFingerMove", new FingerMotionEvent(), finger, at);
		Send("OnFingerUp", new FingerUpEvent(), finger, at);
		PointCloudGesture gesture = new PointCloudGesture { Position = at };
		gesture.RecognizedTemplate = new PointCloudGestureTemplate { name = templateName };
		foreach (FingerGesturesReceiver receiver in Receivers())
		{
			receiver.gameObject.SendMessage("OnCustomGesture", gesture);
		}
	}

	static FingerGesturesReceiver[] Receivers()
	{
		return Object.FindObjectsOfType<FingerGesturesReceiver>();
	}

	static void Send(string message, FingerEvent e, Finger finger, Vector2 at)
	{
		e.Finger = finger;
		e.Position = at;
		foreach (FingerGesturesReceiver receiver in Receivers())
		{
			receiver.gameObject.SendMessage(message, e);
		}
	}

	/// <summary>Sends Enter to each receiver whose raycast at the finger hits another collider than before.</summary>
	static void Hover(Finger finger, Vector2 at)
	{
		Ray ray = new Ray(new Vector3(at.x, at.y, -10000f), Vector3.forward);
		foreach (FingerGesturesReceiver receiver in Receivers())
		{
			RaycastHit hit;
			Collider now = Physics.Raycast(ray, out hit, Mathf.Infinity, receiver.raycastMask) ? hit.collider : null;
			if (now != null && now != receiver.hovered)
			{
				FingerHoverEvent e = new FingerHoverEvent { Phase = FingerHoverPhase.Enter, Finger = finger, Position = at };
				receiver.gameObject.SendMessage("OnFingerHover", e);
			}
			receiver.hovered = now;
		}
	}
}

/// <summary>Put on an object to have it receive the finger and gesture messages.</summary>
public class FingerGesturesReceiver : MonoBehaviour
{
	/// <summary>Layers (bit per layer) whose colliders the hover raycast sees; -1 is all.</summary>
	public int raycastMask = -1;

	internal Collider hovered;
}

public class FingerEvent
{
	public FingerGestures.Finger Finger { get; set; }
	public Vector2 Position { get; set; }
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
}

public class FingerMotionEvent : FingerEvent
{
}

public enum FingerHoverPhase { Enter }

public class FingerHoverEvent : FingerEvent
{
	public FingerHoverPhase Phase { get; internal set; }
}

public abstract class Gesture
{
	public Vector2 Position { get; internal set; }
}

public class PointCloudGesture : Gesture
{
	public PointCloudGestureTemplate RecognizedTemplate { get; set; }
}

/// <summary>A shape that can be drawn, known by its name.</summary>
public class PointCloudGestureTemplate : Object
{
}
