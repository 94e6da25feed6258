using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// Classic mode (jobs C1-C14) on the classic map
// Resources/Map_jingdianban.json: floor 1 has the item row y=0 from the start (0,0), the doors
// (y=2), the monsters (y=4, the skeleton at (1,5)), book, shoe and NPCs (y=6, 7), the stairs at
// (0,7); floor 2 the gems and the boss huolong (y=6). The hero starts with HP 1000, ATK 10, DEF 10.
[Collection("Engine")]
public class ClassicTests
{
	static GameController2 G { get { return GameController2.Instance; } }
	static ClassicModeData D { get { return GameController2.Instance.data; } }

	/// <summary>From the main menu's classic button, past the intro.</summary>
	static string Enter(string dir = null)
	{
		dir = Play.Start(dir);
		Play.Do("wait 1", "click btnJDMS", "wait 3", "click btnNext", "wait 2");
		return dir;
	}

	static void Walk(int x, int y)
	{
		Play.Do("click Tile_" + x + "_" + y, "wait 8");
	}

	/// <summary>Walks to the tile, and accepts the tip or dialog it opens.</summary>
	static void Meet(int x, int y)
	{
		Play.Do("click Tile_" + x + "_" + y, "wait 8", "click btnAccept", "wait 1");
	}

	/// <summary>Walks to the monster, accepts the battle and skips it.</summary>
	static void Fight(int x, int y)
	{
		Play.Do("click Tile_" + x + "_" + y, "wait 8", "click btnAccept", "wait 0.4", "click btnSkip", "wait 3");
	}

	static void AssertHero(string floor, int x, int y)
	{
		AStar.Node n = GlobalManager.mover.current;
		Assert.Equal(new object[] { floor, x, y }, new object[] { MapData.current.key, n.x, n.y });
	}

	static void AssertStats(int hp, int atk, int def)
	{
		Assert.Equal(new[] { hp, atk, def }, new[] { D.hp, D.atk, D.def });
	}

	static int Tile(int x, int y)
	{
		return MapData.current.nodeDatas[x, y].typeId;
	}

	// C1: a new run starts on the start cell of the front floor; a later run resumes there on the
	// front floor, and on the floor and cell where the hero last arrived on another floor.
	[Fact]
	public void EntersOnTheStartCellAndResumesOnTheSavedFloorAndCell()
	{
		string dir = Enter();
		AssertHero("1", 0, 0);
		AssertStats(1000, 10, 10);
		Assert.Contains("labFloor: F1", Play.Do("show"));
		Walk(0, 7);
		Walk(0, 7);
		Play.Do("quit");
		Enter(dir);
		AssertHero("1", 0, 0);
		Walk(0, 7);
		Play.Do("quit");
		Enter(dir);
		AssertHero("2", 0, 6);
		Assert.Contains("labFloor: F2", Play.Do("show"));
	}

	// C2
	[Fact]
	public void WalksToAClickedTileAndMarksAnUnreachableOne()
	{
		Enter();
		Walk(0, 5);
		AssertHero("1", 0, 5);
		Assert.Contains("no path", Play.Do("click Tile_5_5", "show"));
		Play.Do("wait 2");
		AssertHero("1", 0, 5);
	}

	// C3: the item row: potions, gems, coin, the three keys; then book and shoe.
	[Fact]
	public void PicksUpItems()
	{
		Enter();
		Walk(10, 0);
		AssertStats(1700, 23, 23);
		Assert.Equal(new[] { 300, 1, 1, 1 }, new[] { D.glod, D.yellow, D.blue, D.red });
		Assert.All(Enumerable.Range(1, 10), x => Assert.Equal(0, Tile(x, 0)));
		Walk(2, 6);
		Assert.Equal(new[] { 1, 1 }, new[] { D.book, D.shoe });
	}

	// C4: no key, no door; with keys each door asks, spends its key and opens; behind them the
	// feather (LV +1, HP +1000, ATK and DEF +7).
	[Fact]
	public void OpensColouredDoorsWithTheirKeys()
	{
		Enter();
		Assert.Contains("k629", Play.Do("click Tile_2_2", "wait 8", "show"));
		Play.Do("click btnAccept", "wait 1");
		Assert.Equal(2, Tile(1, 2));
		Walk(10, 0);
		Meet(7, 2);
		Assert.Equal(new[] { 0, 1, 1 }, new[] { D.yellow, D.blue, D.red });
		Meet(7, 2);
		Meet(7, 2);
		Assert.Equal(new[] { 0, 0, 0 }, new[] { D.yellow, D.blue, D.red });
		Walk(7, 2);
		AssertHero("1", 7, 2);
		Assert.Equal(2, D.lv);
		AssertStats(2700, 30, 30);
	}

	// C5: a monster the hero cannot beat is refused; the others fight turn by turn (or skipped)
	// and give their gold and exp; behind them the cross (HP, ATK, DEF +1/3).
	[Fact]
	public void AutoBattlesWinGoldAndExpAndCanBeSkipped()
	{
		Enter();
		Assert.Contains("k644", Play.Do("click Tile_1_5", "wait 8", "show"));
		Play.Do("click btnAccept", "wait 1");
		Assert.Contains("k250", Play.Do("click Tile_2_4", "wait 8", "show"));
		Play.Do("click btnAccept", "wait 0.5");
		Assert.Contains("BattleMenu/labHpL", Play.Do("show"));
		Play.Do("wait 10");
		Assert.Equal(new[] { 950, 10, 5, 0 }, new[] { D.hp, D.glod, D.exp, Tile(2, 4) });
		Assert.DoesNotContain("BattleMenu/", Play.Do("show"));
		Fight(4, 4);
		Assert.Equal(new[] { 570, 210, 105, 0 }, new[] { D.hp, D.glod, D.exp, Tile(4, 4) });
		Walk(6, 4);
		AssertStats(760, 13, 13);
	}

	// C6: a dialog NPC stays; the bonus NPC gives ATK +30 and leaves; the trader refuses without
	// 500 gold and trades with it; the guard opens the way to the holy water (HP x2).
	[Fact]
	public void NpcsTalkGiveTradeAndOpenAWay()
	{
		Enter();
		Assert.Contains("Old man", Play.Do("click Tile_4_7", "wait 8", "show"));
		Play.Do("click btnAccept", "wait 1");
		Assert.Equal(6, Tile(4, 7));
		Meet(6, 7);
		Assert.Equal(new[] { 40, 0 }, new[] { D.atk, Tile(6, 7) });
		Assert.Contains("labAtk: 40", Play.Do("show"));
		Meet(8, 7);
		Assert.Equal(new[] { 10, 6 }, new[] { D.def, Tile(8, 7) });
		G.UpdateProperty(ClassicModeProperties.GOLD, 600);
		Meet(8, 7);
		Assert.Equal(new[] { 130, 100, 0 }, new[] { D.def, D.glod, Tile(8, 7) });
		Meet(9, 6);
		Walk(10, 6);
		AssertHero("1", 10, 6);
		Assert.Equal(2000, D.hp);
	}

	// C7: the shop event opens the panel of its shop id, the status bar's shop button shop 1.
	[Fact]
	public void ShopsOpenThePanelOfTheirShopId()
	{
		Enter();
		string shop = Play.Do("click Tile_2_7", "wait 8", "show");
		Assert.Contains("shop2/lab", shop);
		Assert.DoesNotContain("shop1/lab", shop);
		Assert.False(G.enabled);
		Play.Do("click btnBack");
		Assert.True(G.enabled);
		shop = Play.Do("click btnShop", "show");
		Assert.Contains("shop1/lab", shop);
		Assert.DoesNotContain("shop2/lab", shop);
	}

	// C8: stairs both ways; each floor reached is recorded.
	[Fact]
	public void StairsLeadUpAndDown()
	{
		Enter();
		Walk(0, 7);
		AssertHero("2", 0, 6);
		Assert.Contains("labFloor: F2", Play.Do("show"));
		Walk(0, 7);
		AssertHero("1", 0, 6);
		Assert.Equal(new[] { "2", "1" }, D.unlockFloors);
	}

	// C9: the shoe's menu takes only floors reached by stairs (the front floor too only once
	// returned to) and flies there; flying to the floor the hero is on just closes it.
	[Fact]
	public void ShoeFliesOnlyToTheFloorsReachedByStairs()
	{
		Enter();
		Walk(2, 6);
		Assert.Contains("does not take clicks", Play.Do("click btnShoe", "click btnF2"));
		Play.Do("click btnBack");
		Walk(0, 7);
		Assert.Contains("does not take clicks", Play.Do("click btnShoe", "click btnF1"));
		Play.Do("click btnF2", "wait 1");
		Assert.True(G.enabled);
		Walk(0, 7);
		Play.Do("click btnShoe", "click btnF2", "wait 1");
		AssertHero("2", 0, 6);
		Assert.Equal("2", D.lastFloor);
		Assert.DoesNotContain("TransmitMenu", Play.Do("show"));
	}

	// C10: without the book the button does nothing; with it the book lists this floor's
	// monsters (skeleton, slime, bat; x-major order) with their stats.
	[Fact]
	public void BookListsTheMonstersOfThisFloor()
	{
		Enter();
		Assert.DoesNotContain("BookMenu", Play.Do("click btnBook", "show"));
		Walk(1, 6);
		string book = Play.Do("click btnBook", "show");
		Assert.Contains("info0/labName: Skeleton", book);
		Assert.Contains("info1/labName: Slime", book);
		Assert.Contains("info2/labName: Bat", book);
		Assert.DoesNotContain("info3/labName", book);
		Assert.DoesNotContain("BookMenu", Play.Do("click btnBack", "show"));
	}

	// C11: tips open and close; reset starts the run anew; title goes to the main menu.
	[Fact]
	public void TipsResetAndBackToTitle()
	{
		Enter();
		Assert.Contains("ClassicTip/lab: Tips", Play.Do("click btnTips", "show"));
		Assert.DoesNotContain("ClassicTip", Play.Do("click btnBack", "show"));
		Walk(3, 0);
		Play.Do("click btnReset", "wait 1", "click btnAccept", "wait 3", "click btnNext", "wait 2");
		AssertHero("1", 0, 0);
		AssertStats(1000, 10, 10);
		Assert.Equal(3, Tile(1, 0));
		Play.Do("click btnTitle", "wait 1", "click btnAccept", "wait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	// C12: the stats and the map are saved (the picked items stay gone); a stat written straight
	// into data is put back from its encrypted copy at its next change and before the save.
	[Fact]
	public void ProgressIsSavedWithTamperedStatsRestored()
	{
		string dir = Enter();
		D.atk = 999;
		D.glod = 999;
		Walk(3, 0);
		Assert.Equal(13, D.atk);
		Play.Do("quit");
		Enter(dir);
		AssertStats(1700, 13, 10);
		Assert.Equal(0, D.glod);
		Assert.Equal(new[] { 0, 0, 0, 3 }, new[] { Tile(1, 0), Tile(2, 0), Tile(3, 0), Tile(4, 0) });
	}

	// C13: with floor 2's gems the hero beats huolong: the three pieces of equipment, the stage
	// clear panel, then the classic ending.
	[Fact]
	public void FinalBossClearsTheStageAndShowsTheEnd()
	{
		Enter();
		Walk(0, 7);
		Walk(8, 6);
		AssertStats(1000, 230, 285);
		Fight(9, 6);
		Assert.Equal(285, D.hp);
		Assert.Equal(new[] { "nishangyuyi", "wujianbucui", "zuiqiangfangyu" }, UserManager.Instance.profile.equipmentsInBag.Select(e => e.key).TakeLast(3));
		Play.Do("click btnStageClearAccept", "wait 2");
		Assert.Equal("GameEnd", Application.loadedLevelName);
		string end = Play.Do("show");
		Assert.Contains("classicEnd/lab", end);
		Assert.DoesNotContain("storyEnd", end);
	}

	// C14: once signed in (the main menu's leaderboard button), the best HP, ATK and DEF go to
	// the leaderboards.
	[Fact]
	public void PickupsReportTheBestStatsToTheLeaderboards()
	{
		Play.Start();
		Play.Do("wait 1", "click btnGameCenter", "click btnJDMS", "wait 3", "click btnNext", "wait 2");
		Walk(10, 0);
		Assert.Equal(new long[] { 1700, 23, 23 }, new[] { "HP", "ATK", "DEF" }.Select(s => ((PlayGamesPlatform)Social.Active).scores["LEADERBOARD_ID_" + s]));
	}

	// CanWin: ATK above the monster's DEF and more HP than the estimated loss, rounds of
	// health / (ATK - DEF) each costing (damage - DEF): 5 * 10 = 50 against the slime.
	[Fact]
	public void BattleIsOfferedOnlyWithMoreHpThanTheEstimatedLoss()
	{
		Enter();
		G.UpdateProperty(ClassicModeProperties.HP, -950);
		Assert.Contains("k644", Play.Do("click Tile_2_4", "wait 8", "show"));
		Play.Do("click btnAccept", "wait 1");
		G.UpdateProperty(ClassicModeProperties.HP, 1);
		Assert.Contains("k250", Play.Do("click Tile_2_4", "wait 8", "show"));
	}

	// A skipped battle charges what the turns would have (slime: 5 hits of 10), and a monster
	// whose ATK is below the hero's DEF costs nothing (it never heals).
	[Fact]
	public void SkippedBattleChargesTheTurnsSumAndNeverHeals()
	{
		Enter();
		Fight(2, 4);
		Assert.Equal(950, D.hp);
		G.UpdateProperty(ClassicModeProperties.DEF, 25);
		Fight(4, 4);
		Assert.Equal(new[] { 950, 0 }, new[] { D.hp, Tile(4, 4) });
	}
}
