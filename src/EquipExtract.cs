/*
 * Buys a random equipment draw for gold or diamonds. The clicked button's index in btns picks the
 * rarity, the currency and the price; with too little money the player is offered a jump to the
 * matching shop, otherwise a confirm tip appears. Accepting checks bag space, picks a random item
 * of that rarity, adds it to the bag, counts the draw and charges the price. It then plays the box
 * animation, whose Spine event shows coins and, coinFxLife seconds later, the item's info panel,
 * whose accept resumes the menu.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class EquipExtract : UIMenu {
	public SkeletonAnimation boxAnim;
	public GameObject fxRoot, coinFx;
	/// <summary>
	/// pay, payTypes and anims are read with the same button index as btns, so each needs an entry
	/// per button.
	/// </summary>
	public int[] pay = new int[0];
	public PayType[] payTypes = new PayType[0];
	public List<GameObject> btns = new List<GameObject>();
	public List<string> anims = new List<string>();
	public float coinFxLife = 2.0f;
	public UISprite spShade;
	public string[] rates = new string[0];

	private GenericTip genericTip;
	private PayType payType = PayType.Diamond;
	private RateType rateType;
	private int needToPay, selected;
	/// <summary>
	/// Set by the draw and read by OpenEquipmentInfoPanel once the animation's event has fired.
	/// </summary>
	private Equipment extracted;
	private UIEquipInfos pnlequipInfo;


	void PlayBoxAnim(string anim) {

		OnPause();

		// Raises the shade while the animation plays; the delayed step in BoxOpen sets it back to
		// -3.
		spShade.depth = 10;
		fxRoot.SetActive(true);
		boxAnim.loop = false;
		boxAnim.AnimationName = anim;
		boxAnim.Reset();
		// Removing before adding keeps one BoxOpen subscription across repeated draws, so the coin
		// step does not run once per earlier draw.
		boxAnim.state.Event -= BoxOpen;
		boxAnim.state.Event += BoxOpen;
	}

	/// <summary>
	/// Handles events raised on the box animation's state: shows the coin effect, then after
	/// coinFxLife seconds hides the effects and opens the info panel.
	/// </summary>
	void BoxOpen(Spine.AnimationState state, int trackIndex, Spine.Event e) {

		// fire coin...
		coinFx.SetActive(true);

		// yield seconds to next step...
		MonoExtend.YieldSeconds(this, coinFxLife, delegate () {
			coinFx.SetActive(false);
			fxRoot.SetActive(false);
			OpenEquipmentInfoPanel();
			spShade.depth = -3;
		});
	}

	/// <summary>
	/// Builds name, rarity, one stat line chosen by equipment type, and description; Head shows
	/// health, Weapon damage, Cuirass defence, and Unknown adds no stat line.
	/// </summary>
	string GetInfo(Equipment ep) {
		string s = string.Empty;
		s += Localization.Get("k589") + Localization.Get(ep.nameKey) + "\n";
		s += Localization.Get("k590") + rates[((int)ep.rateType)] + "\n";
		switch ( ep.equipmentType ) {
			case EquipmentType.Unknown:
				break;
			case EquipmentType.Head:
				s += Localization.Get("k594") + ep.health + "\n";
				break;
			case EquipmentType.Weapon:
				s += Localization.Get("k592") + ep.damage + "\n";
				break;
			case EquipmentType.Cuirass:
				s += Localization.Get("k593") + ep.defence + "\n";
				break;
		}
		s += Localization.Get("k591") + Localization.Get(ep.descKey);
		return s;
	}

	void OpenEquipmentInfoPanel() {
		pnlequipInfo.SetIconSprite(extracted.atlas, extracted.icon);
		pnlequipInfo.SetInfoLabel(GetInfo(extracted));
		// The menu stays paused from the draw until this accept hides the panel and calls
		// OnResume.
		pnlequipInfo.onAccept = delegate () {
			pnlequipInfo.Open(false);
			OnResume();
		};
		pnlequipInfo.Open(true);
		pnlequipInfo.OnResume();
	}

	protected override void OnAwake() {
		openState = OpenState.Closed;
		boxAnim.Reset();
		pnlequipInfo = GetComponentInChildren<UIEquipInfos>();
		genericTip = GetComponentInChildren<GenericTip>();

		for (int i = 0, n = btns.Count; i < n; i++) {
			UIEventListener.Get(btns[i]).onClick = ClickExtractEquipment;
		}

		UIEventListener.Get(btnBack).onClick = delegate (GameObject go) {
			OnBack();
		};
	}

	void ClickExtractEquipment(GameObject go) {
		selected = btns.IndexOf(go);
		if ( selected == -1 ) { return; }

		// The button index doubles as the rarity, so the order of btns must follow RateType's
		// order.
		rateType = (RateType)selected;
		payType = payTypes[selected];
		needToPay = pay[selected];
		if ( payType == PayType.Diamond ) {

			// Short of diamonds: the tip's accept closes this menu and the RoleMenu, then opens
			// the diamond shop through BaseMenu or else MainMenu.
			if ( UserManager.Instance.profile.diamond < needToPay ) {

				UIEventListener.VoidDelegate onclickCancel = delegate(GameObject btnC) {
					UITipInWindow.Instance.Open(false, string.Empty);
				};

				UIEventListener.VoidDelegate onclickAccept = delegate(GameObject btnA) {
					OnBack();
					FindObjectOfType<RoleMenu>().ForceClose();
					BaseMenu baseMenu = FindObjectOfType<BaseMenu>();
					if ( baseMenu != null ) {
						baseMenu.ForceToDiamondShopMenu();
					} else {
						MainMenu mainMenu = FindObjectOfType<MainMenu>();
						if ( mainMenu != null ) {
							mainMenu.ForceToDiamondShopMenu();
						} else {
							Debug.LogWarning("[Error] can not open gold shop menu");
						}
					}
					UITipInWindow.Instance.Open(false, string.Empty);
				};

				UITipInWindow.Instance.Open(true, Localization.Get("k1406"), onclickCancel, onclickAccept);

			} else {
				// Pauses the menu until the tip's cancel resumes it or the draw's animation and
				// info panel finish.
				OnPause();
				genericTip.SetType(Localization.Get("k596"), Localization.Get("k586") + " " + needToPay + " " + Localization.Get("k584"), GenericTip.TipType.CancelOrAccept);
				genericTip.onAccept = ClickAcceptToPayInGenericTip;
				genericTip.onCancel = ClickCancel;
				genericTip.Open(true);
			}
		} else {

			if ( UserManager.Instance.profile.glod < needToPay ) {

				UIEventListener.VoidDelegate onclickCancel = delegate(GameObject btnC) {
					UITipInWindow.Instance.Open(false, string.Empty);
				};

				UIEventListener.VoidDelegate onclickAccept = delegate(GameObject btnA) {
					OnBack();
					FindObjectOfType<RoleMenu>().ForceClose();
					BaseMenu baseMenu = FindObjectOfType<BaseMenu>();
					if ( baseMenu != null ) {
						baseMenu.ForceToGoldShopMenu();
					} else {
						MainMenu mainMenu = FindObjectOfType<MainMenu>();
						if ( mainMenu != null ) {
							mainMenu.ForceToGoldShopMenu();
						} else {
							Debug.LogWarning("[Error] can not open gold shop menu");
						}
					}
					UITipInWindow.Instance.Open(false, string.Empty);
				};

				UITipInWindow.Instance.Open(true, Localization.Get("k1405"), onclickCancel, onclickAccept);

			} else {
				OnPause();
				genericTip.SetType(Localization.Get("k596"), Localization.Get("k586") + " " + needToPay + " " + Localization.Get("k580"), GenericTip.TipType.CancelOrAccept);
				genericTip.onAccept = ClickAcceptToPayInGenericTip;
				genericTip.onCancel = ClickCancel;
				genericTip.Open(true);
			}
		}
	}

	void ClickAcceptToPayInGenericTip() {
		// generate...
		// if bag is full, do nothing..
		if ( UserManager.Instance.profile.equipmentsInBag.Count >= 21 ) {
			genericTip.Open(false).onCloseFinished = delegate () {
				MonoExtend.YieldOneFrame(this, delegate () {
					genericTip.SetType(Localization.Get("k596"), Localization.Get("k595"), GenericTip.TipType.Cancel);
					genericTip.onCancel = ClickCancel;
					genericTip.Open(true);
				});
			};
			return;
		}

		// generate next equipemnt..
		List<Equipment> candidates = new List<Equipment>();
		List<Equipment> all = UserManager.Instance.equipMgr.equipmentsInDB;
		Equipment ep = null;
		for (int i = 0, n = all.Count; i < n; i++) {
			ep = all[i];
			if ( ep.rateType == rateType ) {
				// Only equipment of the chosen rarity whose combination is None or Magic can be
				// drawn.
				if ( (ep.combination == EquipCombinationTypes.None) || (ep.combination == EquipCombinationTypes.Magic)) {
					candidates.Add(ep);
				}
			}
		}
		if ( candidates.Count > 0 ) {
			extracted = candidates[Random.Range(0, candidates.Count)];
			StringPairInt si = new StringPairInt();
			si.key = extracted.hashKey;
			si.val = 1;
			UserManager.Instance.profile.equipmentsInBag.Add(si);
			string analyseKey = string.Empty;
			// Increments a per-rarity draw counter in userPrefs; a rarity outside these four cases
			// leaves the key empty and nothing is counted.
			switch ( extracted.rateType ) {
				case RateType.Normal:
					analyseKey = "extractEquipmentTimes1";
					break;
				case RateType.Good:
					analyseKey = "extractEquipmentTimes2";
					break;
				case RateType.High:
					analyseKey = "extractEquipmentTimes3";
					break;
				case RateType.Super:
					analyseKey = "extractEquipmentTimes4";
					break;
			}
			if ( !string.IsNullOrEmpty(analyseKey) ) {
				int cur = UserManager.Instance.userPrefs.GetInt(analyseKey);
				UserManager.Instance.userPrefs.SetInt(analyseKey, cur + 1);
			}
		} else {
			Debug.LogWarning("233");
			return;
		}

		// pay...
		if ( payType == PayType.Diamond ) {
			UserManager.Instance.UpdateDiamond(-needToPay);
		} else {
			UserManager.Instance.UpdateGlod(-needToPay);
		}

		// play anim...
		genericTip.Open(false).onCloseFinished = delegate() {
			PlayBoxAnim(anims[selected]);
		};
	}

	void ClickCancel() {
		genericTip.Open(false).onCloseFinished = OnResume;
	}

}
