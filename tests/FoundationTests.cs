/*
 * Engine-level pieces are checked without playing a scene: a menu's click handling while paused,
 * the CombatMachine use counter kept in PlayerPrefs, and the equipment and skill price and stat
 * formulas. Tests that build GameObjects or read PlayerPrefs call Engine.Reset first, and run in
 * the shared "Engine" collection.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FoundationTests
{
	/// <summary>
	/// The GameObject stays inactive while the component is added and wired, so the component's
	/// activation callbacks run only once rootGo and btnBack are in place.
	/// </summary>
	static T Menu<T>(string name, bool withBack) where T : UIMenu
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T menu = go.AddComponent<T>();
		menu.rootGo = new GameObject("root");
		menu.rootGo.transform.parent = go.transform;
		if (withBack)
		{
			menu.btnBack = new GameObject("btnBack");
			menu.btnBack.transform.parent = menu.rootGo.transform;
		}
		go.SetActive(true);
		return menu;
	}

	[Fact]
	public void PausedMenuTakesNoClicks()
	{
		Engine.Reset();
		// The camera's mask leaves out the paused layer. Under this mask, btnBack must take no
		// click after OnPause and must take one again after OnResume.
		UICamera.eventReceiverMask = ~(1 << UIBehaviour.PausedLayer);
		HelpMenu help = Menu<HelpMenu>("help", true);
		// Opening help from another menu through ToMenu makes it the current menu before it is
		// paused.
		Menu<UIMenu>("main", false).ToMenu(help);
		help.OnPause();
		Assert.False(UICamera.Click(help.btnBack));
		help.OnResume();
		Assert.True(UICamera.Click(help.btnBack));
		// The mask goes back to every layer so later tests in the collection receive clicks
		// everywhere.
		UICamera.eventReceiverMask = -1;
	}

	[Fact]
	public void CombatMachineCountNeverGoesBelowZero()
	{
		Engine.Reset();
		// Deleting the key starts the count at zero: SubTimes and AddTimes(0) both refuse, and
		// after AddTimes(2) two SubTimes calls bring it back to 0.
		PlayerPrefs.DeleteKey(CombatMachine.CombatMachineKey);
		Assert.False(CombatMachine.SubTimes());
		Assert.False(CombatMachine.AddTimes(0));
		Assert.True(CombatMachine.AddTimes(2));
		Assert.True(CombatMachine.SubTimes());
		Assert.True(CombatMachine.HasTimes());
		Assert.True(CombatMachine.SubTimes());
		Assert.False(CombatMachine.HasTimes());
		Assert.Equal(0, CombatMachine.GetTimes());
	}

	[Fact]
	public void EquipmentStatAndPriceFormulas()
	{
		// Worked values: at base 10, levels 1, 2 and 3 give 10, 12 and 24; at price 50, level 1
		// costs 0 and level 3 costs 110; level 3 costs 30 diamonds.
		Assert.Equal(10, Equipment.CalculateStat(1, 10));
		Assert.Equal(12, Equipment.CalculateStat(2, 10));
		Assert.Equal(24, Equipment.CalculateStat(3, 10));
		Assert.Equal(0, Equipment.CalculatePay(1, 50));
		Assert.Equal(110, Equipment.CalculatePay(3, 50));
		Assert.Equal(30, Equipment.CalculateDiamondPay(3));
	}

	[Fact]
	public void SkillDamageAndLevelUpPrice()
	{
		Engine.Reset();
		SkillData sd = new GameObject("skill").AddComponent<SkillData>();
		sd.multiple = 1.5f;
		sd.growUp = 0.02f;
		Assert.Equal(140, sd.CalculateDamange(6, 100, 20));
		// With attackTurns set to 3, the same call gives 46 instead of 140.
		sd.attackTurns = 3;
		Assert.Equal(46, sd.CalculateDamange(6, 100, 20));
		sd.money = 50;
		Assert.Equal(110, sd.PayForLvUp(3));
		// Passing true lowers the level-3 price from 110 to 100.
		Assert.Equal(100, sd.PayForLvUp(3, true));
	}
}
