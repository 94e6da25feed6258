/*
 * Equipment detail popup. UpdatePanel looks up spi.key in the user's equipment list, fills the
 * icon, a multi-line info label and the description, then shows the buttons for the given State.
 * OnAwake wires each button once to forward clicks to the onSell, onEquip, onUnequip and onBack
 * callbacks that the caller assigns.
 */
using UnityEngine;

public class UIEquipmentTip : UIBehaviour {
	public EventDelegate.Callback onSell;
	public EventDelegate.Callback onEquip;
	public EventDelegate.Callback onUnequip;
	public EventDelegate.Callback onBack;

	public UISprite icon;
	public UILabel labInfo;
	public UILabel description;
	public GameObject btnAccept;
	public GameObject btnBack;
	public GameObject btnSell;
	public GameObject btnEquip;
	public GameObject btnUnEquip;
	/// <summary>
	/// Indexed by (int)e.rateType, so the entry order follows RateType's values. With only four
	/// slots, a rate value of 4 or more would fall outside the array.
	/// </summary>
	public string[] rateText = new string[4];

	public enum State{
		SellOrEquip,
		SellOrUnEquip,
		Accept
	}

	public void UpdatePanel(StringPairInt spi, State state){
		Equipment  e = MonoSingleton<UserManager>.Instance.equipMgr.GetEquipmentInDB(spi.key);
	
		if(e != null){
			icon.atlas = e.atlas;
			icon.spriteName = e.icon;

			// spi.val is treated as the item's level: it is printed after the level key and passed
			// to CalculateStat.
			labInfo.text = Localization.Get("k589") + Localization.Get(e.nameKey) + "\n";
			labInfo.text += Localization.Get("k615") +  spi.val.ToString()  + "\n";
			labInfo.text +=  Localization.Get("k590") + rateText[(int)e.rateType] + "\n";
			// Adds only one stat line, chosen by slot: Head shows health, Weapon damage and
			// Cuirass defence, while Unknown adds none. Example: a Weapon with damage 50 at level
			// 3 shows 120.
			switch(e.equipmentType){
				case EquipmentType.Unknown:
					break;
				case EquipmentType.Head:
					// All three stats are scaled with CalculateStat, using the level in spi.val.
					labInfo.text += Localization.Get("k594") + Equipment.CalculateStat(spi.val, e.health);
					break;
				case EquipmentType.Weapon:
					labInfo.text +=  Localization.Get("k592") + Equipment.CalculateStat(spi.val, e.damage);
					break;
				case EquipmentType.Cuirass:
					labInfo.text +=  Localization.Get("k593") + Equipment.CalculateStat(spi.val, e.defence);
					break;
			}
			description.text =  Localization.Get(e.descKey);
			// State decides which action buttons show. btnBack is never toggled here.
			switch(state){
				case State.SellOrEquip:
					btnAccept.SetActive(false);
					btnSell.SetActive(true);
					btnEquip.SetActive(true);
					btnUnEquip.SetActive(false);
					break;
				case State.SellOrUnEquip:
					btnAccept.SetActive(false);
					btnSell.SetActive(true);
					btnEquip.SetActive(false);
					btnUnEquip.SetActive(true);
					break;
				case State.Accept:
					btnAccept.SetActive(true);
					btnSell.SetActive(false);
					btnEquip.SetActive(false);
					btnUnEquip.SetActive(false);
					break;
			}
		}else{
			// For an unknown key the labels and icon keep their previous content, and every button
			// except btnBack is hidden.
			Debug.LogWarning("[Error] not find equip in database");

			btnAccept.SetActive(false);
			btnSell.SetActive(false);
			btnEquip.SetActive(false);
			btnUnEquip.SetActive(false);
		}
	}

	protected override void OnAwake (){
		this.openState = UIBehaviour.OpenState.Closed;
		// Accept is wired to onBack, so accepting and backing out run the same callback.
		UIEventListener.Get(btnAccept).onClick = delegate(GameObject go) {
			if(onBack != null)
				onBack();
		};
		UIEventListener.Get(btnBack).onClick = delegate(GameObject go) {
			if(onBack != null)
				onBack();
		};
		UIEventListener.Get(btnSell).onClick = delegate(GameObject go) {
			if (onSell != null)
				onSell();
		};
		UIEventListener.Get(btnEquip).onClick = delegate(GameObject go) {
			if (onEquip != null)
				onEquip();
		};
		UIEventListener.Get(btnUnEquip).onClick = delegate(GameObject go) {
			if (onUnequip != null)
				onUnequip();
		};
	}
}
