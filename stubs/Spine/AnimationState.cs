// Stand-in for the Spine runtime (spine-csharp): the animation data a skeleton carries (name,
// duration, timed events) and the AnimationState that plays one animation over game time,
// raising its events (never in the frame it was started) and Complete at its end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class AnimationState
	{
		public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event EventDelegate Event;
		/// <summary>Raised each time the animation reaches its end (a non-looping one then stops).</summary>
		public event CompleteDelegate Complete;

		readonly SkeletonAnimation skeleton;
		Animation current;
		int track, startFrame, loops;
		bool loop;
		float time;

		internal AnimationState(SkeletonAnimation skeleton)
		{
			this.skeleton = skeleton;
		}

		/// <summary>
		/// Plays the skeleton's animation of that name from its start (an animation the skeleton does
		/// not describe plays as a blank one of the default duration); an empty name stops playing.
		/// </summary>
		public void SetAnimation(int trackIndex, string animationName, bool loop)
		{
			current = null;
			if (string.IsNullOrEmpty(animationName)) return;
			current = skeleton.animations.Find(a => a.name == animationName) ?? new Animation { name = animationName };
			track = trackIndex;
			this.loop = loop;
			time = 0f;
			loops = 0;
			startFrame = Engine.frameCount;
		}

		internal void Update(float delta)
		{
			Animation playing = current;
			if (playing == null || Engine.frameCount == startFrame) return;
			float before = time;
			time += delta;
			bool end = time >= playing.duration;
			foreach (Event e in playing.events)
			{
				if (e.time >= before && (e.time < time || end) && Event != null) Event(this, track, e);
				if (current != playing) return;
			}
			if (!end) return;
			time = 0f;
			if (!loop) current = null;
			if (Complete != null) Complete(this, track, ++loops);
		}
	}

	/// <summary>An animation of a skeleton: how long it lasts and the events on its timeline.</summary>
	[Serializable]
	public class Animation
	{
		public string name;
		public float duration = 1f;
		public List<Event> events = new List<Event>();
	}

	/// <summary>An event at a time of an animation; String is its text (e.g. a sound clip name).</summary>
	[Serializable]
	public class Event
	{
		public EventData data = new EventData();
		public float time;
		public string String;

		public EventData Data
		{
			get { return data; }
		}
	}

	[Serializable]
	public class EventData
	{
		public string name;

		public string Name
		{
			get { return name; }
		}
	}
}
