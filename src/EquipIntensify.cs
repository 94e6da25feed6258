/*
 * Shows one selected piece of equipment, worn by a role or lying in the bag, with its current stat
 * and the stat it would have one level higher, and upgrades it for gold or diamonds.
 * EquipIntensifySelect hands over the choice through SelectEquipInBag, and OnOpen then redraws
 * through UpdatePanel. A click on either pay button runs ClickIntensify, which checks the level
 * and the funds and opens a confirm tip. Accepting runs ClickAcceptToIntensifyInGenericTip, which
 * charges, upgrades and shows the result. chooseDiamond and lvUpInfo carry the chosen currency and
 * the result text from ClickIntensify to that later handler, and OnClose clears the selection.
 */
using UnityEngine;

public class EquipIntensify : UIMenu
{
	public UILabel labCurrent;
	public UILabel labNext;
	public UILabel labInfo;
	public GameObject btnSelect;
	public GameObject btnDiamond;
	public GameObject btnGlod;

	public GameObject spAnimFxIntensifyPrefab;

	GenericTip genericTip;
	EquipIntensifySelect selectMenu;
	UIEquipment uiEquipment;
	/// <summary>
	/// Set by ClickIntensify from the clicked button and read when the upgrade is applied; reset to
	/// false after each applied attempt.
	/// </summary>
	bool chooseDiamond = false;
	/// <summary>
	/// The selected.
	/// </summary>
	EquipInBag selected;
	/// <summary>
	/// Result text built by ClickIntensify from the item name, the next level and the next-level
	/// stat; shown and then emptied only when an upgrade succeeds.
	/// </summary>
	string lvUpInfo = string.Empty;



	public void SelectEquipInBag(EquipInBag eib)
	{
		// Null clears the choice, as OnClose does; the panel reflects the new value only at the
		// next UpdatePanel.
		selected = eib;
	}

	protected override void OnOpen()
	{
		base.OnOpen();

		// The select button also serves as the preview cell, so its UIEquipment shows the selected
		// item.
		uiEquipment = btnSelect.GetComponent<UIEquipment>();
		
		UpdatePanel();
	}

	void UpdatePanel()
	{
		// Labels start as "-" so any branch that finds nothing leaves a placeholder; labNext keeps
		// it when the item is at max level.
		labInfo.text = "-";
		labCurrent.text = "-";
		labNext.text = "-";

		if (selected != null)
		{
			// Worn items are found through the role's slot picked by typeIndex (0 head, 1 weapon,
			// 2 cuirass); bag items are found through inBagIndex.
			if (selected.isEquiped)
			{
				StringPairInt spi = null;

				if (selected.typeIndex == 0)
				{
					spi = MonoSingleton<UserManager>.Instance.profile.roleList[selected.roleIndex].head;
				}
				else if (selected.typeIndex == 1)
				{
					spi = MonoSingleton<UserManager>.Instance.profile.roleList[selected.roleIndex].weapon;
				}
				else if (selected.typeIndex == 2)
				{
					spi = MonoSingleton<UserManager>.Instance.profile.roleList[selected.roleIndex].cuirass;
				}

				// The key names the database entry; when no entry is found the preview is cleared
				// and the labels keep "-".
				Equipment equip = MonoSingleton<UserManager>.Instance.equipMgr.GetEquipmentInDB(spi.key);

				if (equip != null)
				{
					uiEquipment.UpdatePanel(equip, spi.val, true);

					// Info lists the name, the level held in spi.val, the rate type and, for worn
					// items only, the wearing role's name.
					labInfo.text = Localization.Get("k589") + Localization.Get(equip.nameKey) + "\n"
						+ Localization.Get("k615") + spi.val.ToString() + "\n"
						+ Localization.Get("k590") + equip.rateTypeText + "\n"
						+ Localization.Get("k24") + MonoSingleton<UserManager>.Instance.GetRoleName(selected.roleIndex);

					// The stat that grows depends on the slot: health for a head, damage for a
					// weapon, defence for a cuirass. Any other type keeps 0 with an empty label
					// prefix.
					int baseStat = 0;
					if (equip.equipmentType == EquipmentType.Head)
					{
						baseStat = equip.health;
					}
					else if (equip.equipmentType == EquipmentType.Weapon)
					{
						baseStat = equip.damage;
					}
					else if (equip.equipmentType == EquipmentType.Cuirass)
					{
						baseStat = equip.defence;
					}

					string s = string.Empty;
					if (equip.equipmentType == EquipmentType.Head)
					{
						s = Localization.Get("k594");
					}
					else if (equip.equipmentType == EquipmentType.Weapon)
					{
						s = Localization.Get("k592");
					}
					else if (equip.equipmentType == EquipmentType.Cuirass)
					{
						s = Localization.Get("k593");
					}

					labCurrent.text = s + Equipment.CalculateStat(spi.val, baseStat).ToString();

					// The next-level preview only appears below Def.MaxEquipmentLevel; at the cap
					// labNext stays "-".
					if (spi.val < Def.MaxEquipmentLevel)
					{
						labNext.text = s + Equipment.CalculateStat(spi.val + 1, baseStat).ToString();
					}
				}
				else
				{
					uiEquipment.UpdatePanel(null, 1, false);
				}
			}
			else
			{
				// Same display as the worn branch, but without the role line, since a bag item
				// belongs to no role.
				StringPairInt spi = MonoSingleton<UserManager>.Instance.profile.equipmentsInBag[selected.inBagIndex];
				Equipment equip = MonoSingleton<UserManager>.Instance.equipMgr.GetEquipmentInDB(spi.key);

				if (equip != null)
				{
					uiEquipment.UpdatePanel(equip, spi.val, false);

					labInfo.text = Localization.Get("k589") + Localization.Get(equip.nameKey) + "\n"
						+ Localization.Get("k615") + spi.val.ToString() + "\n"
						+ Localization.Get("k590") + equip.rateTypeText;

					int baseStat = 0;
					if (equip.equipmentType == EquipmentType.Head)
					{
						baseStat = equip.health;
					}
					else if (equip.equipmentType == EquipmentType.Weapon)
					{
						baseStat = equip.damage;
					}
					else if (equip.equipmentType == EquipmentType.Cuirass)
					{
						baseStat = equip.defence;
					}

					string s = string.Empty;
					if (equip.equipmentType == EquipmentType.Head)
					{
						s = Localization.Get("k594");
					}
					else if (equip.equipmentType == EquipmentType.Weapon)
					{
						s = Localization.Get("k592");
					}
					else if (equip.equipmentType == EquipmentType.Cuirass)
					{
						s = Localization.Get("k593");
					}

					labCurrent.text = s + Equipment.CalculateStat(spi.val, baseStat).ToString();

					if (spi.val < Def.MaxEquipmentLevel)
					{
						labNext.text = s + Equipment.CalculateStat(spi.val + 1, baseStat).ToString();
					}
				}
				else
				{
					uiEquipment.UpdatePanel(null, 1, false);
				}
			}
		}
		else
		{
			uiEquipment.UpdatePanel(null, 1, false);
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
		SelectEquipInBag(null);
	}

	protected override void OnAwake()
	{
		openState = OpenState.Closed;

		genericTip = GetComponentInChildren<GenericTip>();
		// Found anywhere in the scene; EquipIntensifySelect finds this menu with GetComponent, so
		// both are expected on the same GameObject.
		selectMenu = FindObjectOfType<EquipIntensifySelect>();

		UIEventListener.Get(btnSelect).onClick = delegate(GameObject go) {
			ToMenu(selectMenu);
		};

		// Both pay buttons share ClickIntensify, which tells them apart by the GameObject passed
		// in.
		UIEventListener.Get(btnDiamond).onClick = ClickIntensify;
		UIEventListener.Get(btnGlod).onClick = ClickIntensify;

		UIEventListener.Get(btnBack).onClick = delegate(GameObject go) {
			OnBack();
		};
	}

	void NeedToSelectEquipmentTip()
	{
		// Pauses this menu while an accept-only tip says that nothing is selected; accepting
		// closes the tip and resumes once it has closed.
		OnPause();

		genericTip.SetType(Localization.Get("k596"), Localization.Get("k599"), GenericTip.TipType.Accept);
		genericTip.onAccept = delegate {
			genericTip.Open(false).onCloseFinished = OnResume;
		};
		genericTip.Open(true);
	}

	void TooHightLevelTip()
	{
		// Same pattern as NeedToSelectEquipmentTip, with the max-level message.
		OnPause();

		genericTip.SetType(Localization.Get("k596"), Localization.Get("k600") + "\n" + Localization.Get("k601"), GenericTip.TipType.Accept);
		genericTip.onAccept = delegate {
			genericTip.Open(false).onCloseFinished = OnResume;
		};
		genericTip.Open(true);
	}

	/// <summary>
	/// Clicks the intensify Diamond or Glod.
	/// </summary>
	/// <param name="go">Go.</param>
	void ClickIntensify(GameObject go)
	{
		// 1.判断被选中的情况
		if (selected == null)
		{
			NeedToSelectEquipmentTip();
			return;
		}

		// 2.检查当前装备是否可强化
		StringPairInt originSpi = null;

		// 2.1. 穿在身上的
		if (selected.isEquiped)
		{
			if (selected.typeIndex == 0)
			{
				originSpi = MonoSingleton<UserManager>.Instance.profile.roleList[selected.roleIndex].head;
			}
			else if (selected.typeIndex == 1)
			{
				originSpi = MonoSingleton<UserManager>.Instance.profile.roleList[selected.roleIndex].weapon;
			}
			else if (selected.typeIndex == 2)
			{
				originSpi = MonoSingleton<UserManager>.Instance.profile.roleList[selected.roleIndex].cuirass;
			}
		}
		// 2.2. 背包里的 
		else
		{
			originSpi = MonoSingleton<UserManager>.Instance.profile.equipmentsInBag[selected.inBagIndex];
		}

		// The cap is checked before funds, so an item already at Def.MaxEquipmentLevel never
		// reaches a cost calculation.
		if (originSpi.val >= Def.MaxEquipmentLevel)
		{
			TooHightLevelTip();
			return;
		}

		chooseDiamond = false;
		// Only the diamond button sets chooseDiamond; any other sender counts as gold.
		if (go == btnDiamond)
		{
			chooseDiamond = true;
		}

		Equipment equip = MonoSingleton<UserManager>.Instance.equipMgr.GetEquipmentInDB(originSpi.key);

		if (equip != null)
		{
			// Gold is priced on the target level and the item's buy value; the diamond branch
			// below replaces this with CalculateDiamondPay on the current level. For a level 3
			// item, gold costs CalculatePay(4, buy) and diamonds cost CalculateDiamondPay(3).
			int cost = Equipment.CalculatePay(originSpi.val + 1, equip.buy);
			lvUpInfo = Localization.Get(equip.nameKey) + " +" + (originSpi.val + 1).ToString() + "\n";

			switch (equip.equipmentType)
			{
			case EquipmentType.Unknown:
				// An Unknown type leaves the result text empty, so a success for it shows an empty
				// body.
				lvUpInfo = string.Empty;
				break;
			case EquipmentType.Head:
				lvUpInfo += Localization.Get("k594") + " " + Equipment.CalculateStat(originSpi.val + 1, equip.health);
				break;
			case EquipmentType.Weapon:
				lvUpInfo += Localization.Get("k592") + " " + Equipment.CalculateStat(originSpi.val + 1, equip.damage);
				break;
			case EquipmentType.Cuirass:
				lvUpInfo += Localization.Get("k593") + " " + Equipment.CalculateStat(originSpi.val + 1, equip.defence);
				break;
			}

			// 2.强化费用检查
			if (chooseDiamond)
			{
				// 2.1. Diamond计算
				cost = Equipment.CalculateDiamondPay(originSpi.val);
				if (MonoSingleton<UserManager>.Instance.profile.diamond < cost)
				{
					// Short of diamonds: the window's cancel callback only closes it. Accept backs
					// out of this menu, force-closes the RoleMenu and switches to the diamond shop
					// through BaseMenu, or through MainMenu when no BaseMenu exists.
					UIEventListener.VoidDelegate msgBtnC = delegate(GameObject btnC) {
						MonoSingleton<UITipInWindow>.Instance.Open(false, string.Empty);
					};
					
					UIEventListener.VoidDelegate msgBtnA = delegate(GameObject btnA) {
						OnBack();
						FindObjectOfType<RoleMenu>().ForceClose(null);

						BaseMenu menu = FindObjectOfType<BaseMenu>();
						if (menu != null)
						{
							menu.ForceToDiamondShopMenu();
						}
						else
						{
							MainMenu mainMenu = FindObjectOfType<MainMenu>();

							if (mainMenu != null)
							{
								mainMenu.ForceToDiamondShopMenu();
							}
							else
							{
								Debug.LogWarning("[Error] can not open gold shop menu");
							}
						}

						MonoSingleton<UITipInWindow>.Instance.Open(false, string.Empty);
					};
					MonoSingleton<UITipInWindow>.Instance.Open(true, Localization.Get("k1406"), msgBtnC, msgBtnA);

					return;
				}
			}
			else
			{
				// 2.2. Glod计算
				if (MonoSingleton<UserManager>.Instance.profile.glod < cost)
				{
					// Same pair of callbacks for a gold shortfall, leading to the gold shop
					// instead.
					UIEventListener.VoidDelegate msgBtnC = delegate(GameObject btnC) {
						MonoSingleton<UITipInWindow>.Instance.Open(false, string.Empty);
					};
					
					UIEventListener.VoidDelegate msgBtnA = delegate(GameObject btnA) {
						OnBack();
						FindObjectOfType<RoleMenu>().ForceClose(null);

						BaseMenu menu = FindObjectOfType<BaseMenu>();
						if (menu != null)
						{
							menu.ForceToGoldShopMenu();
						}
						else
						{
							MainMenu mainMenu = FindObjectOfType<MainMenu>();

							if (mainMenu != null)
							{
								mainMenu.ForceToGoldShopMenu();
							}
							else
							{
								Debug.LogWarning("[Error] can not open gold shop menu");
							}
						}

						MonoSingleton<UITipInWindow>.Instance.Open(false, string.Empty);
					};
					MonoSingleton<UITipInWindow>.Instance.Open(true, Localization.Get("k1405"), msgBtnC, msgBtnA);

					return;
				}
			}

			// The menu stays paused while the confirm tip shows the currency and the negative
			// cost. Accept applies the upgrade; cancel closes the tip and resumes.
			OnPause();

			string currency = chooseDiamond ? Localization.Get("k584") : Localization.Get("k580");

			genericTip.SetType(Localization.Get("k596"), currency + "\n-" + cost.ToString(), GenericTip.TipType.CancelOrAccept);
			genericTip.Open(true);
			
			genericTip.onAccept = ClickAcceptToIntensifyInGenericTip;
			genericTip.onCancel = ClickCancel;
		}
		else
		{
			// With no database entry, nothing is charged and the menu is not paused.
			Debug.LogWarning("spi.key = " + originSpi.key);
		}
	}

	void ClickAcceptToIntensifyInGenericTip()
	{
		// Work runs in stages. First the tip closes, then the effect plays on the preview cell,
		// and one frame after its animation the charge and the upgrade happen.
		genericTip.Open(false).onCloseFinished = delegate {

			// 3.1. Play a particle.
			GameObject go = NGUITools.AddChild(btnSelect, spAnimFxIntensifyPrefab);
			UISpriteAnimation spAnim = go.GetComponentInChildren<UISpriteAnimation>();
			spAnim.SetOnFinished( delegate {
				// 3.2. Do some calculating.
				this.YieldOneFrame( delegate {
					bool didUpgrade = false;

					// The entry is looked up again from the profile, so it reflects the data at
					// the moment the upgrade is applied.
					StringPairInt originSpi = null;
					
					// 2.1. from equip in role
					if (selected.isEquiped)
					{
						if (selected.typeIndex == 0)
						{
							originSpi = MonoSingleton<UserManager>.Instance.profile.roleList[selected.roleIndex].head;
						}
						else if (selected.typeIndex == 1)
						{
							originSpi = MonoSingleton<UserManager>.Instance.profile.roleList[selected.roleIndex].weapon;
						}
						else if (selected.typeIndex == 2)
						{
							originSpi = MonoSingleton<UserManager>.Instance.profile.roleList[selected.roleIndex].cuirass;
						}
					}
					// 2.2. from equip in bag 
					else
					{
						originSpi = MonoSingleton<UserManager>.Instance.profile.equipmentsInBag[selected.inBagIndex];
					}
					
					Equipment equip = MonoSingleton<UserManager>.Instance.equipMgr.GetEquipmentInDB(originSpi.key);
					int buy = equip.buy;

					// 3.1. Diamond Branch
					if (chooseDiamond)
					{
						// Diamonds are charged with the same formula the confirm tip showed, taken
						// before the level changes, and this branch always upgrades.
						MonoSingleton<UserManager>.Instance.UpdateDiamond(-Equipment.CalculateDiamondPay(originSpi.val));						

						didUpgrade = true;
						// Increments the level on the entry read from the profile.
						originSpi.val++;
						uiEquipment.UpdatePanel(equip, originSpi.val, true);
					}
					// 3.2. Glod Branch
					else
					{
						// Gold is charged on every attempt, success or not, using the same formula
						// shown in the confirm tip.
						MonoSingleton<UserManager>.Instance.UpdateGlod(-Equipment.CalculatePay(originSpi.val + 1, buy));

						// The success chance comes from LvUpOdds on the pre-upgrade level; for
						// example, level 3 gives 0.7.
						if (UnityEngine.Random.value <= LvUpOdds(originSpi.val))
						{
							didUpgrade = true;
							originSpi.val++;
							uiEquipment.UpdatePanel(equip, originSpi.val, true);
						}
					}

					chooseDiamond = false;
					// 3.3. finaly, update Panel.
					UpdatePanel();

					// A success shows an accept-only tip with lvUpInfo, and a failure shows a
					// cancel-only tip with the failure text. Either button ends in ClickCancel,
					// which closes the tip and resumes.
					GenericTip.TipType tipType = didUpgrade ? GenericTip.TipType.Accept : GenericTip.TipType.Cancel;
					genericTip.onAccept = ClickCancel;
					genericTip.onCancel = ClickCancel;
					var resultText = Localization.Get("k600");
					if (didUpgrade)
					{
						resultText = lvUpInfo;
						lvUpInfo = string.Empty;
					}
					genericTip.SetType(Localization.Get("k596"), resultText, tipType);
					genericTip.Open(true);
				});
				// The effect object is destroyed as soon as its animation ends; the upgrade itself
				// runs one frame later from the deferred callback.
				Destroy(go);
			});
		};
	}

	void ClickCancel()
	{
		// Resumes the menu only after the tip's close animation has finished.
		genericTip.Open(false).onCloseFinished = OnResume;
	}

	float LvUpOdds(int curLv, bool payDiamond = false)
	{
		if (payDiamond)
		{
			return 1f;
		}
		else
		{
			// Gold odds drop by a tenth per level: level 0 gives 1.0, level 3 gives 0.7 and level
			// 9 gives 0.1. The diamond flag returns 1 without looking at the level.
			return (10 - curLv) * 0.1f;
		}
	}
}
