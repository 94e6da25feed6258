using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BattleTests
{
	const string Menu = "UI Root/BattleMenu/rootGo/";

	static PowerBtn[] Btns()
	{
		return UnityEngine.Object.FindObjectsOfType<PowerBtn>();
	}

	static bool Ready()
	{
		return Btns().Any(b => b.collider.enabled);
	}

	/// <summary>
	/// Miller (Lv1: HP 300, ATK 30, DEF 10) meets minbing1 (HP 30 or hp, ATK 8, DEF 2) and
	/// accepts: the first round of power buttons takes taps.
	/// </summary>
	static void Meet(int hp = 0)
	{
		Story.Enter();
		if (hp > 0)
		{
			Story.User.GetMonsterInDB("minbing1").profileList[0].health = hp;
		}
		Play.Do("click Tile_1_5", "wait 3", "click btnAccept0");
		Story.Until(Ready);
	}

	static int MonsterHp()
	{
		return int.Parse(GameObject.Find(Menu + "healthBar/labMonsterHp").GetComponent<UILabel>().text.Split('/')[0]);
	}

	/// <summary>Taps this round's buttons and lets both sides act until the next round.</summary>
	static void Round()
	{
		Story.Tap();
		Story.Until(() => Btns().Length == 0);
		Story.Until(Ready);
	}

	/// <summary>Taps rounds until skill i has the power it needs, then clicks it.</summary>
	static void Cast(int i, int role = 0)
	{
		Func<bool> usable = () => GameObject.Find(Menu + "skRoot" + role + "/offset" + i + "/btnSkill" + i).collider.enabled;
		for (int n = 0; n < 5 && !usable(); n++)
		{
			Round();
		}
		Play.Do("click btnSkill" + i);
	}

	[Fact]
	public void B1_TapsFillPowerMissedButtonsLowerTheAttack()
	{
		Meet(500);
		UIPowerBar bar = UnityEngine.Object.FindObjectOfType<UIPowerBar>();
		int taps = Btns().Length;
		Story.Tap();
		Story.Until(() => Btns().Length == 0);
		Assert.Equal(10 * taps, bar.curPower);
		Story.Until(Ready);
		Assert.Equal(0.1f * taps, bar.spPower.fillAmount, 3);
		Assert.Equal(500 - 28, MonsterHp());

		// One tap at once, the rest left to run out (state 2): the attack is 28 x 0.6.
		Play.Do("click " + Host.Path(Btns()[0].transform));
		Story.Until(() => Btns().Length == 0);
		Story.Until(Ready);
		Assert.Equal(500 - 28 - 17, MonsterHp());
	}

	[Fact]
	public void B2_PlainAttackDamageHitTextAndHealthBars()
	{
		Meet();
		Story.Tap();
		Assert.True(Story.Until(() => Play.Do("show").Contains("HUDText: -28")));
		Story.Until(Ready);
		string screen = Play.Do("show");
		Assert.Contains("labMonsterHp: 2/30", screen);
		Assert.Contains("labRoleHp: 299/300", screen);
	}

	[Fact]
	public void B3_BuffSkillRaisesAttackAndDefence()
	{
		Meet(500);
		Cast(0);
		Story.Until(() => Btns().Length == 0);
		Story.Until(Ready);
		RoleProfile hero = Story.User.GetRoleProfile();
		Assert.Equal(new[] { 36, 12 }, new[] { hero.damage, hero.defence });
		Assert.Contains("leftTable/dmgUp(Clone)", Host.Path(GameObject.Find("dmgUp(Clone)").transform));
		int hp = MonsterHp();
		Round();
		Assert.Equal(hp - 34, MonsterHp());
	}

	// Fruit Slash: round(1.5 x 30) - 2 = 43 split over 2 turns = 21 a hit, 2 hits, times the
	// swipe scale.
	[Theory]
	[InlineData(30, 1.5f, 64)]
	[InlineData(20, 1.2f, 50)]
	[InlineData(10, 0.9f, 38)]
	[InlineData(3, 0.6f, 26)]
	public void B4_SwipeSkillMoreSwipesMoreDamage(int swipes, float scale, int damage)
	{
		Meet(500);
		Cast(1);
		Assert.Contains("fruit", Play.Do("wait 0.2", "swipe " + swipes, "show"));
		int hp = MonsterHp();
		Story.Until(Ready);
		Assert.Equal(scale, BattleInputHadler.type2DmgScale);
		Assert.Equal(hp - damage, MonsterHp());
	}

	// Rune Strike: round(2 x 30) - 2 = 58 split over 3 turns = 19 a hit, 3 hits, times the
	// drawing scale; a wrong shape leaves the input open until it times out (scale 0.5).
	[Theory]
	[InlineData(0f, "Circle", 1.5f, 84)]
	[InlineData(2f, "Circle", 1.2f, 69)]
	[InlineData(0f, "Square", 0.5f, 30)]
	public void B5_GestureSkillRightShapeInTimeMoreDamage(float delay, string shape, float scale, int damage)
	{
		Meet(500);
		Cast(2);
		int hp = MonsterHp();
		Play.Do("wait " + delay, "draw " + shape);
		Story.Until(Ready);
		Assert.Equal(scale, BattleInputHadler.type3DmgScale);
		Assert.Equal(hp - damage, MonsterHp());
	}

	[Fact]
	public void B6_MonsterTurnBossSkillFreezesMonsterGainsAttack()
	{
		Story.Enter();
		Play.Do("click Tile_3_6", "wait 4", "click btnAccept0");
		Story.Until(Ready);
		Round();
		Assert.Contains("HUDText: ATK +2", Play.Do("show"));
		Assert.Equal(300 - 4, Story.User.GetHealth());
		Round();
		Assert.Equal(300 - 4 - 6, Story.User.GetHealth());

		// The captain's skill (every 2nd turn) freezes the hero, who then loses a turn.
		Story.Enter();
		Play.Do("click Tile_0_0", "wait 3", "click Tile_5_4", "wait 3");
		Story.Talk();
		Play.Do("wait 2", "click btnAccept0");
		Story.Until(Ready);
		Round();
		Story.Tap();
		Assert.True(Story.Until(() => GameObject.Find("freezing(Clone)") != null));
		float frozen = Time.time;
		Story.Until(Ready);
		Assert.True(Time.time - frozen > 2);
	}

	// Mary's shield (50) takes the blows: minbing2's 16 - 12 = 4 costs her 1.
	[Fact]
	public void B6_MaryShieldTakesTheBlows()
	{
		Story.Enter(null, 3, 2);
		Play.Do("click Tile_3_6", "wait 4", "click btnAccept0");
		Story.Until(Ready);
		Round();
		Assert.Equal(340 - 2, Story.User.GetHealth());
		Cast(0, 2);
		Story.Until(() => Btns().Length == 0);
		Story.Until(Ready);
		Assert.Equal(340 - 2 - 1, Story.User.GetHealth());
		Assert.NotNull(GameObject.Find("offsetDmg(Clone)"));
	}

	[Fact]
	public void B7_WinGivesGoldExpAndLevelUp()
	{
		Meet();
		Story.User.GetRoleProfile().experience = 45;
		Story.Fight();
		string tip = Play.Do("wait 2", "show");
		foreach (string line in new[] { "labGlodUp: 10", "labExpUp: 5", "labLvUp: 1", "labHpUp: 60", "labAtkUp: 6", "labDefUp: 3" })
		{
			Assert.Contains(line, tip);
		}
		Play.Do("click btnAccept", "wait 2");
		Assert.Equal(new[] { 2, 360, 1010, 0 }, new[] { Story.User.GetLv(), Story.User.GetHealth(), Story.User.profile.glod, Story.Node(1, 5).typeId });
		Assert.True(GameController.Instance.enabled);
	}

	// The prologue's boss: its mission's dialogs, the stage clear (next stage unlocked, the
	// achievement) and the way back to the main menu.
	[Fact]
	public void B7_BossWinClearsStageUnlocksNext()
	{
		Story.Enter();
		Play.Do("click Tile_0_0", "wait 3", "click Tile_5_4", "wait 3");
		Story.Talk();
		Play.Do("wait 2", "click btnAccept0");
		Story.Fight();
		Play.Do("wait 2", "click btnAccept", "wait 2");
		Story.Talk();
		Assert.Contains("slot0/lab: Exp +30", Play.Do("show"));
		Play.Do("click UIGetAward/rootGo/btnAccept", "wait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(new[] { 1, 4 }, new[] { Story.User.userPrefs.GetInt("minbing3"), MissionManager.Instance.GetMission(101).state });
		Assert.True(PlayerPrefs.HasKey("ACHIEVEMENT_ID_01"));
	}

	[Fact]
	public void B8_LoseUsesRebirthCrossOrGoesHome()
	{
		Meet();
		Story.User.GetMonsterInDB("minbing1").profileList[0].health = 500;
		Story.User.GetRoleProfile().health = 1;
		Story.User.itemMgr.UpdateItemNumber(1100, 1);
		Story.Fight();
		Assert.True(Story.Shown("LoserTip/rootGo"));
		Assert.Contains("body: k633", Play.Do("wait 1", "click btnAccept", "wait 2", "show"));
		Play.Do("click btnAccept", "wait 1");
		Assert.Equal(new[] { 0, 300 }, new[] { Story.Items(1100), Story.User.GetHealth() });
		Assert.True(GameController.Instance.enabled);

		Meet();
		Story.User.GetRoleProfile().health = 1;
		Story.User.GetMonsterInDB("minbing1").profileList[0].health = 500;
		Story.Fight();
		Play.Do("wait 1", "click btnAccept", "wait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	// Buttons tapped after 1.5 s (state 1) make the next plain attack 0.8 of 28; a held item
	// 2004 doubles the gold of a win.
	[Fact]
	public void ColourPenaltyAndDoubleGold()
	{
		Meet(500);
		Play.Do("wait 2");
		Story.Tap();
		Story.Until(() => Btns().Length == 0);
		Story.Until(Ready);
		Assert.Equal(500 - 22, MonsterHp());

		Meet();
		Story.User.itemMgr.UpdateItemNumber(2004, 1);
		Story.Fight();
		Play.Do("wait 2", "click btnAccept", "wait 2");
		Assert.Equal(1020, Story.User.profile.glod);
	}
}
