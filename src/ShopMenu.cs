/*
 * Shop screen with three purchase paths. Combat-machine packs are bought with diamonds and are
 * kept in three parallel lists (goodsCM, diamondCM, amountCM) matched by index. Goods items cost
 * gold or diamonds and are capped by the item's maxHave from the global item database. Two buttons
 * start in-app purchases through OpenIABHandler. Opening the menu resets the scroll view and shows
 * the gold/diamond label, with callbacks that jump to the gold or diamond shop and close this
 * menu; the back button hides that label before leaving.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopMenu : UIMenu {

	public UIScrollView sv;
	public GameObject goodsCoinx2;
	public GameObject goodsExpx2;
	public GameObject tips;
	
	public List<Goods> goodsList = new List<Goods>();
	public List<GameObject> goodsCM = new List<GameObject>();
	/// <summary>
	/// Diamond price and number of uses for the goodsCM entry at the same index, so both lists need
	/// at least as many entries as goodsCM.
	/// </summary>
	public List<int> diamondCM = new List<int>();
	public List<int> amountCM = new List<int>();
	
	protected override void OnAwake ()
	{
		this.openState = OpenState.Closed;
		
		for (int i = 0, imax = goodsCM.Count; i < imax; i++) {
			UIEventListener.Get(goodsCM[i]).onClick = ClickBuyCM;
		}
		
		UIEventListener.Get(this.btnBack).onClick = (go)=>{
			
			if(MonoSingleton<UIGoldAndDiamondLabel>.Instance != null){
				MonoSingleton<UIGoldAndDiamondLabel>.Instance.Show(false);
			}
			
			this.OnBack();
		};

		for (int i = 0, imax = this.goodsList.Count; i < imax; i++) {
			UIEventListener.Get(this.goodsList[i].btnBuy).onClick = this.ClickBuyButton;
		}

		if(this.goodsCoinx2 != null){
			UIEventListener.Get(this.goodsCoinx2).onClick = (go)=>{
				MonoSingleton<OpenIABHandler>.Instance.PurchaseProduct ("double_coins");
			};
		}
		
		if(this.goodsExpx2 != null){
			UIEventListener.Get(this.goodsExpx2).onClick = (go)=>{
				MonoSingleton<OpenIABHandler>.Instance.PurchaseProduct ("doubleexp");
			};
		}
	}
	
	void ClickBuyCM (GameObject go)
	{
		int index = this.goodsCM.IndexOf (go);
		
		if(index < 0)return;
		
		// UpdateDiamond(0) serves as a balance read; e.g. with a balance of 50 and a price of 30,
		// it deducts 30 and adds amountCM[index] uses to CombatMachine.
		if(MonoSingleton<UserManager>.Instance.UpdateDiamond (0) >= this.diamondCM[index]){
			MonoSingleton<UserManager>.Instance.UpdateDiamond (-this.diamondCM[index]);

			CombatMachine.AddTimes (this.amountCM[index]);
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k27") + CombatMachine.GetTimes ().ToString(), Color.yellow);			
		}else{
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k597"), Color.red);
		}	
	}

	void ClickBuyButton(GameObject go)
	{
		Goods goods = go.GetComponentInParent<Goods>();

		// Reads the balance of whichever currency the item uses (gold when payGlod is set) and
		// compares it with payPrice.
		if((!goods.payGlod ? MonoSingleton<UserManager>.Instance.UpdateDiamond(0) : MonoSingleton<UserManager>.Instance.UpdateGlod(0)) >= goods.payPrice){
			ItemProfile iP = null;
			if(MonoSingleton<GlobalManager>.Instance.itemMgr.GetProfile<ItemProfile>(goods.hashId, out iP)){
				// The cap is checked against the count held before buying, not against that count
				// plus goods.amount.
				if(MonoSingleton<UserManager>.Instance.itemMgr.GetItemNumber(goods.hashId) < iP.maxHave){
					if(goods.payGlod){
						MonoSingleton<UserManager>.Instance.UpdateGlod(-goods.payPrice);
					}else{
						MonoSingleton<UserManager>.Instance.UpdateDiamond(-goods.payPrice);
					}
					MonoSingleton<UserManager>.Instance.itemMgr.UpdateItemNumber(goods.hashId, goods.amount);
					
					MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k620") + " " + goods.title.text + "x" + goods.amount.ToString()
					, Color.yellow);
				}else{
					MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k621"), Color.red);
				}		
			}else{
				// An id missing from the database charges nothing and only logs a warning.
				Debug.LogWarning(string.Format("Not Find This Id In DB [{0}]", goods.hashId));
			}
		}else{
			MonoSingleton<UITipInPanel>.Instance.Add(goods.payGlod ? Localization.Get("k598") : Localization.Get("k597"), Color.red);
		}
	}

	protected override void OnOpen ()
	{
		base.OnOpen ();

		this.sv.ResetPosition ();
		
		// In the free build the tips object shows only while the buyAnyThing preference is 0 or
		// absent.
		if(this.tips != null && Versions.isFree){
			this.tips.SetActive(PlayerPrefs.GetInt("buyAnyThing", 0) <= 0);
		}

		if(MonoSingleton<UIGoldAndDiamondLabel>.Instance != null){
			MonoSingleton<UIGoldAndDiamondLabel>.Instance.Show(true, ForceOpenGoldShop, ForceOpenDiamondShop);
		}
	}

	private void ForceOpenGoldShop(GameObject go)
	{
		// Prefers a BaseMenu in the scene and falls back to MainMenu; this menu backs out either
		// way, even when neither is found.
		BaseMenu baseMenu = FindObjectOfType<BaseMenu>();

		if(baseMenu != null){
			baseMenu.ForceToGoldShopMenu();
		}else{
			MainMenu mainMenu = FindObjectOfType<MainMenu>();

			if(mainMenu != null){
				mainMenu.ForceToGoldShopMenu();
			}else{
				Debug.LogWarning("[Error] can not open gold shop menu");
			}
		}
		this.OnBack();
	}

	private void ForceOpenDiamondShop(GameObject go)
	{
		BaseMenu baseMenu = FindObjectOfType<BaseMenu>();
		
		if(baseMenu != null){
			baseMenu.ForceToDiamondShopMenu();
		}else{
			MainMenu mainMenu = FindObjectOfType<MainMenu>();
			
			if(mainMenu != null){
				mainMenu.ForceToDiamondShopMenu();
			}else{
				Debug.LogWarning("[Error] can not open diamond shop menu");
			}
		}
		this.OnBack();
	}
}
