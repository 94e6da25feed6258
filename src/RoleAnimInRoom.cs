using UnityEngine;

/// <summary>
/// Plays a fighter's Spine animations in the battle room (and the skill previews of the role
/// menu). PlayAttack and PlaySkill play once; the skeleton raises the animation's "combo" and
/// "fxSound" events to the handlers added with AddEvent (never in the frame the play started), and
/// at its end onAttackFinished or onSkillFinished is called once and the fighter idles again.
/// </summary>
public class RoleAnimInRoom : MonoBehaviour
{
	/// <summary>
	/// One skill: its animation and whether the fighter walks up to the target for it.
	/// </summary>
	[System.Serializable]
	public class SkillAnim
	{
		public string name;
		public bool moveForward;
	}

	public string idle = "idle";
	public string attack = "attack";
	/// <summary>
	/// Whether the plain attack walks up to the target.
	/// </summary>
	public bool moveForward;
	public SkillAnim[] all = new SkillAnim[0];
	public float punch = 20f;

	public Callback onAttackFinished;
	public Callback onSkillFinished;

	SkeletonAnimation skeleton;
	bool playingSkill;
	bool playing;

	void Awake()
	{
		skeleton = GetComponentInChildren<SkeletonAnimation>();
		skeleton.state.Complete += OnComplete;
	}

	public void AddEvent(Spine.AnimationState.EventDelegate e)
	{
		skeleton.state.Event += e;
	}

	public void RemoveEvent(Spine.AnimationState.EventDelegate e)
	{
		skeleton.state.Event -= e;
	}

	public void PlayAttack()
	{
		Play(attack, false);
	}

	public void PlaySkill(int index)
	{
		Play(all[index].name, true);
	}

	void Play(string anim, bool skill)
	{
		playing = true;
		playingSkill = skill;
		skeleton.state.SetAnimation(0, anim, false);
	}

	void OnComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (!playing)
		{
			return;
		}
		playing = false;
		skeleton.state.SetAnimation(0, idle, true);
		Callback cb = playingSkill ? onSkillFinished : onAttackFinished;
		if (cb != null)
		{
			cb();
		}
	}

	/// <summary>
	/// Shakes the fighter away from the blow: to the left for the hero (left), to the right for
	/// the monster.
	/// </summary>
	public void PunchPosition(bool left)
	{
		iTween.PunchPosition(gameObject, new Vector3(left ? -punch : punch, 0f, 0f), 0.3f);
	}

	/// <summary>
	/// A hit would flash the fighter white for a moment; nothing is drawn here.
	/// </summary>
	public void Wound()
	{
	}

	/// <summary>
	/// The shader the skeleton would be drawn with; nothing is drawn here.
	/// </summary>
	public void SetAnimShader(Shader shader)
	{
	}
}
