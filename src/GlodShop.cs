/*
 * Trades diamonds for gold. The button at index n costs pays[n] diamonds, gives amounts[n] gold
 * and names the deal with keys[n], so the four lists must line up. While the shop is open, the
 * gold and diamond bar is shown with a handler that switches to the diamond shop, and the back
 * button hides the bar again.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlodShop : UIMenu
{
	public UIScrollView sv;
	/// <summary>
	/// 购买界面的按钮
	/// </summary>
	public List<GameObject> btns = new List<GameObject>();
	/// <summary>
	/// 获得的金币数量
	/// </summary>
	public List<int> amounts = new List<int>();
	/// <summary>
	/// 需要的钻石数量
	/// </summary>
	public List<int> pays = new List<int>();
	/// <summary>
	/// 显示的购买信息
	/// </summary>
	public List<string> keys = new List<string>();

	protected override void OnAwake()
	{
		openState = OpenState.Closed;

		UIEventListener.Get(btnBack).onClick = delegate(GameObject go) {
			if (MonoSingleton<UIGoldAndDiamondLabel>.Instance != null)
			{
				MonoSingleton<UIGoldAndDiamondLabel>.Instance.Show(false);
			}
			OnBack();
		};

		for (int i = 0, j = btns.Count; i < j; i++)
		{
			UIEventListener.Get(btns[i]).onClick = ClickBuyButton;
		}
	}

	/// <summary>
	/// 尝试购买
	/// </summary>
	/// <param name="go">Go.</param>
	private void ClickBuyButton(GameObject go)
	{
		int n = btns.IndexOf(go);
		
		if (n < 0)
		{
			return;
		}
		
		int pay = pays[n];
		int amount = amounts[n];

		// Both updates are called with a zero change, and their return values are used as the
		// current balances.
		int diamond = MonoSingleton<UserManager>.Instance.UpdateDiamond(0);
		int glod = MonoSingleton<UserManager>.Instance.UpdateGlod(0);
		
		// The gold cap is checked before funds. With 990000 gold, a 10000 pack would reach
		// 1000000, which is at or over 999999, so the purchase is refused even if there are enough
		// diamonds.
		if (glod + amount >= 999999)
		{
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k621"), Color.red);
		}
		// 购买正确
		else if (diamond >= pay)
		{
			MonoSingleton<UserManager>.Instance.UpdateDiamond(-pay);
			MonoSingleton<UserManager>.Instance.UpdateGlod(amount);
			
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k620") + Localization.Get(keys[n]), Color.yellow);
		}
		// 购买失败  
		else
		{
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k597"), Color.red);
		}
	}

	/// <summary>
	/// 打开本界面
	/// </summary>
	protected override void OnOpen()
	{
		base.OnOpen();

		sv.ResetPosition();

		if (MonoSingleton<UIGoldAndDiamondLabel>.Instance != null)
		{
			MonoSingleton<UIGoldAndDiamondLabel>.Instance.Show(true, null, ForceOpenDiamondShop);
		}
	}

	private void ForceOpenDiamondShop(GameObject go)
	{
		BaseMenu baseMenu = FindObjectOfType<BaseMenu>();
		// 1. Go to the shop menu which in main menu.
		if (baseMenu != null)
		{
			baseMenu.ForceToDiamondShopMenu();
		}
		// 2. Go to the shop menu which in game menu.
		else
		{
			MainMenu mainMenu = FindObjectOfType<MainMenu>();

			if (mainMenu != null)
			{
				mainMenu.ForceToDiamondShopMenu();
			}
			else
			{
				Debug.LogWarning("[Error] can not open diamond shop menu");
			}
		}

		// Closes this shop after asking BaseMenu, or MainMenu when no BaseMenu exists, to switch
		// to the diamond shop.
		OnBack();
	}
}
