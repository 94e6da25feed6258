/*
 * Drives a role screen that previews one role at a time by previewIndex and shows its stats, its
 * three worn equipment slots, a bag of equipment and a bag of consumable items. Through it the
 * player can switch or unlock a role, use items, and equip, unequip or sell gear. OnAwake wires
 * the buttons and prebuilds the default bag cells. OnOpen syncs previewIndex to the current role
 * and refreshes every panel. Each action changes UserManager state and then reruns the matching
 * Update methods. Modal tips are always bracketed by OnPause/OnResume, and selected carries the
 * clicked slot from opening a tip to its callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoleMenu : UIMenu {

	/// <summary>
	/// Minimum number of equipment cells kept in the bag table; the table grows past this when
	/// needed and shrinks back to it, never below, with spare cells shown empty.
	/// </summary>
	public const int EquipInBagDefaultSize = 12;
	public const int ItemInBagDefaultSize = 12;

	public UILabel labLv;
	public UILabel labHp;
	public UILabel labAtk;
	public UILabel labDef;
	public UILabel labExp;
	public UILabel labName; 

	public Transform posToWhenSkillListOpen;
	
	public GameObject btnSkill;
    public GameObject btnExtract;
    public GameObject btnintensify;

	/// <summary>
	/// Index into userMgr.profile.roleList of the role on screen; it can differ from the current
	/// role, and every panel, purchase and item use reads it.
	/// </summary>
	[HideInInspector]
	public int previewIndex;

	// 佩戴的装备
	public UIEquipment uiHead;
	public UIEquipment uiWeapon;
	public UIEquipment uiCuirass;
	// 背包中的装备
	public UIScrollView uiEquipmentsScrollView;
	public UITable uiEquipmentsTable;
	public UIEquipment uiEquipmentPrefab;

	//背包中的道具
	public UIScrollView svItemInBag;
	public UITable tabItemInBag;
	public UIItemInBag itemInBagPrefab;

	private SkillListMenu skillListMenu;

	//RoleShow
	public Transform rolePivot;
	[HideInInspector]
	public GameObject roleGo; // preview

	//bag
	public GameObject pnlEquipInBag;
	public GameObject pnlItemInBag;
	public GameObject btnToEquip;
	public GameObject btnToItem;

	public GameObject btnLeft;
	public GameObject btnRight;
	public GameObject btnShangChang;
	public UISprite spShangChang;
	public UILabel labShangChang;
	public string spNameYiShangChang;
	public string spNameShangChang;

	/// <summary>
	/// Rebuilt on every UpdateUIEquipmentsInBag; maps each filled bag cell to where its equipment
	/// lives, so click handlers can resolve the clicked GameObject.
	/// </summary>
	public Dictionary<GameObject, EquipInBag> equipInBagDic = new Dictionary<GameObject, EquipInBag>();
	/// <summary>
	/// Maps each filled item cell to its item hashId; empty cells are never entered.
	/// </summary>
	public Dictionary<GameObject, int> itemIdsInBag = new Dictionary<GameObject, int>();
	private List<UIItemInBag> itemInBagList = new List<UIItemInBag>();

	/// <summary>
	/// Parallel lists: entry i of depthOrder0 or depthOrder1 becomes the depth of sprite i, so both
	/// need at least as many entries as btnsInBagTop.
	/// </summary>
	public List<UISprite> btnsInBagTop = new List<UISprite>();
	public List<int> depthOrder0 = new List<int>(); // for equip
	public List<int> depthOrder1 = new List<int>(); // for item

	public Color inactiveColor = Color.grey;
	private Color activeColor = Color.white;

	private UIEquipmentTip equipmentTip;
	private GenericTip genericTip;

	public UILabel labGlod;

	/// <summary>
	/// Slot or cell whose equipment tip is open; the sell, equip and unequip callbacks read it, and
	/// it is cleared once they finish.
	/// </summary>
	private GameObject selected;
	
	private UIEventListener listenerHead;
	private UIEventListener listenerWeapon;
	private UIEventListener listenerCuirass;

	private List<UIEquipment> uiEquipmentsInBag = new List<UIEquipment>();
	/// <summary>
	/// Only worn slots whose key resolves in the equipment DB are entered, so clicking an empty or
	/// unknown slot opens nothing.
	/// </summary>
	private Dictionary<GameObject, StringPairInt> equipmentsSpiInRole = new Dictionary<GameObject, StringPairInt>();

    private EquipExtract epExtract;
    private EquipIntensify epIntensify;

	/// <summary>
	/// Indexed by role index: a payType above zero charges diamonds, otherwise gold; payPrieces
	/// holds the amount for the same role.
	/// </summary>
	public int[] payTypes = new int[3];
	public int[] payPrieces = new int[3];
	
	private UserManager userMgr;
	private GlobalManager globalMgr;

	public GameObject tutorial0;
	public GameObject tutorial1;
	public GameObject tutorial2;
	public GameObject tutorial3;
	public GameObject tutorial4;
	public GameObject tutorial5;
	public GameObject tutorial6;
	
	public GameObject click1;
	public GameObject click2;
	public GameObject click3;
	public GameObject click4;
	public GameObject click5;
	public GameObject click6;

	/// <summary>
	/// Damage and defence are recomputed first so equipment changes show. Stored health is clamped
	/// to the maximum, e.g. hp 120 with max 100 stores and shows 100.
	/// </summary>
	public void UpdateStatusPanel() {
		userMgr.UpdateRoleDamageAndDefence(previewIndex);

		int lv = userMgr.GetLv(previewIndex);
		int hp = userMgr.GetHealth(previewIndex);
		int maxHp = userMgr.GetMaxHealth(previewIndex);
		if (hp > maxHp) {
			hp = maxHp;
			userMgr.SetHealth(previewIndex, maxHp);
		}
		int dmg = userMgr.GetDamage(previewIndex);
		int def = userMgr.GetDefence(previewIndex);
		int exp = userMgr.GetExp(previewIndex);
		int expDB = userMgr.GetExpInDB(previewIndex);

		labLv.text = lv.ToString();
		labHp.text = hp.ToString();
		labAtk.text = dmg.ToString();
		labDef.text = def.ToString();
		labExp.text = exp.ToString() + "/" + expDB.ToString();
		labName.text = userMgr.GetRoleName(previewIndex);
	}

	/// <summary>
	/// Wires every button once and prebuilds the bag cells; the state-dependent handlers for worn
	/// slots are attached later, in UpdateUIEquipmentsInRole.
	/// </summary>
	protected override void OnAwake() {
		openState = OpenState.Closed;
		userMgr = MonoSingleton<UserManager>.Instance;
		globalMgr = MonoSingleton<GlobalManager>.Instance;

		skillListMenu = this.GetComponent<SkillListMenu>();
		equipmentTip = this.GetComponentInChildren<UIEquipmentTip>();
		genericTip = this.GetComponentInChildren<GenericTip>();
        epExtract = base.GetComponent<EquipExtract>();
        epIntensify = base.GetComponent<EquipIntensify>();

		UIEventListener.Get(btnToEquip).onClick = (go) => {
			SetBagType(BagType.Equip);
		};
		UIEventListener.Get(btnToItem).onClick = (go) => {
			SetBagType(BagType.Item);
		};
		// The menu starts on the equipment tab.
		SetBagType(BagType.Equip);

		// Left and right keep previewIndex within 0 to roleList.Count - 1 and refresh only when it
		// actually moves.
		UIEventListener.Get(btnLeft).onClick = (go) => {
			if (previewIndex > 0) {
				previewIndex--;
				SwitchPreview();
			}
		};
		UIEventListener.Get(btnRight).onClick = (go) => {
			if (previewIndex < userMgr.profile.roleList.Count -1) {
				previewIndex++;
				SwitchPreview();
			}
		};

		UIEventListener.Get(btnShangChang).onClick = (go) => {

			// In the StoryMode scene the role cannot be changed; a tip is shown instead.
			if(Application.loadedLevelName == "StoryMode")
			{
                MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k28"), Color.red);
                return;
			}

			// Only acts when the previewed role is not the current one. An unlocked role
			// (lockingState > 0) becomes current at once; a locked one opens a purchase dialog
			// priced from payPrieces and payTypes.
			if (previewIndex != userMgr.GetCurrentRole()) {
				int lockingState = userMgr.profile.lockingStates[previewIndex];
				if (lockingState > 0) {
					userMgr.SetCurrentRole(previewIndex);
					UpdateBtnShangChang();
				} else {
					int prieces = payPrieces[previewIndex];
					Debug.Log("prieces need = " + prieces);
					string content = Localization.Get("k586") + " " + prieces + " ";
					int payType = payTypes[previewIndex];
					if (payType > 0) {
						content += Localization.Get("k584");
					} else {
						content += Localization.Get("k580");
					}
					
					genericTip.SetType(
						Localization.Get("k587"),
						content,
						GenericTip.TipType.CancelOrAccept);
					// The result of UpdateDiamond(0) or UpdateGlod(0) is compared against the
					// price as the current balance before anything is spent.
					genericTip.onAccept = delegate
					{
						bool enough = false;
						if (payType > 0) {
							if (userMgr.UpdateDiamond(0) >= prieces) {
								enough = true;
							}
						} else {
							if (userMgr.UpdateGlod(0) >= prieces) {
								enough = true;
							}
						}

						// On enough funds: pay, make the role current, mark it unlocked with
						// lockingStates = 1, then close and resume.
						if (enough) {
							if (payType > 0) {
								userMgr.UpdateDiamond(-prieces);
							} else {
								userMgr.UpdateGlod(-prieces);
							}
							userMgr.SetCurrentRole(previewIndex);
							userMgr.profile.lockingStates[previewIndex] = 1;
							UpdateBtnShangChang();
							genericTip.onCloseFinished = OnResume;
							genericTip.Open(false);
						} else {

							// Without enough funds the same tip is reused as an Accept-only
							// notice, and onAccept is replaced so that pressing it only closes and
							// resumes.
							genericTip.onAccept = delegate
							{
								genericTip.onCloseFinished = OnResume;
								genericTip.Open(false);
							};

							content = string.Empty;
							if (payType > 0) {
								content += Localization.Get("k584");
							} else {
								content += Localization.Get("k580");
							}
							content = content + " " + Localization.Get("k585");
							genericTip.SetType(
								Localization.Get("k596"),
								content,
								GenericTip.TipType.Accept);
						}
					};
					genericTip.onCancel = delegate
					{
						genericTip.onCloseFinished = OnResume;
						genericTip.Open(false);
					};

					// Pausing before opening keeps the menu and skill list from taking input until
					// a close callback calls OnResume.
					OnPause();
					genericTip.Open(true);
				}
			}
		};

		UIEventListener.Get(btnBack).onClick = ForceClose;

        // Switches to the extract or intensify menu and hides the skill list panel if it is
        // showing.
        UIEventListener.Get(btnExtract).onClick = (go) =>
        {
            ToMenu(epExtract);
            if (skillListMenu.showed)
            {
                skillListMenu.pnlGo.SetActive(false);
            }
        };
        UIEventListener.Get(btnintensify).onClick = (go) =>
        {
            ToMenu(epIntensify);
            if (skillListMenu.showed)
            {
                skillListMenu.pnlGo.SetActive(false);
            }
        };

		//uiEquipmentsTable
		UIEquipment uiEquipment = null;
		// Prebuilds EquipInBagDefaultSize empty cells so the grid is full before any data is
		// loaded.
		for (int i = 0; i < EquipInBagDefaultSize; i++) {
			uiEquipment = NGUITools.AddChild(uiEquipmentsTable.gameObject, uiEquipmentPrefab.gameObject).GetComponent<UIEquipment>();
			uiEquipmentsInBag.Add(uiEquipment);
		}
		uiEquipmentsTable.repositionNow = true;

		//tabItemInBag
		UIItemInBag uiitemInBag = null;
		for (int i = 0; i < ItemInBagDefaultSize; i++) {
			uiitemInBag = NGUITools.AddChild(tabItemInBag.gameObject, itemInBagPrefab.gameObject).GetComponent<UIItemInBag>();
			itemInBagList.Add(uiitemInBag);
		}
		tabItemInBag.repositionNow = true;

		// Listeners are cached here; their onClick is assigned on each UpdateUIEquipmentsInRole.
		listenerHead = UIEventListener.Get(uiHead.gameObject);
		listenerWeapon = UIEventListener.Get(uiWeapon.gameObject);
		listenerCuirass = UIEventListener.Get(uiCuirass.gameObject);

		// Toggles the skill list by sliding rootGo to posToWhenSkillListOpen or back to zero over
		// the list's own duration. The menu stays paused until onMoveEnd resumes it.
		UIEventListener.Get(btnSkill).onClick = (go) => {
			OnPause();
			skillListMenu.onMoveEnd = delegate
			{
				OnResume();
			};
			if (skillListMenu.showed) {
                TweenPosition.Begin(rootGo, skillListMenu.duration, Vector3.zero);
                skillListMenu.MoveTo(false);
			}
			else {
                TweenPosition.Begin(rootGo, skillListMenu.duration, posToWhenSkillListOpen.localPosition);
                skillListMenu.MoveTo(true);
				skillListMenu.UpdateSkillList();
			}
		};
	}

	/// <summary>
	/// The optional GameObject lets this serve as an onClick handler and also be called directly.
	/// </summary>
	public void ForceClose(GameObject go = null) {
		this.OnBack();

		if (skillListMenu.showed) {
			skillListMenu.pnlGo.SetActive(false);
		}
	}

	private void SetBagType(BagType bType) {

		switch (bType) {
			case BagType.Equip: {
				pnlEquipInBag.SetActive(true);
				pnlItemInBag.SetActive(false);

				// Highlights tab sprite 0 for the equipment bag; sprite 2 is always drawn in the
				// active color.
				UpdateSpriteDepth(this.btnsInBagTop, this.depthOrder0, 0, 2);

				uiEquipmentsScrollView.ResetPosition();
				break;
			}
			case BagType.Item: {
				pnlEquipInBag.SetActive(false);
				pnlItemInBag.SetActive(true);

				UpdateSpriteDepth(this.btnsInBagTop, this.depthOrder1, 1, 2);

				svItemInBag.ResetPosition();
				break;
			}
			default: {
				Debug.LogWarning("[Error] BagType = " + bType.ToString());
				break;
			}
		}
	}

	/// <summary>
	/// Three states: the previewed role is current, is unlocked, or is locked. The last two share
	/// the same sprite and differ only in label.
	/// </summary>
	private void UpdateBtnShangChang() {
		if (previewIndex == userMgr.GetCurrentRole()) {
			labShangChang.text = Localization.Get("k581");
			spShangChang.spriteName = spNameYiShangChang;
		} else {
			int lockingState = userMgr.profile.lockingStates[previewIndex];
			if (lockingState > 0) {
				labShangChang.text = Localization.Get("k582");
				spShangChang.spriteName = spNameShangChang;
			} else {
				labShangChang.text = Localization.Get("k583");
				spShangChang.spriteName = spNameShangChang;
			}
		}
	}

	/// <summary>
	/// Sets each sprite's depth from dpOrders[i] and colors it active only when i is activeSp or
	/// ignoreSp. E.g. activeSp 1, ignoreSp 2 over three sprites gives grey, white, white.
	/// </summary>
	private void UpdateSpriteDepth(List<UISprite> spList, List<int> dpOrders, int activeSp, int ignoreSp) {
		UISprite sp = null;
		for (int i = 0, imax = spList.Count; i < imax; i++) {
			sp = spList[i];
			sp.depth = dpOrders[i];
			if (i == activeSp || i == ignoreSp) {
				sp.color = activeColor;
			} else {
				sp.color = inactiveColor;
			}
		}
	}

	/// <summary>
	/// Refreshes everything tied to previewIndex. The bags are not refreshed, because their
	/// contents do not depend on which role is previewed.
	/// </summary>
	private void SwitchPreview() {
		UpdateBtnShangChang();
		UpdateRolePreview();
		UpdateStatusPanel();
		if (skillListMenu.showed) {
			skillListMenu.UpdateSkillList();
		}
		UpdateUIEquipmentsInRole();
	}

	/// <summary>
	/// The previous preview object is destroyed before a new one is spawned under rolePivot. A
	/// negative X scale mirrors the skeleton horizontally.
	/// </summary>
	private void UpdateRolePreview() {
		if (roleGo != null) {
			GameObject.Destroy(roleGo);
		}
		roleGo = globalMgr.AddRoleInRoom(rolePivot.gameObject, previewIndex);
		SkeletonAnimation anim = roleGo.GetComponentInChildren<SkeletonAnimation>();
		if (anim != null) {
			anim.transform.localScale = new Vector3(-1f, 1f, 1f);
		}
	}

	/// <summary>
	/// Each slot with an empty pair or an unknown key shows an empty panel (null, 1, false). A
	/// known key shows the equipment with its count val and the equipped flag.
	/// </summary>
	private void UpdateUIEquipmentsInRole() {
		equipmentsSpiInRole.Clear();

		RoleProfile rProfile = userMgr.GetRoleProfile(previewIndex);
		
		StringPairInt head = rProfile.head;
		StringPairInt weapon = rProfile.weapon;
		StringPairInt cuirass = rProfile.cuirass;

		// Clearing equipmentsSpiInRole first ensures slots emptied since the last refresh no
		// longer open a tip.
		if(!StringPairInt.IsNullOrEmpty(head))
		{
			Equipment e = userMgr.equipMgr.GetEquipmentInDB(head.key);
			if (e == null) {
				uiHead.UpdatePanel(null, 1, false);
			} else {
				uiHead.UpdatePanel(e, head.val, true);
				equipmentsSpiInRole.Add(uiHead.gameObject, head);
			}
		}
		else
		{
			uiHead.UpdatePanel(null, 1, false);
		}

		if(!StringPairInt.IsNullOrEmpty(weapon))
		{
			Equipment e = userMgr.equipMgr.GetEquipmentInDB(weapon.key);
			if (e == null) {
				uiWeapon.UpdatePanel(null, 1, false);
			} else {
				uiWeapon.UpdatePanel(e, weapon.val, true);
				equipmentsSpiInRole.Add(uiWeapon.gameObject, weapon);
			}
		}
		else
		{
			uiWeapon.UpdatePanel(null, 1, false);
		}

		if(!StringPairInt.IsNullOrEmpty(cuirass))
		{
			Equipment e = userMgr.equipMgr.GetEquipmentInDB(cuirass.key);
			if (e == null) {
				uiCuirass.UpdatePanel(null, 1, false);
			} else {
				uiCuirass.UpdatePanel(e, cuirass.val, true);
				equipmentsSpiInRole.Add(uiCuirass.gameObject, cuirass);
			}
		}
		else
		{
			uiCuirass.UpdatePanel(null, 1, false);
		}

		listenerHead.onClick = ClickUIEquipmentInRole;
		listenerWeapon.onClick = ClickUIEquipmentInRole;
		listenerCuirass.onClick = ClickUIEquipmentInRole;
	}

	/// <summary>
	/// Collects worn gear of roles 0 to 2 first, in head, weapon, cuirass order, then every
	/// non-empty bag entry. Worn entries carry roleIndex and typeIndex with inBagIndex -1; bag
	/// entries carry the reverse.
	/// </summary>
	private void UpdateUIEquipmentsInBag() {
		List<EquipInBag> eibs = new List<EquipInBag>();
		EquipInBag eib = null;
		StringPairInt spi = null;
		// Reads the first three roles, so roleList needs at least three entries.
		for (int i = 0; i < 3; i++) {
			spi = userMgr.profile.roleList[i].head;
			if(!StringPairInt.IsNullOrEmpty(spi))
			{
				eib = new EquipInBag();
				eib.isEquiped = true;
				eib.roleIndex = i;
				eib.typeIndex = 0;
				eib.inBagIndex = -1;
				eibs.Add(eib);
			}

			spi = userMgr.profile.roleList[i].weapon;
			if(!StringPairInt.IsNullOrEmpty(spi))
			{
				eib = new EquipInBag();
				eib.isEquiped = true;
				eib.roleIndex = i;
				eib.typeIndex = 1;
				eib.inBagIndex = -1;
				eibs.Add(eib);
			}

			spi = userMgr.profile.roleList[i].cuirass;
			if(!StringPairInt.IsNullOrEmpty(spi))
			{
				eib = new EquipInBag();
				eib.isEquiped = true;
				eib.roleIndex = i;
				eib.typeIndex = 2;
				eib.inBagIndex = -1;
				eibs.Add(eib);
			}
		}
		
		List<StringPairInt> inBagSpis = userMgr.profile.equipmentsInBag;
		StringPairInt inBagSpi = null;
		int inBagSpisCount = inBagSpis.Count;
		for (int i = 0; i < inBagSpisCount; i++) {
			inBagSpi = inBagSpis[i];
			if (!StringPairInt.IsNullOrEmpty(inBagSpi)) {
				eib = new EquipInBag();
				eib.isEquiped = false;
				eib.inBagIndex = i;
				eib.roleIndex = -1;
				eib.typeIndex = -1;
				eibs.Add(eib);
			}
		}

		// 根据装备背包数量显示或者隐藏
		UIEquipment uiEquipment = null;
		// Grows to fit every entry, then shrinks to the larger of the entry count and the default
		// size. E.g. 5 entries over 20 cells leaves 12, with the last 7 empty; 15 entries over 20
		// cells leaves 15.
		while (uiEquipmentsInBag.Count < eibs.Count) {
			uiEquipment = NGUITools.AddChild(uiEquipmentsTable.gameObject, uiEquipmentPrefab.gameObject).GetComponent<UIEquipment>();
			uiEquipmentsInBag.Add(uiEquipment);
		}
		if (eibs.Count < RoleMenu.EquipInBagDefaultSize) {
			while (uiEquipmentsInBag.Count > RoleMenu.EquipInBagDefaultSize) {
				uiEquipment = uiEquipmentsInBag[uiEquipmentsInBag.Count - 1];
				uiEquipmentsInBag.Remove(uiEquipment);
				GameObject.Destroy(uiEquipment.gameObject);
			}
		} else {
			while (uiEquipmentsInBag.Count > eibs.Count) {
				uiEquipment = uiEquipmentsInBag[uiEquipmentsInBag.Count - 1];
				uiEquipmentsInBag.Remove(uiEquipment);
				GameObject.Destroy(uiEquipment.gameObject);
			}
		}
		
		equipInBagDic.Clear();
		Equipment equipment = null;
		// Cells past the entry list show empty and lose their click handler. Worn gear is shown
		// with the equipped flag, and bag gear without it.
		for (int i = 0, imax = uiEquipmentsInBag.Count; i < imax; i++) {
			uiEquipment = uiEquipmentsInBag[i];
			if (i < eibs.Count) {
				eib = eibs[i];

				spi = null;
				if (eib.isEquiped) {
					switch (eib.typeIndex) {
						case 0:
						spi = userMgr.profile.roleList[eib.roleIndex].head;
						break;
						case 1:
						spi = userMgr.profile.roleList[eib.roleIndex].weapon;
						break;
						case 2:
						spi = userMgr.profile.roleList[eib.roleIndex].cuirass;
						break;
					}
					equipment = userMgr.equipMgr.GetEquipmentInDB(spi.key);
					if (equipment != null) {
						uiEquipment.UpdatePanel(equipment, spi.val, true);
					} else {
						uiEquipment.UpdatePanel(null, 1, false);
					}
				} else {
					spi = userMgr.profile.equipmentsInBag[eib.inBagIndex];
					equipment = userMgr.equipMgr.GetEquipmentInDB(spi.key);
					if (equipment != null) {
						uiEquipment.UpdatePanel(equipment, spi.val, false);
					} else {
						uiEquipment.UpdatePanel(null, 1, false);
					}
				}

				// Only filled cells enter the dictionary, so ClickUIEquipmentInBag ignores empty
				// ones.
				equipInBagDic.Add(uiEquipment.gameObject, eib);
				UIEventListener.Get(uiEquipment.gameObject).onClick = ClickUIEquipmentInBag;
			} else {
				uiEquipment.UpdatePanel(null, 1, false);
				UIEventListener.Get(uiEquipment.gameObject).onClick = null;
			}
		}
		uiEquipmentsTable.repositionNow = true;
	}

	/// <summary>
	/// Lists consumables the user holds more than zero of and that are flagged showInBag, in the
	/// item manager's profile order. The cells are resized by the same rule as the equipment bag.
	/// </summary>
	private void UpdateUIItemsInBag() {
		itemIdsInBag.Clear();
		List<Profile> profiles = globalMgr.itemMgr.GetProfileList();
		ItemProfile item = null;
		
		List<ItemProfile> tmpItems = new List<ItemProfile>();
		List<int> itemNumbers = new List<int>();
		for (int i = 0, imax = profiles.Count; i < imax; i++) {
			item = (ItemProfile)profiles[i];
			if ((item != null) && (item.itemType == ItemType.Consumables)) {
				int number = userMgr.itemMgr.GetItemNumber(item.hashId);
				if (number > 0 && item.showInBag) {
					tmpItems.Add(item);
					itemNumbers.Add(number);
				}
			}
		}
		
		UIItemInBag uiItem = null;
		while (itemInBagList.Count < tmpItems.Count) {
			uiItem = NGUITools.AddChild(tabItemInBag.gameObject, itemInBagPrefab.gameObject).GetComponent<UIItemInBag>();
			itemInBagList.Add(uiItem);
		}
		if (tmpItems.Count < RoleMenu.ItemInBagDefaultSize) {
			while (itemInBagList.Count > RoleMenu.ItemInBagDefaultSize) {
				uiItem = itemInBagList[itemInBagList.Count - 1];
				itemInBagList.Remove(uiItem);
				GameObject.Destroy(uiItem.gameObject);
			}
		} else {
			while (itemInBagList.Count > tmpItems.Count) {
				uiItem = itemInBagList[itemInBagList.Count - 1];
				itemInBagList.Remove(uiItem);
				GameObject.Destroy(uiItem.gameObject);
			}
		}

		int itemInBagListCount = itemInBagList.Count;
		int tmpItemsCount = tmpItems.Count;
		for (int i = 0; i < itemInBagListCount; i++) {
			uiItem = itemInBagList[i];

			// itemNumbers runs parallel to tmpItems, so index i is read only when an item exists
			// at i.
			item = i < tmpItemsCount ? tmpItems[i] : null;// 超出部分设置为空
			uiItem.UpdatePanel(item, item == null ? 0 : itemNumbers[i]);

			if (item != null) {
				itemIdsInBag.Add(uiItem.gameObject, item.hashId);
				// Only items flagged useableInBag respond to clicks; others are shown but inert.
				if (item.useableInBag) {
					UIEventListener.Get(itemInBagList[i].gameObject).onClick = ClickUIItemInBag;
				} else {
					UIEventListener.Get(itemInBagList[i].gameObject).onClick = null;
				}
			} else {
				UIEventListener.Get(itemInBagList[i].gameObject).onClick = null;
			}
		}
		tabItemInBag.repositionNow = true;
	}

	/// <summary>
	/// A locked previewed role cannot use items. A usable item runs through its ItemDesc key and
	/// its count drops by one. The bag is then rebuilt, which drops the cell once the count reaches
	/// zero, and the stats are refreshed.
	/// </summary>
	private void ClickUIItemInBag(GameObject go) {
		int lockingState = userMgr.profile.lockingStates[previewIndex];
		if (lockingState <= 0) {
            MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k588"), Color.red);
			return;
		}

		if (itemIdsInBag.ContainsKey(go)) {
			int itemHashId = itemIdsInBag[go];
			ItemProfile ip = null;
			if(globalMgr.itemMgr.GetProfile<ItemProfile>(itemHashId, out ip))
			{
				ItemDesc idesc = ip.GetComponent<ItemDesc>();
				if (idesc != null && userMgr.itemMgr.CanUseItem(idesc.key)) {
					userMgr.itemMgr.UseItem(idesc.key);
					userMgr.itemMgr.UpdateItemNumber(itemHashId, -1);
					UpdateUIItemsInBag();
					UpdateStatusPanel();
					return;
				}
			}
		}
		// Reached when the cell is unknown, the profile lookup fails, there is no ItemDesc, or
		// CanUseItem refuses.
		Debug.LogWarning("233");
	}

    /// <summary>
    /// Every open resets previewIndex to the current role before the panels refresh. The status
    /// panel runs last, after the equipment data is loaded.
    /// </summary>
    protected override void OnOpen()
    {
        base.OnOpen();
        uiEquipmentsScrollView.ResetPosition();
        svItemInBag.ResetPosition();
        previewIndex = userMgr.GetCurrentRole();
        UpdateBtnShangChang();
        UpdateUIItemsInBag();
        UpdateUIEquipmentsInRole();
        UpdateUIEquipmentsInBag();
        UpdateRolePreview();
        if (skillListMenu.showed)
        {
            skillListMenu.UpdateSkillList();
            skillListMenu.pnlGo.SetActive(true);
            skillListMenu.sv.ResetPosition();
        }
        UpdateStatusPanel();
        if (labGlod != null)
        {
            UpdateGloadLabel();
            // The callback is assigned, not added, so the gold label follows balance changes;
            // OnDestroy clears it.
            MonoSingleton<UserManager>.Instance.onUpdateGlod = new EventDelegate.Callback(UpdateGloadLabel);
        }

        // Runs the tutorial chain only if tutorial0 is showing on open. The tutorial end key is
        // saved up front, and each click hides one step and shows the next.
        if (tutorial0 != null && tutorial0.activeSelf)
        {
            PlayerPrefs.SetInt("MtwyTutorialKey", Def.TutorialEnd);
            tutorial0.SetActive(false);
            tutorial1.SetActive(true);

            UIEventListener.Get(click1).onClick = delegate
            {
                tutorial1.SetActive(false);
                tutorial2.SetActive(true);
            };

            UIEventListener.Get(click2).onClick = delegate
            {
                tutorial2.SetActive(false);
                tutorial3.SetActive(true);
            };

            // Besides advancing, this step moves the preview to the next role while previewIndex
            // is below 2.
            UIEventListener.Get(click3).onClick += delegate
            {
                tutorial3.SetActive(false);
                tutorial4.SetActive(true);

                if (previewIndex < 2)
                {
                    previewIndex++;
                    SwitchPreview();
                }
            };

            UIEventListener.Get(click4).onClick += delegate
            {
                tutorial4.SetActive(false);
                tutorial5.SetActive(true);
            };

            // This step also closes the menu through OnBack.
            UIEventListener.Get(click5).onClick += delegate
            {
                tutorial5.SetActive(false);
                tutorial6.SetActive(true);
                OnBack();
            };

            UIEventListener.Get(click6).onClick += delegate
            {
                tutorial6.SetActive(false);
            };
        }
    }

    private void UpdateGloadLabel()
    {
        labGlod.text = MonoSingleton<UserManager>.Instance.profile.glod.ToString();
    }


	/// <summary>
	/// Clears the gold callback so UserManager no longer calls UpdateGloadLabel on this destroyed
	/// menu.
	/// </summary>
	void OnDestroy() {
		if (labGlod != null && MonoSingleton<UserManager>.Instance != null) {
			MonoSingleton<UserManager>.Instance.onUpdateGlod = null;
		}
	}

	/// <summary>
	/// Opens the tip in SellOrUnEquip state for a worn slot and routes its back, sell and unequip
	/// buttons to this menu.
	/// </summary>
	private void ClickUIEquipmentInRole(GameObject go) {
		if (!equipmentsSpiInRole.ContainsKey(go)) {
			return;
		}

		equipmentTip.UpdatePanel(equipmentsSpiInRole[go], UIEquipmentTip.State.SellOrUnEquip);
		OnPause();
		selected = go;
		equipmentTip.onBack = ClickEquipmentTipBack;
		equipmentTip.onSell = ClickEquipmentTipSellInRole;
		equipmentTip.onUnequip = ClickEquipmentTipUnequipInRole;
		equipmentTip.Open(true);
	}

	/// <summary>
	/// The equipment tip is paused rather than closed while the confirmation shows the sell price,
	/// floor(buy * 0.6); e.g. buy 125 gives 75.
	/// </summary>
	private void ClickEquipmentTipSellInRole() {
		equipmentTip.OnPause();

		StringPairInt spi = equipmentsSpiInRole[selected];
		Equipment equipment = userMgr.GetEquipmentInDB(spi.key);
		genericTip.SetType(
			Localization.Get("k579"),
			Localization.Get("k240") + "\n" + Localization.Get(equipment.nameKey) + "\n" + Localization.Get("k580") + " +" + Mathf.FloorToInt(equipment.buy * 0.6f).ToString(),
			GenericTip.TipType.CancelOrAccept);
		genericTip.Open(true);
		genericTip.onAccept = ClickGenericTipAcceptSellInRole;
		genericTip.onCancel = ClickGenericTipCancelSell;
	}

	/// <summary>
	/// Closing the confirmation resumes the menu and closes the equipment tip once the close
	/// finishes. The sale itself unequips at once and credits floor(buy * 0.6) gold.
	/// </summary>
	private void ClickGenericTipAcceptSellInRole() {
		genericTip.Open(false).onCloseFinished = delegate {
			OnResume();
			equipmentTip.OnResume();
			equipmentTip.Open(false);
		};

		StringPairInt unequipped = null;
		if (selected == uiHead.gameObject) {
			// For the head, the health fraction is reapplied to the new maximum; e.g. half of 200
			// becomes 75 when the maximum drops to 150.
			float hpAmount = userMgr.GetHealthAmount(previewIndex);
			unequipped = userMgr.UnEquipHead(previewIndex);
			userMgr.SetHealth(previewIndex, Mathf.RoundToInt(hpAmount * userMgr.GetMaxHealth(previewIndex)));
		} else if (selected == uiWeapon.gameObject) {
			unequipped = userMgr.UnEquipWeapon(previewIndex);
		} else if (selected == uiCuirass.gameObject) {
			unequipped = userMgr.UnEquipCuirass(previewIndex);
		} else {
			Debug.LogError("233");
		}

		Equipment e = userMgr.GetEquipmentInDB(unequipped.key);
		userMgr.UpdateGlod(Mathf.FloorToInt(e.buy * 0.6f));

		UpdateUIEquipmentsInRole();
		UpdateUIEquipmentsInBag();
		UpdateStatusPanel();

		selected = null;
	}

	/// <summary>
	/// Same removal and head health rule as selling, but the removed pair goes back into the bag.
	/// </summary>
	private void ClickEquipmentTipUnequipInRole() {
		equipmentTip.Open(false);
		OnResume();
		
		StringPairInt unequipped = null;
		if (selected == uiHead.gameObject) {
			float hpAmount = userMgr.GetHealthAmount(previewIndex);
			unequipped = userMgr.UnEquipHead(previewIndex);
			userMgr.SetHealth(previewIndex, Mathf.RoundToInt(hpAmount * userMgr.GetMaxHealth(previewIndex)));
		} else if (selected == uiWeapon.gameObject) {
			unequipped = userMgr.UnEquipWeapon(previewIndex);
		} else if (selected == uiCuirass.gameObject) {
			unequipped = userMgr.UnEquipCuirass(previewIndex);
		} else {
			Debug.LogError("233");
		}
		userMgr.PutInBag(unequipped);

		UpdateUIEquipmentsInRole();
		UpdateUIEquipmentsInBag();
		UpdateStatusPanel();

		selected = null;
	}

	/// <summary>
	/// A locked role cannot manage gear. Worn gear of any role opens the tip in Accept state; bag
	/// gear opens it in SellOrEquip. An unknown key opens nothing.
	/// </summary>
	private void ClickUIEquipmentInBag(GameObject go) {
		int lockingState = userMgr.profile.lockingStates[previewIndex];
		if (lockingState <= 0) {
            MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k588"), Color.red);
			return;
		}

		if (!equipInBagDic.ContainsKey(go)) {
			return;
		}
		EquipInBag eib = equipInBagDic[go];
		
		if (eib.isEquiped) {
			StringPairInt spi = null;
			switch (eib.typeIndex) {
				case 0:
				spi = userMgr.profile.roleList[eib.roleIndex].head;
				break;
				case 1:
				spi = userMgr.profile.roleList[eib.roleIndex].weapon;
				break;
				case 2:
				spi = userMgr.profile.roleList[eib.roleIndex].cuirass;
				break;
			}
			Equipment e = userMgr.equipMgr.GetEquipmentInDB(spi.key);
			if (e != null) {
				equipmentTip.UpdatePanel(spi, UIEquipmentTip.State.Accept);
			} else {
				return;
			}
		} else {
			StringPairInt spi = userMgr.profile.equipmentsInBag[eib.inBagIndex];
			Equipment e = userMgr.equipMgr.GetEquipmentInDB(spi.key);
			if (e != null) {
				equipmentTip.UpdatePanel(spi, UIEquipmentTip.State.SellOrEquip);
			} else {
				return;
			}
		}
		
		OnPause();
		selected = go;
		equipmentTip.onBack = ClickEquipmentTipBack;
		equipmentTip.onSell = ClickEquipmentTipSellInBag;
		equipmentTip.onEquip = ClickEquipmentTipEquipInBag;
		equipmentTip.Open(true);
	}

	/// <summary>
	/// Drops the selection and closes the tip without changing any data.
	/// </summary>
	private void ClickEquipmentTipBack() {
		selected = null;
		equipmentTip.Open(false);
		OnResume();
	}
	
	/// <summary>
	/// Equips the selected bag pair on the previewed role by its equipment type. A head swap keeps
	/// the health fraction, and any replaced pair returns to the bag.
	/// </summary>
	private void ClickEquipmentTipEquipInBag() {
		equipmentTip.Open(false);

		EquipInBag eib = equipInBagDic[selected];
		StringPairInt newSpi = userMgr.profile.equipmentsInBag[eib.inBagIndex];
		
		StringPairInt oldSpi = null;
		bool isInvalid = false;

		Equipment ep = userMgr.GetEquipmentInDB(newSpi.key);
		switch (ep.equipmentType) {
			case EquipmentType.Unknown: {
				isInvalid = true;
				Debug.LogWarning(string.Format("Key = {0}, Type = {1}", newSpi.key, ep.equipmentType));
				// Unknown types only resume the menu; the tip was already closed above.
				OnResume();
				break;
			}
			case EquipmentType.Head: {
				oldSpi = userMgr.GetHead(previewIndex);
				float hpAmount = userMgr.GetHealthAmount(previewIndex);
				userMgr.EquipHead(previewIndex, newSpi);
				userMgr.SetHealth(previewIndex, Mathf.RoundToInt(hpAmount * userMgr.GetMaxHealth(previewIndex)));
				break;
			}
			case EquipmentType.Weapon: {
				oldSpi = userMgr.GetWeapon(previewIndex);
				userMgr.EquipWeapon(previewIndex, newSpi);
				break;
			}
			case EquipmentType.Cuirass: {
				oldSpi = userMgr.GetCuirass(previewIndex);
				userMgr.EquipCuirass(previewIndex, newSpi);
				break;
			}
		}
		// With an Unknown type nothing was equipped, so the bag is left untouched.
		if (!isInvalid) {
			// The new pair leaves the bag before the old one is put back.
			userMgr.RemoveFromBag(newSpi);
			if (!StringPairInt.IsNullOrEmpty(oldSpi)) {
				userMgr.PutInBag(oldSpi);
			}
			UpdateUIEquipmentsInBag();
			UpdateUIEquipmentsInRole();
			UpdateStatusPanel();
			OnResume();
		}
	}

	/// <summary>
	/// Like selling worn gear: the tip is paused while the confirmation shows floor(buy * 0.6).
	/// </summary>
	private void ClickEquipmentTipSellInBag() {
		equipmentTip.OnPause();

		EquipInBag eib = equipInBagDic[selected];
		StringPairInt spi = userMgr.profile.equipmentsInBag[eib.inBagIndex];
		Equipment ep = userMgr.GetEquipmentInDB(spi.key);
		genericTip.SetType(
			Localization.Get("k579"),
			Localization.Get("k240") + "\n" + Localization.Get(ep.nameKey) + "\n" + Localization.Get("k580") + "+" + Mathf.FloorToInt(ep.buy * 0.6f).ToString(),
			GenericTip.TipType.CancelOrAccept);
		genericTip.Open(true);
		genericTip.onAccept = ClickGenericTipAcceptSellInBag;
		genericTip.onCancel = ClickGenericTipCancelSell;
	}

	/// <summary>
	/// Cancel only closes the confirmation and resumes the tip; the menu stays paused because the
	/// tip remains open.
	/// </summary>
	private void ClickGenericTipCancelSell() {
		genericTip.Open(false).onCloseFinished = delegate {
			equipmentTip.OnResume();
		};
	}

	/// <summary>
	/// Removes the pair from the bag and credits floor(buy * 0.6) gold. Only the bag is refreshed,
	/// since worn gear and stats are unchanged.
	/// </summary>
	private void ClickGenericTipAcceptSellInBag() {
		genericTip.Open(false).onCloseFinished = delegate {
			equipmentTip.OnResume();
			OnResume();
		};
		equipmentTip.Open(false);

		EquipInBag eib = equipInBagDic[selected];
		StringPairInt spi = userMgr.profile.equipmentsInBag[eib.inBagIndex];
		userMgr.RemoveFromBag(spi);
		Equipment ep = userMgr.GetEquipmentInDB(spi.key);
		userMgr.UpdateGlod(Mathf.FloorToInt(ep.buy * 0.6f));

		UpdateUIEquipmentsInBag();
	}

	/// <summary>
	/// Pausing the menu also pauses the skill list, so neither takes input while a tip is open.
	/// </summary>
	public override void OnPause() {
		base.OnPause();
		skillListMenu.Pause();
	}

	/// <summary>
	/// Resuming reverses OnPause for both this menu and the skill list.
	/// </summary>
	public override void OnResume() {
		base.OnResume();
		skillListMenu.Resume();
	}
}
