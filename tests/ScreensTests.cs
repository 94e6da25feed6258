using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ScreensTests
{
	// The battle deals damage on each "combo" of an attack or skill and goes on when it ends
	// (notes/battle.md section 2): no event in the frame the play starts (the battle sets up the
	// skill after PlaySkill), every combo before the end, and the finished callback exactly once.
	[Fact]
	public void RoleAnimInRoomRaisesCombosThenFinishesOnce()
	{
		Engine.Reset();
		GameObject go = new GameObject("hero");
		SkeletonAnimation sa = go.AddComponent<SkeletonAnimation>();
		foreach (string name in new[] { "attack", "skill" })
		{
			Spine.Animation a = new Spine.Animation { name = name, duration = 0.5f };
			a.events.Add(new Spine.Event { time = 0f, data = { name = "combo" } });
			a.events.Add(new Spine.Event { time = 0.3f, data = { name = "combo" } });
			sa.animations.Add(a);
		}
		RoleAnimInRoom anim = go.AddComponent<RoleAnimInRoom>();
		anim.all = new[] { new RoleAnimInRoom.SkillAnim { name = "skill" } };
		List<string> log = new List<string>();
		anim.AddEvent((s, t, e) => log.Add(e.Data.Name));

		anim.onAttackFinished = () => log.Add("attack end");
		anim.PlayAttack();
		Assert.Empty(log);
		Engine.Run(2f);
		Assert.Equal(new[] { "combo", "combo", "attack end" }, log);

		log.Clear();
		anim.onSkillFinished = () => log.Add("skill end");
		anim.PlaySkill(0);
		Engine.Frame();
		Assert.Equal(new[] { "combo" }, log);
		Engine.Run(2f);
		Assert.Equal(new[] { "combo", "combo", "skill end" }, log);
	}
}
