using UnityEngine;

/// <summary>
/// The game's billing wrapper. A paid purchase grants its goods and sets buyAnyThing; a refused one
/// only shows a tip. Diamond packs and giftpack1 are consumed once granted, so they can be bought
/// again; giftpack2/3 and the x2 goods stay owned, and QueryInventory (restore) grants again what
/// the store still holds, which changes nothing for goods already granted on this device.
/// </summary>
public class OpenIABHandler : MonoSingleton<OpenIABHandler> {
	/// <summary>
	/// Diamonds and gold in giftpack1..3, by index. The repo holds no pack contents; these are
	/// placeholder values.
	/// </summary>
	public int[] packDiamonds = { 60, 300, 800 };
	public int[] packGlod = { 35000, 100000, 300000 };

	public void PurchaseProduct(string sku) {
		if ( OpenIAB.PurchaseProduct(sku) ) {
			Grant(sku);
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get(Def.Buyed), Color.yellow);
		} else {
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get(Def.iTunesConnectFailed), Color.red);
		}
	}

	public void QueryInventory() {
		foreach (string sku in OpenIAB.QueryInventory()) {
			Grant(sku);
		}
	}

	void Grant(string sku) {
		UserManager user = MonoSingleton<UserManager>.Instance;
		switch (sku) {
		case OpenIABIds.diamonds60: user.UpdateDiamond(60); break;
		case OpenIABIds.diamonds150: user.UpdateDiamond(150); break;
		case OpenIABIds.diamonds230: user.UpdateDiamond(230); break;
		case OpenIABIds.diamonds500: user.UpdateDiamond(500); break;
		case OpenIABIds.diamonds800: user.UpdateDiamond(800); break;
		case OpenIABIds.diamonds3500: user.UpdateDiamond(3500); break;
		case OpenIABIds.diamonds12000: user.UpdateDiamond(12000); break;
		case OpenIABIds.giftpack1: GrantPack(0, null); break;
		case OpenIABIds.giftpack2: GrantPack(1, GiftPackShop.package2); break;
		case OpenIABIds.giftpack3: GrantPack(2, GiftPackShop.package3); break;
		// One x2 item is enough: ItemManager doubles the awards while the item exists.
		case OpenIABIds.double_coins: user.itemMgr.UpdateItemNumber(Def.GLODx2, 1, 1); break;
		case OpenIABIds.double_xp: user.itemMgr.UpdateItemNumber(Def.EXPx2, 1, 1); break;
		default:
			Debug.LogWarning("[Billing] unknown sku " + sku);
			return;
		}
		if ( sku.EndsWith("diamonds") || sku == OpenIABIds.giftpack1 ) {
			OpenIAB.ConsumeProduct(sku);
		}
		PlayerPrefs.SetInt(Def.BuyedAnyThings, 1);
	}

	/// <summary>
	/// A pack with a pref (2 and 3) is granted once; the pref is what GiftPackShop reads.
	/// </summary>
	void GrantPack(int index, string pref) {
		if ( pref != null ) {
			if ( PlayerPrefs.HasKey(pref) ) { return; }
			PlayerPrefs.SetInt(pref, 1);
		}
		MonoSingleton<UserManager>.Instance.UpdateDiamond(packDiamonds[index]);
		MonoSingleton<UserManager>.Instance.UpdateGlod(packGlod[index]);
	}

	void OnDestroy() {
		_instance = null;
	}
}
