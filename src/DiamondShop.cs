/*
 * Diamond purchase menu: a button's index in btns picks the product id at the same index of
 * goodIds, which is passed to OpenIABHandler to start a purchase. Opening resets the scroll view
 * and shows the gold and diamond label. That label's handler jumps to the gold shop through
 * whichever of BaseMenu or MainMenu is found, and back hides the label first.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiamondShop : UIMenu {
	public UIScrollView sv;
	public List<GameObject> btns = new List<GameObject>();
	public GameObject tips;
	/// <summary>
	/// Seven ids in button order, so the first button in btns buys the first id.
	/// </summary>
	private List<string> goodIds = new List<string>();

	protected override void OnAwake() {
		goodIds.Add("60diamonds");
		goodIds.Add("150diamonds");
		goodIds.Add("230diamonds");
		goodIds.Add("500diamonds");
		goodIds.Add("800diamonds");
		goodIds.Add("3500diamonds");
		goodIds.Add("12000diamonds");

		openState = OpenState.Closed;

		UIEventListener.Get(btnBack).onClick = delegate (GameObject go) {
			if ( UIGoldAndDiamondLabel.Instance != null ) {
				UIGoldAndDiamondLabel.Instance.Show(false, null, null);
			}
			OnBack();
		};

		for (int i = 0, n = btns.Count; i < n; i++) {
			UIEventListener.Get(btns[i]).onClick = ClickBuyButton;
		}
	}

	void ClickBuyButton(GameObject go) {
		int id = btns.IndexOf(go);
		if ( id < 0 ) { return; }

		int diamond = UserManager.Instance.UpdateDiamond(0);

		// At 999999 diamonds or more a red tip is shown instead of starting a purchase.
		if ( diamond >= 999999 ) {
			UITipInPanel.Instance.Add(Localization.Get("k621"), Color.red);
		} else {
			Debug.Log("goodIds = " + goodIds[id]);
			OpenIABHandler.Instance.PurchaseProduct(goodIds[id]);
		}
	}

	protected override void OnOpen() {
		base.OnOpen();

		sv.ResetPosition();

		if ( tips != null && Versions.isFree ) {
			tips.SetActive(PlayerPrefs.GetInt("buyAnyThing", 0) <= 0);
		}

		if ( UIGoldAndDiamondLabel.Instance != null ) {
			UIGoldAndDiamondLabel.Instance.Show(true, ForceOpenGoldShop, null);
		}
	}

	void ForceOpenGoldShop(GameObject go) {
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
		OnBack();
	}
}
