// Stand-in for the Spine runtime's Unity components (spine-unity SkeletonRenderer and
// SkeletonAnimation): a skeleton with a skin name and the animations it can play; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
	public string initialSkinName;
}

public class SkeletonAnimation : SkeletonRenderer
{
	/// <summary>The animations this skeleton can play (host data; kept by Instantiate).</summary>
	public List<Spine.Animation> animations = new List<Spine.Animation>();
	public bool loop;

	[SerializeField]
	string animationName;
	Spine.AnimationState animationState;

	public Spine.AnimationState state
	{
		get
		{
			if (animationState == null) animationState = new Spine.AnimationState(this);
			return animationState;
		}
	}

	/// <summary>Setting another name plays that animation (with loop) from its start.</summary>
	public string AnimationName
	{
		get { return animationName; }
		set
		{
			if (animationName == value) return;
			animationName = value;
			state.SetAnimation(0, value, loop);
		}
	}

	/// <summary>Plays AnimationName (with loop) from its start; the state keeps its handlers.</summary>
	public void Reset()
	{
		state.SetAnimation(0, animationName, loop);
	}

	void Awake()
	{
		Reset();
	}

	void Update()
	{
		state.Update(Time.deltaTime);
	}
}
