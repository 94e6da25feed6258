/*
 * Sells gift packs through OpenIABHandler: each button in goodsBtnList buys the product id at the
 * same index in goodIds, which OnAwake fills. Packs two and three are refused with a notice when
 * buyedPk2 or buyedPk3 holds; these read the PlayerPrefs keys pk2 and pk3. The restore button asks
 * OpenIABHandler to query the inventory.
 */
using UnityEngine;
using System.Collections.Generic;

public class GiftPackShop : UIMenu
{
	public List<GameObject> goodsBtnList = new List<GameObject>();
	public GameObject btnRestore;
	public GameObject tips;
	
	List<string> goodIds = new List<string>();
	public const string package2 = "pk2";
	public const string package3 = "pk3";

	public static bool buyedPk2
	{
		get
		{
			return PlayerPrefs.HasKey(package2) || PlayerPrefs.GetInt(package2) > 0;
		}
	}

	public static bool buyedPk3
	{
		get
		{
			return PlayerPrefs.HasKey(package3) || PlayerPrefs.GetInt(package3) > 0;
		}
	}

	protected override void OnAwake()
	{
		goodIds.Add("giftpack1");
		goodIds.Add("giftpack2");
		goodIds.Add("giftpack3");

		openState = OpenState.Closed;

		UIEventListener.Get(btnBack).onClick = delegate(GameObject go) {
			OnBack();
		};

		UIEventListener.Get(btnRestore).onClick = delegate(GameObject go) {
			MonoSingleton<OpenIABHandler>.Instance.QueryInventory();
		};

		for (int i = 0, j = goodsBtnList.Count; i < j; i++)
		{
			UIEventListener.Get(goodsBtnList[i]).onClick = ClickBuyButton;
		}
	}

	private void ClickBuyButton(GameObject btnGo)
	{
		// A sender missing from goodsBtnList gives -1 and only logs a warning.
		int i = goodsBtnList.IndexOf(btnGo);

		if (i >= 0)
		{
			Debug.Log("goodIds = " + goodIds[i]);

			if ((goodIds[i] == "giftpack2" && buyedPk2) || 
			    (goodIds[i] == "giftpack3" && buyedPk3))
			{
				MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k663"), Color.yellow);
			}
			else
			{
				MonoSingleton<OpenIABHandler>.Instance.PurchaseProduct(goodIds[i]);
			}
		}
		else
		{
			Debug.LogWarning("[Out Of Rang] goods index = " + i);
		}
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		if (tips != null)
		{
			// The tips object is shown while the buyAnyThing preference is missing or not
			// positive.
			tips.SetActive(PlayerPrefs.GetInt("buyAnyThing", 0) <= 0);
		}
	}
}
