/*
 * Drives the story scene through the text commands of Play and checks the game's state after each
 * step. Story gathers the steps the tests share. Enter starts a run through Play.Start, sets up
 * the hero and the tutorial flags, and clicks into the prologue. Until advances the engine in 0.1
 * second frames, Tap and Fight play a battle, and Talk skips a dialog. Every test first calls
 * Story.Enter or Play.Start, so it gets fresh static fields and a new save folder unless it passes
 * in an existing folder.
 */
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>The story scene as the player reaches it: main menu, btnXuzhang (map part 0).</summary>
static class Story
{
	/// <summary>
	/// This is read on every access rather than cached, so it always returns the manager the
	/// current run holds after Play.Start.
	/// </summary>
	public static UserManager User { get { return UserManager.Instance; } }

	/// <summary>
	/// A new game (or the saved one in dir) past the first-time tutorial, in the prologue with
	/// the stage intro clicked away.
	/// </summary>
	public static string Enter(string dir = null, int tutorial = 3, int hero = 0)
	{
		// Play.Start must come first, because it ends the old run and restores static fields; the
		// profile edits below have to land in the new run.
		dir = Play.Start(dir);
		// The hero index must be valid for lockingStates; it is unlocked and then chosen as the
		// current role.
		User.profile.lockingStates[hero] = 1;
		User.profile.currentRole = hero;
		// The default of 3 skips the first-time tutorial, while S14 passes 0 to reach the tutorial
		// battle.
		PlayerPrefs.SetInt("MtwyTutorialKey", tutorial);
		// Marks all three skill tutorials as done so that their hints do not cover the battle
		// screen.
		foreach (string skill in new[] { Def.TutorialSK1OK, Def.TutorialSK2OK, Def.TutorialSK3OK })
		{
			PlayerPrefs.SetInt(skill, 1);
		}
		// The waits let the menu load and the scene switch before the next click.
		Play.Do("wait 1", "click btnXuzhang", "wait 2");
		// Only above 1 does the stage intro appear (S1 shows it with btnNext closing it), so at 0
		// or 1 there is nothing to click away.
		if (tutorial > 1)
		{
			Play.Do("click btnNext", "wait 1");
		}
		return dir;
	}

	/// <summary>
	/// The tests compare typeId here before and after a pickup, door, fight or floor change.
	/// </summary>
	public static NodeData Node(int x, int y)
	{
		return MapData.current.nodeDatas[x, y];
	}

	/// <summary>
	/// Gives "x,y"; S11 reads the characters at 0 and 2, which holds only while both coordinates
	/// are one digit.
	/// </summary>
	public static string Hero()
	{
		AStar.Node n = GlobalManager.mover.current;
		return n.x + "," + n.y;
	}

	/// <summary>
	/// Returns how many of the item id the hero holds. The tests read it before and after a pickup
	/// or door to see what was added or spent.
	/// </summary>
	public static int Items(int id)
	{
		return User.itemMgr.GetItemNumber(id);
	}

	/// <summary>Runs frames until cond holds (false after max seconds).</summary>
	public static bool Until(Func<bool> cond, float max = 30)
	{
		// With the default max of 30 this is about 300 frames of 0.1 seconds. cond is tested
		// before each frame and once more after the loop, so a condition met on the last frame
		// still returns true.
		for (float t = 0; t < max; t += 0.1f)
		{
			if (cond())
			{
				return true;
			}
			Engine.Run(0.1f);
		}
		return cond();
	}

	public static bool Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		// An object counts as shown only if it exists and its world x scale is not zero; one
		// scaled to zero counts as hidden.
		return go != null && go.transform.lossyScale.x != 0;
	}

	/// <summary>
	/// Taps every power button of this round as soon as they take taps (after closing the
	/// tutorial battle's hint).
	/// </summary>
	public static void Tap()
	{
		// A button takes taps once its collider is enabled.
		Func<bool> ready = () => UnityEngine.Object.FindObjectsOfType<PowerBtn>().Any(b => b.collider.enabled);
		// Waits until the buttons are ready or the hint click1 appears. If the wait ends with the
		// hint present and no button ready, the hint is clicked and the wait starts again. After a
		// timeout, whatever buttons exist are tapped anyway.
		if (Until(() => ready() || GameObject.Find("click1") != null) && !ready())
		{
			Play.Do("click click1");
			Until(ready);
		}
		foreach (PowerBtn b in UnityEngine.Object.FindObjectsOfType<PowerBtn>())
		{
			// Clicks by full transform path, so buttons that share a name are each reached.
			Play.Do("click " + Host.Path(b.transform));
		}
	}

	/// <summary>Taps every round until the fight ends.</summary>
	public static void Fight()
	{
		// At most 30 rounds. Each round first waits for the fight to end or for buttons to appear,
		// and stops if it ends or that wait times out. After tapping, it waits for the buttons to
		// go, which means the round has resolved.
		for (int i = 0; i < 30 && Until(() => Over() || UnityEngine.Object.FindObjectsOfType<PowerBtn>().Length > 0) && !Over(); i++)
		{
			Tap();
			Until(() => Over() || UnityEngine.Object.FindObjectsOfType<PowerBtn>().Length == 0);
		}
	}

	static bool Over()
	{
		return Shown("WinerTip/rootGo") || Shown("LoserTip/rootGo");
	}

	/// <summary>Clicks through a dialog to its end.</summary>
	public static void Talk()
	{
		while (Shown("DialogBox/rootGo"))
		{
			// Each pass skips one step of the dialog and advances the engine 0.1 seconds.
			Play.Do("click btnSkip", "wait 0.1");
		}
	}
}

/// <summary>
/// Tests in this collection share one engine, and xunit runs them one after another.
/// </summary>
[Collection("Engine")]
public class StoryTests
{
	[Fact]
	public void S1_EnterStageBuildsFloorPlacesHeroShowsIntro()
	{
		// Calls Play.Start directly, not Story.Enter, so the stage intro is still on screen to
		// check.
		Play.Start();
		PlayerPrefs.SetInt("MtwyTutorialKey", 3);
		string screen = Play.Do("wait 1", "click btnXuzhang", "wait 2", "show");
		Assert.Equal("StoryMode", Application.loadedLevelName);
		Assert.Contains("UIStageDesc/labTitle: k1348", screen);
		Assert.Contains("floor 1", screen);
		Assert.Equal("1,1", Story.Hero());
		Assert.DoesNotContain("labTitle", Play.Do("click btnNext", "wait 1", "show"));
	}

	[Fact]
	public void S2_WalkAlongPathOrShowNoPath()
	{
		Story.Enter();
		Assert.Contains("lab: path found", Play.Do("click Tile_1_4", "show"));
		Play.Do("wait 3");
		Assert.Equal("1,4", Story.Hero());
		Assert.Contains("lab: no path", Play.Do("wait 1", "click Tile_5_2", "show"));
		Assert.Equal("1,4", Story.Hero());
	}

	[Fact]
	public void S3_PickUpKeysPotionAndGems()
	{
		Story.Enter();
		// A new profile may already hold some of item 7, so the count is taken first and the check
		// expects one more.
		int potions = Story.Items(7);
		Play.Do("click Tile_3_1", "wait 2", "click Tile_2_2", "wait 2", "click Tile_3_2", "wait 2");
		Assert.Equal(new[] { 1, potions + 1 }, new[] { Story.Items(2), Story.Items(7) });
		RoleProfile hero = Story.User.GetRoleProfile();
		Assert.Equal(new[] { 1, 1, 33, 13 }, new[] { hero.red, hero.blue, hero.damage, hero.defence });
		Assert.Equal(0, Story.Node(2, 1).typeId);
		Assert.Contains("labYellow: 1", Play.Do("show"));
	}

	[Fact]
	public void S4_SwitchOpensTheBlackDoor()
	{
		Story.Enter();
		Play.Do("click Tile_4_0", "wait 3");
		Assert.Equal("4,0", Story.Hero());
		Assert.Equal(0, Story.Node(5, 5).typeId);
		Play.Do("click Tile_6_5", "wait 4");
		Assert.Equal("6,5", Story.Hero());
	}

	[Fact]
	public void S5_DoorsSpendKeysAndBombsBlackDoorBlocks()
	{
		Story.Enter();
		Play.Do("click Tile_5_5", "wait 3");
		// The hero stops on the next tile at 4,5, and node 5,5 keeps typeId 2, so the door still
		// stands.
		Assert.Equal(new[] { "4,5", "2" }, new[] { Story.Hero(), Story.Node(5, 5).typeId.ToString() });
		Assert.Contains("body: k629", Play.Do("click Tile_5_1", "wait 3", "show"));
		// Cancels the first prompt, walks to 2,1, then returns to 5,1 and accepts; the check below
		// expects item 2 spent and the tile cleared.
		Play.Do("click btnCancel", "wait 1", "click Tile_2_1", "wait 2", "click Tile_5_1", "wait 2", "click btnAccept", "wait 1");
		Assert.Equal(new[] { 0, 0 }, new[] { Story.Items(2), Story.Node(5, 1).typeId });
		Assert.Contains("body: k6", Play.Do("click Tile_5_3", "wait 2", "show"));
		Play.Do("click btnCancel", "wait 1");
		// One of item 10 changes the prompt from k6 to k7, and accepting spends it.
		Story.User.itemMgr.UpdateItemNumber(10, 1);
		Assert.Contains("body: k7", Play.Do("click Tile_5_3", "wait 2", "show"));
		Play.Do("click btnAccept", "wait 1");
		Assert.Equal(new[] { 0, 0 }, new[] { Story.Items(10), Story.Node(5, 3).typeId });
	}

	// A rune door (8,5) asks only while the hero holds its two runes, and opening it spends none.
	[Fact]
	public void RuneDoorOpensOnlyWithEnoughRunesAndKeepsThem()
	{
		Story.Enter();
		Play.Do("click Tile_4_0", "wait 3");
		// With one of item 11 the door gives k671; with a second it gives k673, and after opening
		// both are still held.
		Story.User.itemMgr.UpdateItemNumber(11, 1);
		Assert.Contains("body: k671", Play.Do("click Tile_8_5", "wait 5", "show"));
		Play.Do("click btnCancel", "wait 1");
		Story.User.itemMgr.UpdateItemNumber(11, 1);
		Assert.Contains("body: k673", Play.Do("click Tile_8_5", "wait 2", "show"));
		Play.Do("click btnAccept", "wait 1");
		Assert.Equal(new[] { 2, 0 }, new[] { Story.Items(11), Story.Node(8, 5).typeId });
	}

	[Fact]
	public void S6_MonsterPromptCancelAndCombatMachineQuickWin()
	{
		Story.Enter();
		string tip = Play.Do("click Tile_1_5", "wait 3", "show");
		Assert.Equal("1,4", Story.Hero());
		Assert.Contains("labMonsterInfo: k20130", tip.Replace("\n", ""));
		Assert.Contains("btnAccept0", tip);
		Play.Do("click btnCancel", "wait 1");
		Assert.True(GameController.Instance.enabled);

		// Sets the kill count to 1 first; after the combat machine win it reads 2.
		Story.User.userPrefs.SetInt("[kill][1]", 1);
		int gold = Story.User.profile.glod;
		Play.Do("click Tile_1_5", "wait 1", "click btnUseCombatMachine", "wait 1");
		// With no combat machine uses left, the machine shows the k1409 tip instead of fighting.
		Assert.Contains("UITipInWindow/rootGo/lab: k1409", Play.Do("show"));
		Play.Do("click UITipInWindow/rootGo/btnCancel", "wait 1");
		CombatMachine.AddTimes(1);
		Play.Do("click Tile_1_5", "wait 1", "click btnUseCombatMachine", "wait 1", "click btnAccept", "wait 1");
		// The single use is spent, the monster tile is cleared and gold rises by 10.
		Assert.Equal(new[] { 0, 0, gold + 10 }, new[] { CombatMachine.GetTimes(), Story.Node(1, 5).typeId, Story.User.profile.glod });
		Assert.Equal(2, Story.User.userPrefs.GetInt("[kill][1]"));
	}

	[Fact]
	public void S7_BattleTriggerTileFightsTheMonsterItNames()
	{
		Story.Enter();
		// Newlines are removed because the shown text can break a label across lines.
		Assert.Contains("k20160", Play.Do("click Tile_3_6", "wait 4", "show").Replace("\n", ""));
		Play.Do("click btnAccept0");
		Story.Fight();
		Play.Do("wait 1", "click btnAccept", "wait 2");
		// The tile cleared is 4,6, not the clicked trigger at 3,6.
		Assert.Equal(0, Story.Node(4, 6).typeId);
	}

	[Fact]
	public void S8_TalkToNpcThenItsNormalDialog()
	{
		Story.Enter();
		Assert.Contains("labDiablog: Elder:", Play.Do("click Tile_0_4", "wait 3", "show"));
		Assert.False(GameController.Instance.enabled);
		Play.Do("wait 5");
		Assert.Contains("Elder:\nThe militia took the tower.", Play.Do("show"));
		Story.Talk();
		Assert.True(GameController.Instance.enabled);
		// Meeting the elder stores metElder, which switches the next talk to the normal line.
		Assert.Equal(1, Story.User.userPrefs.GetInt("metElder"));
		Assert.Contains("labDiablog: Elder:\nGood luck.", Play.Do("click Tile_0_4", "wait 1", "show"));
	}

	// Mission states: 1 unlocked, 2 in progress (accepted), 3 finished, 4 award taken.
	[Fact]
	public void S9_NpcMissionAcceptProgressFinishAward()
	{
		Story.Enter();
		Mission m = MissionManager.Instance.GetMission(100);
		Assert.Equal(1, m.state);
		Play.Do("click Tile_0_6", "wait 4");
		Story.Talk();
		Assert.Contains("mission accepted", Play.Do("show"));
		Assert.Equal(2, m.state);
		Play.Do("wait 2", "click Tile_0_6", "wait 1");
		Story.Talk();
		Assert.Equal(2, m.state);
		// One of item 4 is enough for the mission to move from 2 to 3 at the next talk.
		Story.User.itemMgr.UpdateItemNumber(4, 1);
		int gold = Story.User.profile.glod;
		Play.Do("click Tile_0_6", "wait 1");
		Assert.Equal(3, m.state);
		Story.Talk();
		Assert.Contains("slot0/lab: Gold +200", Play.Do("show"));
		Play.Do("click UIGetAward/rootGo/btnAccept", "wait 1");
		// Once the award is taken, the mission is at 4, gold is up 200 and the NPC tile is empty.
		Assert.Equal(new[] { 4, gold + 200, 0 }, new[] { m.state, Story.User.profile.glod, Story.Node(0, 6).typeId });
		Assert.True(GameController.Instance.enabled);
	}

	[Fact]
	public void S10_DarkShopSellsEquipmentForDiamonds()
	{
		Story.Enter();
		Assert.Contains("btnBuy0/caption: yinkui 10", Play.Do("click Tile_2_7", "wait 4", "show"));
		Play.Do("click btnBuy0", "wait 1", "click btnAccept", "wait 1");
		// After the first purchase the diamond count is 10, and the rejected btnBuy5 purchase
		// below leaves it at 10.
		Assert.Equal(10, Story.User.profile.diamond);
		Assert.Contains(Story.User.profile.equipmentsInBag, e => e.key == "yinkui");
		Assert.Contains("body: k597", Play.Do("click btnBuy5", "wait 1", "show"));
		Play.Do("click btnAccept", "wait 1", "click btnClose", "wait 1");
		Assert.Equal(10, Story.User.profile.diamond);
		Assert.True(GameController.Instance.enabled);
	}

	[Fact]
	public void S11_S12_StairsSaveAndFlyToVisitedFloor()
	{
		Story.Enter();
		Play.Do("click Tile_0_0", "wait 3");
		Assert.Equal("2", MapData.current.key);
		Assert.Contains("labFloor: F2", Play.Do("show"));
		// Going up the stairs writes the floor save file.
		Assert.True(System.IO.File.Exists(Paths.savePath + "Save/Map_xuzhang.unity3d"));
		Play.Do("click Tile_0_0", "wait 3");
		Assert.Equal("1", MapData.current.key);
		string menu = Play.Do("click btnToOtherFloor", "show");
		Assert.Contains("F2/lab: F2", menu);
		Play.Do("click F2", "wait 1");
		Assert.Equal(new[] { "2", "BaseMenu" }, new[] { MapData.current.key, UIMenu.current.GetType().Name });
		// Subtracting '0' turns each one-digit character of Hero() into its coordinate.
		Assert.Equal(0, Story.Node(Story.Hero()[0] - '0', Story.Hero()[2] - '0').typeId);
	}

	[Fact]
	public void S13_ProgressSavedKilledMonstersReturnAfterLeavingFloor()
	{
		// The save folder is kept so that Story.Enter(dir) can start again from the same save.
		string dir = Story.Enter();
		Story.User.userPrefs.SetInt("[kill][1]", 1);
		CombatMachine.AddTimes(1);
		Play.Do("click Tile_2_1", "wait 2", "click Tile_1_5", "wait 2", "click btnUseCombatMachine", "wait 1", "click btnAccept", "wait 1");
		Assert.Equal(0, Story.Node(1, 5).typeId);
		Play.Do("click Tile_0_0", "wait 3", "click Tile_0_0", "wait 3");
		// After leaving the floor and coming back, the killed monster at 1,5 is back with typeId
		// 4, while the pickup at 2,1 stays gone.
		Assert.Equal(new[] { 4, 0 }, new[] { Story.Node(1, 5).typeId, Story.Node(2, 1).typeId });
		Play.Do("click Tile_1_5", "wait 2", "click btnUseCombatMachine", "wait 1");
		// Restarting on the same folder must bring back that floor state and the item collected at
		// 2,1.
		Story.Enter(dir);
		Assert.Equal(new[] { 4, 0, 1 }, new[] { Story.Node(1, 5).typeId, Story.Node(2, 1).typeId, Story.Items(2) });
	}

	[Fact]
	public void S14_FirstTimeTutorialBattleThenMainMenu()
	{
		Story.Enter(null, 0);
		Assert.Contains("click0", Play.Do("show"));
		Play.Do("click click0", "wait 2");
		Story.Fight();
		Play.Do("wait 1", "click btnAccept", "wait 3");
		// The tutorial battle leads back to the main menu and moves the tutorial key from 0 to 2.
		Assert.Equal(new[] { "MainMenu", "2" }, new[] { Application.loadedLevelName, PlayerPrefs.GetInt("MtwyTutorialKey").ToString() });
	}

	[Fact]
	public void S15_ReturnToTown()
	{
		Story.Enter();
		// Cancelled, the map takes clicks again.
		Play.Do("click btnHuiCheng", "wait 1", "click btnCancel", "wait 1", "click Tile_3_1", "wait 3");
		Assert.Equal("3,1", Story.Hero());
		Assert.Contains("body: k613", Play.Do("click btnHuiCheng", "wait 1", "show"));
		Play.Do("click btnAccept", "wait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void S16_HudStatsBagShopAndMissionScreens()
	{
		Story.Enter();
		string hud = Play.Do("show");
		Assert.Contains("labLevel: Lv 1", hud);
		Assert.Contains("labHealth: 300/300", hud);
		Play.Do("click btnBag", "wait 1");
		Assert.Equal("RoleMenu", UIMenu.current.GetType().Name);
		Play.Do("click RoleMenu/role/btnBack", "wait 1", "click btnShop", "wait 1");
		Assert.Equal("ShopMenu", UIMenu.current.GetType().Name);
		Play.Do("click btnBack", "wait 1", "click btnMission", "wait 1");
		Assert.Equal("MissionMenu", UIMenu.current.GetType().Name);
		Play.Do("click btnBack", "wait 1");
		Assert.Equal("BaseMenu", UIMenu.current.GetType().Name);

		// Without the mission bundle no screen opens, and the HUD answers again.
		Story.Enter();
		// Reads the private static prefabBuilders dictionary by reflection and removes the mission
		// screen's entry.
		var bundles = (System.Collections.IDictionary)typeof(Engine).GetField("prefabBuilders", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		bundles.Remove("pnlmenumission");
		Play.Do("click btnMission", "wait 1", "click btnShop", "wait 1");
		Assert.Equal("ShopMenu", UIMenu.current.GetType().Name);
	}

	// Every stage the stage menu opens (parts 1-6) loads its floor with its boss on it.
	[Fact]
	public void EveryStoryStageLoadsWithItsBoss()
	{
		Story.Enter();
		// Stage parts 1 to 6; each pass loads StoryMode again for the part just set.
		for (int i = 1; i < 7; i++)
		{
			MapPart part = GlobalManager.Instance.SetMapPart(i);
			UILoading.LoadLevel(SceneType.StoryMode);
			Play.Do("wait 2");
			Assert.Equal(part.bossName, BattleManager.bossName);
			Assert.NotNull(Story.User.GetMonsterInDB(part.bossName));
			// Each stage's boss must be active on node 5,4.
			Assert.True(GlobalManager.mapMgr.activeMonsterGo.ContainsKey(Story.Node(5, 4)));
		}
	}
}
