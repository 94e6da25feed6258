/*
 * A one-time gift screen: its back button grants 60 diamonds and 35000 gold, stores a positive
 * flag under the gift1 key and shows a notice. getGift1 reports whether that flag is set.
 */
using UnityEngine;

public class GiftMenu : UIMenu
{
	public const string gift1 = "getGift1";
	
	public static bool getGift1
	{
		get { return PlayerPrefs.HasKey(gift1) && PlayerPrefs.GetInt(gift1) > 0;  }
	}
	
	protected override void OnAwake()
	{
		openState = OpenState.Closed;
		
		if (btnBack != null)
		{
		UIEventListener.Get(btnBack).onClick = delegate(GameObject go) {
			{
				MonoSingleton<UserManager>.Instance.UpdateDiamond(60);
				MonoSingleton<UserManager>.Instance.UpdateGlod(35000);
				PlayerPrefs.SetInt(gift1, 1);
				
				MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k666"), Color.yellow);
				
				OnBack();
			}
		};
		}
	}
}
