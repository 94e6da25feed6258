/*
 * Each test starts a new game in its own save directory through Play.Start and drives the scene
 * with Play.Do commands ("click", "wait", "key", "show"). It then checks UserManager state,
 * PlayerPrefs, save files, or the text the billing, ads and sign-in services write to standard
 * error. A new game holds 1000 gold and 20 diamonds, and most sums below start from those. Start
 * puts a test past the tutorial by setting its key to 3 and reloading the main menu, the value the
 * tutorial itself ends on in M2.
 */
using System;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// The main menu jobs M1-M21, played through the scene the player builds, then the rules they
// rest on, and the billing and sign-in services as the menu reaches them.
public class MainMenuTests
{
	static UserManager User { get { return UserManager.Instance; } }
	/// <summary>
	/// Gold and diamonds are read through UpdateGlod(0) and UpdateDiamond(0) rather than the
	/// profile fields, since direct writes to those fields are overridden (see the last tests).
	/// </summary>
	static int Gold { get { return User.UpdateGlod(0); } }
	static int Diamonds { get { return User.UpdateDiamond(0); } }
	static string Show() { return Play.Do("show"); }

	// A new game in the main menu after its fade; by default past the tutorial (the normal flow).
	static string Start(bool tutorialDone = true)
	{
		string dir = Play.Start();
		if (tutorialDone)
		{
			PlayerPrefs.SetInt("MtwyTutorialKey", 3);
			Application.LoadLevel("MainMenu");
		}
		Play.Do("wait 1");
		return dir;
	}

	/// <summary>
	/// Standard error is swapped for a StringWriter only while play runs and is put back in
	/// finally; the billing, ads and leaderboard lines checked below come from this log.
	/// </summary>
	static string Captured(Action play)
	{
		TextWriter err = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try { play(); } finally { Console.SetError(err); }
		return log.ToString();
	}

	[Fact]
	public void M1_FirstLaunchCreatesTheSavesAndALaterLaunchLoadsThem()
	{
		string dir = Play.Start();
		Assert.True(UserManager.firstRun);
		foreach (string f in new[] { "User/profile", "Items/own", "Preferences/user" })
			Assert.True(File.Exists(Path.Combine(dir, "Save", f + ".unity3d")));
		// The saved JSON is edited as text, turning gold 1000 into 4321; the next launch on the
		// same directory must load that value. The edit depends on the serialized text "glod":1000
		// appearing exactly as written.
		File.WriteAllText(Path.Combine(dir, "Save/User/profile.unity3d"), File.ReadAllText(Path.Combine(dir, "Save/User/profile.unity3d")).Replace("\"glod\":1000", "\"glod\":4321"));
		Play.Start(dir);
		Assert.False(UserManager.firstRun);
		Assert.Equal(4321, Gold);
	}

	[Fact]
	public void M2_MainMenuFadesInShowsTheTutorialHintOrRunsTheNormalFlow()
	{
		Play.Start();
		// Before its one-second fade, the menu refuses clicks.
		Assert.Contains("does not take clicks", Play.Do("click btnStage"));
		Play.Do("wait 1");
		Assert.Contains("enterStageTip", Show());
		// The labels follow every change, after the role menu has opened and closed too.
		Play.Do("click btnCharacter", "click btnBack", "wait 0.5");
		User.UpdateGlod(5);
		User.UpdateDiamond(-5);
		// 1000 + 5 = 1005 gold and 20 − 5 = 15 diamonds.
		Assert.Contains("labGlod: 1005", Show());
		Assert.Contains("labDiamond: 15", Show());

		// Back from the tutorial battle: the role menu hint, then the role menu's own pages.
		PlayerPrefs.SetInt("MtwyTutorialKey", 2);
		Application.LoadLevel("MainMenu");
		Play.Do("wait 1");
		Assert.Contains("openRoleMenuTip", Show());
		// click1 to click4 step through the role menu's tutorial pages, leaving hero 1 in the
		// preview; click5 and click6 return to the main menu and set the tutorial key to 3.
		Play.Do("click btnCharacter", "click click1", "click click2", "click click3", "click click4");
		Assert.Equal(1, UnityEngine.Object.FindObjectOfType<RoleMenu>().previewIndex);
		Play.Do("click click5", "click click6");
		Assert.IsType<MainMenu>(UIMenu.current);
		Assert.Equal(3, PlayerPrefs.GetInt("MtwyTutorialKey"));

		// Hero 1 is brought to 0 health; reloading the menu restores it to full, and with the key
		// at 3 the stage hint gives way to btnGM.
		User.SetHealth(1, 0);
		Application.LoadLevel("MainMenu");
		Play.Do("wait 1");
		Assert.DoesNotContain("enterStageTip", Show());
		Assert.Contains("btnGM", Show());
		Assert.Equal(User.GetMaxHealth(1), User.GetHealth(1));
	}

	[Theory]
	[InlineData("btnXuzhang", "StoryMode", "Map_xuzhang")]
	[InlineData("btnJDMS", "ClassicMode", "Map_jingdianban")]
	public void M3_PrologueAndClassicButtonsLoadTheirSceneAndPart(string button, string scene, string part)
	{
		Start();
		Play.Do("click " + button, "wait 2");
		Assert.Equal(scene, Application.loadedLevelName);
		// Entering a part writes that part's map save under Paths.savePath.
		Assert.True(File.Exists(Paths.savePath + "Save/" + part + ".unity3d"));
	}

	[Fact]
	public void M4_StageUnlocksWithThePreviousBossAndLoads()
	{
		Start();
		User.userPrefs.SetInt("minbing3", 1);
		// With minbing3 set in the user prefs, stage2 opens the k614 dialog; once it is accepted,
		// stage1 loads the story scene and writes Map_dilao.
		Play.Do("click btnStage", "click stage2", "wait 0.5");
		Assert.Contains("body: k614", Show());
		Play.Do("click btnAccept", "wait 0.5", "click stage1", "wait 0.5", "click btnAccept", "wait 2");
		Assert.Equal("StoryMode", Application.loadedLevelName);
		Assert.True(File.Exists(Paths.savePath + "Save/Map_dilao.unity3d"));
	}

	[Fact]
	public void M5_RoleMenuShowsEachHerosStatus()
	{
		// A new game, in the tutorial: every hero at the full health of its level.
		Start(false);
		Play.Do("click btnCharacter");
		Assert.Contains("labName: Miller", Show());
		Assert.Contains("labHp: 300", Show());
		Assert.Contains("labExp: 0/50", Show());
		Play.Do("click btnRight");
		Assert.Contains("labName: Bonita", Show());
		Assert.Contains("labAtk: 36", Show());
		Assert.Contains("labHp: 260", Show());
		Play.Do("click btnLeft");
		Assert.Contains("labDef: 10", Show());
	}

	[Fact]
	public void M6_DeployAnOwnedHeroOrBuyALockedOneWhenMoneyAllows()
	{
		Start();
		// Hero 1 is locked and 1000 gold is not enough: the k580 k585 dialog appears, and neither
		// the lock nor the gold changes.
		Play.Do("click btnCharacter", "click btnRight", "click btnShangChang", "wait 0.5", "click btnAccept");
		Assert.Contains("body: k580 k585", Show());
		Assert.Equal(0, User.profile.lockingStates[1]);
		Assert.Equal(1000, Gold);

		// 1000 + 2500 = 3500 gold; the purchase leaves 500, so hero 1 costs 3000, and it is
		// deployed at once.
		User.UpdateGlod(2500);
		Play.Do("click btnAccept", "wait 0.5", "click btnShangChang", "wait 0.5", "click btnAccept", "wait 0.5");
		Assert.Equal(1, User.profile.lockingStates[1]);
		Assert.Equal(1, User.GetCurrentRole());
		Assert.Equal(500, Gold);
		// btnShangChang on an owned hero (hero 0) deploys it without charging.
		Play.Do("click btnLeft", "click btnShangChang");
		Assert.Equal(0, User.GetCurrentRole());
	}

	[Fact]
	public void M7_EquipUnequipAndSellWithStatsAndSetBonus()
	{
		Start();
		foreach (string key in new[] { "dadikui", "dadijian", "dadijia" })
			User.PutInBag(new StringPairInt { key = key, val = 1 });
		// Worn pieces come first in the bag grid, so the next bag piece is the next cell.
		Play.Do("click btnCharacter", "click equip0", "click btnEquip", "click equip1", "click btnEquip", "click equip2", "click btnEquip");
		// With all three pieces on: ATK 90, DEF 560, HP 600, and the bag is empty.
		Assert.Contains("labAtk: 90", Show());
		Assert.Contains("labDef: 560", Show());
		Assert.Contains("labHp: 600", Show());
		Assert.Empty(User.profile.equipmentsInBag);

		Play.Do("click uiWeapon", "click btnUnEquip");
		// Taking off only the weapon drops ATK from 90 to 30 and DEF from 560 to 60.
		Assert.Contains("labAtk: 30", Show());
		Assert.Contains("labDef: 60", Show());
		Play.Do("click uiHead", "click btnSell", "wait 0.5", "click btnAccept", "wait 0.5");
		// The head sells for 720 gold; it leaves the role, and the bag holds just the unequipped
		// weapon.
		Assert.Equal(1000 + 720, Gold);
		Assert.Null(User.profile.roleList[0].head);
		Assert.Single(User.profile.equipmentsInBag);
	}

	[Fact]
	public void M8_PotionFromTheBagHeals()
	{
		Start();
		User.itemMgr.UpdateItemNumber(7, 2);
		// Item 7 heals 75: health 100 becomes 175, and the count falls from 2 to 1.
		User.SetHealth(100);
		Play.Do("click btnCharacter", "click btnToItem");
		Assert.Contains("item0/labName: Small potion", Show());
		Play.Do("click item0");
		Assert.Equal(175, User.GetHealth());
		Assert.Equal(1, User.itemMgr.GetItemNumber(7));
	}

	[Fact]
	public void M9_SkillLevelsUpForGold()
	{
		Start();
		Play.Do("click btnCharacter", "click btnSkill", "wait 0.5", "click skill1/btnAddition", "click skill1/btnAddition");
		// Each level-up charges the price the row shows, of the level it reaches: Lv2 66, Lv3 132.
		Assert.Equal(3, User.GetRoleProfile().skillList[1].val);
		// 1000 − 66 − 132 = 802 gold; the row then offers Lv4 for 198.
		Assert.Equal(802, Gold);
		Assert.Contains("skill1/labLvInfo: Lv3 to Lv4", Show());
		Assert.Contains("skill1/labGlod: 198", Show());
	}

	[Fact]
	public void M10_IntensifyWithDiamondsRefusedAtLv10OrWhenShort()
	{
		Start();
		User.PutInBag(new StringPairInt { key = "tiekui", val = 1 });
		// One diamond intensify takes the helmet from level 1 to 2 for 10 of the 20 diamonds.
		Play.Do("click btnCharacter", "click btnintensify", "click btnSelect", "click pick0", "click btnDiamond", "wait 0.5", "click btnAccept", "wait 1.5");
		Assert.Equal(2, User.profile.equipmentsInBag[0].val);
		Assert.Equal(10, Diamonds);
		Assert.Contains("labCurrent: k59460", Show());

		// At level 10 the k600/k601 refusal appears.
		User.profile.equipmentsInBag[0].val = 10;
		Play.Do("click btnAccept", "wait 0.5", "click btnDiamond", "wait 0.5");
		Assert.Contains("body: k600\nk601", Show());
		Play.Do("click btnAccept", "wait 0.5");
		// At level 9, the 10 diamonds left are not enough: the k1406 prompt leads to the diamond
		// shop, and the level stays 9.
		User.profile.equipmentsInBag[0].val = 9;
		Play.Do("click btnDiamond");
		Assert.Contains("lab: k1406", Show());
		Play.Do("click btnAccept", "wait 0.5");
		Assert.Equal(9, User.profile.equipmentsInBag[0].val);
		Assert.IsType<DiamondShop>(UIMenu.current);
	}

	[Fact]
	public void M11_ExtractByTierRefusedWhenTheBagIsFull()
	{
		Start();
		Play.Do("click btnCharacter", "click btnExtract", "click btnTier0", "wait 0.5", "click btnAccept", "wait 3");
		Assert.Equal(RateType.Normal, User.GetEquipmentInDB(User.profile.equipmentsInBag[0].key).rateType);
		// A tier-0 draw costs 300 gold, yields a Normal piece and counts one more in
		// extractEquipmentTimes1.
		Assert.Equal(700, Gold);
		Assert.Equal(1, User.userPrefs.GetInt("extractEquipmentTimes1"));
		Assert.Contains("UIEquipInfos/rootGo/labInfo: k589", Show());

		// The bag is filled to 21 pieces; the next draw is refused with k595 and changes neither
		// gold nor the bag.
		while (User.profile.equipmentsInBag.Count < 21)
			User.PutInBag(new StringPairInt { key = "tiejian", val = 1 });
		Play.Do("click btnAccept", "click btnTier0", "wait 0.5", "click btnAccept", "wait 1");
		Assert.Contains("body: k595", Show());
		Assert.Equal(700, Gold);
		Assert.Equal(21, User.profile.equipmentsInBag.Count);
	}

	[Fact]
	public void M12_ItemShopSellsGoodsAndCombatMachineUsesAndSendsX2ToBilling()
	{
		Start();
		Play.Do("click btnShop", "wait 0.5", "click goods1/btnBuy", "click btnCM0");
		Assert.Equal(1, User.itemMgr.GetItemNumber(7));
		// goods1 sells item 7 for 100 gold, and btnCM0 sells one combat machine use for 10
		// diamonds.
		Assert.Equal(900, Gold);
		Assert.Equal(1, CombatMachine.GetTimes());
		Assert.Equal(10, Diamonds);
		Assert.Contains("[billing] double_coins: not paid", Captured(() => Play.Do("click goodsCoinx2")));
		// Billing answers not paid, so the gold award rank stays 1.
		Assert.Equal(1, User.itemMgr.GetGlodAwardRank());
	}

	[Fact]
	public void M13_GoldShopSellsGoldForDiamonds()
	{
		Start();
		Play.Do("click btnGlod", "wait 0.5", "click btnGold0");
		// 10 diamonds buy 1000 gold.
		Assert.Equal(2000, Gold);
		Assert.Equal(10, Diamonds);
	}

	[Fact]
	public void M14_DiamondShopGoesToBillingWhichAnswersNotPaid()
	{
		Start();
		Assert.Contains("[billing] 60diamonds: not paid", Captured(() => Play.Do("click btnDiamond", "wait 0.5", "click btn60")));
		Assert.Contains("HUDText: k622", Show());
		// The not-paid answer shows k622 and leaves the diamonds at 20.
		Assert.Equal(20, Diamonds);
	}

	[Fact]
	public void M15_GiftPacksGoToBillingAndRestoreAsksTheStore()
	{
		Start();
		string log = Captured(() => Play.Do("click btnGiftPack", "click btnPack3", "click btnRestore"));
		Assert.Contains("[billing] giftpack3: not paid", log);
		Assert.False(GiftPackShop.buyedPk3);
		Assert.Equal(1000, Gold);
	}

	[Fact]
	public void M16_GiftMenuStaysClosedInTheFreeEdition()
	{
		Start();
		Assert.IsType<MainMenu>(UIMenu.current);
		Assert.Equal(UIBehaviour.OpenState.Closed, UnityEngine.Object.FindObjectOfType<GiftMenu>().openState);
		// The gift menu is in the scene but stays closed and grants nothing: the diamonds stay 20.
		Assert.Equal(20, Diamonds);
	}

	[Fact]
	public void M17_MissionsListWithStatesAndClaimAFinishedOnesAward()
	{
		Start();
		// The mission token appears only after a further wait.
		Play.Do("wait 1");
		Assert.Contains("btnMission/token/text", Show());
		Play.Do("click btnMission", "wait 0.5");
		Assert.Contains("mission2/labState: (0/3)", Show());
		Assert.Contains("mission3/labState: k10", Show());
		Play.Do("click mission1");
		Assert.Contains("slot0/text: Gold +500", Show());
		Play.Do("click btnAccept");
		// Claiming mission 1 gives 500 gold (1500) and 10 diamonds (30), sets its state to 4 and
		// drops it from the list; the token is gone after the menu closes.
		Assert.Equal(1500, Gold);
		Assert.Equal(30, Diamonds);
		Assert.Equal(4, MissionManager.Instance.GetMission(1).state);
		Assert.DoesNotContain("mission1/", Show());
		Play.Do("click btnBack", "wait 1.5");
		Assert.DoesNotContain("btnMission/token", Show());
	}

	[Fact]
	public void M18_SettingsShowTheSavedChoiceAndResetClassicOrStoryData()
	{
		Start();
		GlobalManager.Instance.EnableBGM(false);
		Play.Do("click btnSetting", "wait 0.2");
		Assert.Contains("togBgm: checked", Show());
		Assert.Contains("togFx: unchecked", Show());

		// Resetting classic data deletes only the classic save, and the story map survives.
		string classic = Paths.savePath + "Save/Classic/data.unity3d", map = Paths.savePath + "Save/Map_xuzhang.unity3d";
		SaveOrLoad.Save(classic, 1);
		SaveOrLoad.Save(map, 1);
		Play.Do("click btnResetData", "wait 0.5", "click btnAccept", "wait 0.5");
		Assert.False(File.Exists(classic));
		Assert.True(File.Exists(map));

		User.profile.roleList[0].level = 5;
		User.itemMgr.UpdateItemNumber(1, 2);
		// Resetting the story deletes the map save, returns hero 0 to level 1 and clears items;
		// the last accept requests quit and deletes the user preferences file.
		Play.Do("click btnResetMLZT", "wait 0.5", "click btnAccept", "wait 0.5");
		Assert.False(File.Exists(map));
		Assert.Equal(1, User.GetLv(0));
		Assert.Equal(0, User.itemMgr.GetItemNumber(1));
		Play.Do("click btnAccept");
		Assert.True(Engine.quitRequested);
		Assert.False(File.Exists(Paths.savePath + "Save/Preferences/user.unity3d"));
	}

	// An achievement earned while signed out is sent at sign-in, and only once.
	[Fact]
	public void M19_LeaderboardSignsInAndSendsEachAchievementOnce()
	{
		Start();
		// The platform is cast to PlayGamesPlatform to read the achievements it has reported.
		PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
		User.GetAchievement(AchievementType.firstfight);
		Assert.Contains("leaderboard LEADERBOARD_ID_HP", Captured(() => Play.Do("click btnGameCenter")));
		Assert.True(Social.localUser.authenticated);
		User.GetAchievement(AchievementType.firstfight);
		Assert.Single(platform.achievementReports);
		// firstfight is reported under ACHIEVEMENT_ID_08.
		Assert.Equal("ACHIEVEMENT_ID_08", platform.achievementReports[0].Key);
	}

	[Fact]
	public void M20_MoreAppsInterstitialDownloadPageAndHelp()
	{
		// The interstitial is logged while the menu starts, so Start itself runs inside the
		// capture.
		string log = Captured(() => { Start(); Play.Do("wait 1"); });
		Assert.Contains("[ads] interstitial", log);
		log = Captured(() => Play.Do("click btnGM", "click btnDownload", "click btnAccept", "click btnBack", "click btnHelp"));
		Assert.Contains("[ads] more apps", log);
		// Only the store URL's prefix is checked.
		Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=", log);
		Assert.Contains("help/text: Climb the tower", Show());
	}

	[Fact]
	public void M21_EscapeAsksAndAcceptQuitsAndSaves()
	{
		string dir = Start();
		User.UpdateGlod(234);
		// Cancelling the Escape dialog neither quits nor saves.
		Play.Do("key Escape", "wait 0.5", "click btnCancel", "wait 0.5");
		Assert.False(Engine.quitRequested);
		Play.Do("key Escape", "wait 0.5");
		Assert.Contains("body: k662", Show());
		Play.Do("click btnAccept");
		Assert.True(Engine.quitRequested);
		// Restarting on the same directory shows that accepting quit saved the gold: 1000 + 234 =
		// 1234.
		Play.Start(dir);
		Assert.Equal(1234, Gold);
	}

	[Fact]
	public void RefusalsWhenMoneyIsShortChargeAndGrantNothing()
	{
		Start();
		// 1000 − 950 leaves 50 gold and 20 − 15 leaves 5 diamonds, too little for every purchase
		// that follows.
		User.UpdateGlod(-950);
		User.UpdateDiamond(-15);
		Play.Do("click btnShop", "wait 0.5", "click goods1/btnBuy", "click btnCM0");
		Assert.Contains("HUDText: k598", Show());
		Assert.Contains("HUDText: k597", Show());
		Play.Do("click btnBack", "wait 0.5", "click btnGlod", "wait 0.5", "click btnGold0", "click btnBack", "wait 0.5");
		Play.Do("click btnCharacter", "click btnSkill", "wait 0.5", "click skill1/btnAddition", "click skill1/btnAddition");
		Play.Do("click btnExtract", "click btnTier0");
		Assert.Contains("lab: k1405", Show());
		// Nothing was charged or granted: the item count, machine uses and bag are empty, and
		// skill 1 stays at level 1.
		Assert.Equal(new[] { 50, 5, 0, 0, 1 }, new[] { Gold, Diamonds, User.itemMgr.GetItemNumber(7), CombatMachine.GetTimes(), User.GetRoleProfile().skillList[1].val });
		Assert.Empty(User.profile.equipmentsInBag);
	}

	[Fact]
	public void GoldAndDiamondsEditedOutsideTheGameAreRestored()
	{
		Start();
		User.profile.glod = 999999;
		User.profile.diamond = 999999;
		// The direct writes are ignored: UpdateGlod(10) returns 1000 + 10, and the diamonds read
		// 20.
		Assert.Equal(1010, User.UpdateGlod(10));
		Assert.Equal(20, Diamonds);
	}

	[Fact]
	public void UpdateExpCarriesTheRestOverLevelsAndStopsAt100()
	{
		Start();
		Assert.Equal(30, User.UpdateExp(0, 180)); // 50 for Lv2, 100 for Lv3
		Assert.Equal(3, User.GetLv(0));
		User.profile.roleList[0].level = 100;
		// 30 carried over + 11970 = 12000; two rounds of 5000 leave 2000 while the level stays
		// 100.
		Assert.Equal(2000, User.UpdateExp(0, 12000 - 30)); // Lv100 needs 5000, again and again
		Assert.Equal(100, User.GetLv(0));
	}

	[Fact]
	public void MenusGoBackToTheMenuThatOpenedThem()
	{
		Start();
		Play.Do("click btnCharacter", "click btnintensify", "click btnSelect");
		Assert.IsType<EquipIntensifySelect>(UIMenu.current);
		Play.Do("click btnAccept");
		Assert.IsType<EquipIntensify>(UIMenu.current);
		Play.Do("click btnBack");
		Assert.IsType<RoleMenu>(UIMenu.current);
		Play.Do("click btnBack");
		Assert.IsType<MainMenu>(UIMenu.current);
		// An empty answer means the click was taken, and the stage menu opens.
		Assert.Equal("", Play.Do("click btnStage"));
		Assert.IsType<StageMenu>(UIMenu.current);
	}

	// A paid purchase grants its goods (diamonds, packs once, x2 items) and a restore
	// gives back what the store still holds.
	[Fact]
	public void PaidPurchasesGrantTheirGoodsAndRestoreGivesThemBack()
	{
		Start();
		try
		{
			// The hook makes billing answer paid; finally turns it off so other tests get not paid
			// again.
			OpenIAB.TestHookAnswerPaid(true);
			Play.Do("click btnDiamond", "wait 0.5", "click btn150", "click btn150", "click btnBack", "wait 0.5");
			// Two 150-diamond purchases: 20 + 300 = 320, and buyAnyThing is set.
			Assert.Equal(320, Diamonds);
			Assert.Equal(1, PlayerPrefs.GetInt("buyAnyThing"));
			Play.Do("click btnShop", "wait 0.5", "click goodsExpx2", "click btnBack", "wait 0.5");
			Assert.Equal(2, User.itemMgr.GetExpAwardRank());
			Play.Do("click btnGiftPack", "click btnPack2", "click btnPack2");
			// The second pack2 purchase is refused with k663; the first gave 300 diamonds (620)
			// and 100000 gold (101000).
			Assert.Contains("HUDText: k663", Show());
			Assert.Equal(620, Diamonds);
			Assert.Equal(101000, Gold);

			PlayerPrefs.DeleteKey("pk2");
			User.itemMgr.itemOwn.Clear();
			// With the pk2 flag and owned items cleared, restore sets the pack flag again,
			// restores exp rank 2 and grants pack2's 300 diamonds again (920).
			Play.Do("click btnRestore");
			Assert.True(GiftPackShop.buyedPk2);
			Assert.Equal(2, User.itemMgr.GetExpAwardRank());
			Assert.Equal(920, Diamonds);
		}
		finally
		{
			OpenIAB.TestHookAnswerPaid(false);
		}
	}
}
