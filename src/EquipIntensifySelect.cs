/*
 * Lists every piece of equipment still below Def.MaxEquipmentLevel as clickable cells in a
 * scrollable table: first the head, weapon and cuirass of the first three roles, then each bag
 * entry. Each opening rebuilds the list and maps every filled cell's GameObject to an EquipInBag
 * in equipInBagDic. Clicking a cell passes that EquipInBag to EquipIntensify.SelectEquipInBag and
 * goes back. The accept button goes back without changing the choice. Cells are pooled in
 * uiEquipments across openings.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipIntensifySelect : UIMenu
{
	public UIEquipment uiPrefab;
	public GameObject btnAccept;
	public UITable uiTable;
	public UIScrollView svSelect;

	EquipIntensify eIntensify;
	/// <summary>
	/// Rebuilt on each opening; only cells holding an item have an entry.
	/// </summary>
	public Dictionary<GameObject, EquipInBag> equipInBagDic = new Dictionary<GameObject, EquipInBag>();

	/// <summary>
	///  Using to cache UIEquipment instance.
	/// </summary>
	List<UIEquipment> uiEquipments = new List<UIEquipment>();

	protected override void OnAwake()
	{
		openState = OpenState.Closed;
		eIntensify = GetComponent<EquipIntensify>();

		// Pre-creates a 3 by 4 grid of twelve cells, which OnOpen keeps as a minimum.
		for (int i = 0; i < 3 * 4; i++)
		{
			UIEquipment uiEquip = NGUITools.AddChild(uiTable.gameObject, uiPrefab.gameObject).GetComponent<UIEquipment>();
			uiEquipments.Add(uiEquip);
		}

		UIEventListener.Get(btnAccept).onClick = delegate(GameObject go) {
			OnBack();
		};
	}

	void ClickUIEquip(GameObject go)
	{
		if (equipInBagDic.ContainsKey(go))
		{
			eIntensify.SelectEquipInBag(equipInBagDic[go]);
		}
		else
		{
			// A click on a cell with no entry clears the selection.
			eIntensify.SelectEquipInBag(null);
		}
		OnBack();
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		
		List<EquipInBag> eibs = new List<EquipInBag>();
		EquipInBag eib = null;
		StringPairInt spi = null;
		UserManager um = MonoSingleton<UserManager>.Instance;

		// 1. Get the equip which equiped.
		for (int i = 0; i < 3; i++)
		{
			spi = um.profile.roleList[i].head;
			if (!StringPairInt.IsNullOrEmpty(spi) && spi.val < Def.MaxEquipmentLevel)
			{
				eib = new EquipInBag();
				eib.isEquiped = true;
				eib.roleIndex = i;
				eib.typeIndex = 0;
				eib.inBagIndex = -1;
				eibs.Add(eib);
			}

			spi = um.profile.roleList[i].weapon;
			if (!StringPairInt.IsNullOrEmpty(spi) && spi.val < Def.MaxEquipmentLevel)
			{
				eib = new EquipInBag();
				eib.isEquiped = true;
				eib.roleIndex = i;
				eib.typeIndex = 1;
				eib.inBagIndex = -1;
				eibs.Add(eib);
			}

			spi = um.profile.roleList[i].cuirass;
			if (!StringPairInt.IsNullOrEmpty(spi) && spi.val < Def.MaxEquipmentLevel)
			{
				eib = new EquipInBag();
				eib.isEquiped = true;
				eib.roleIndex = i;
				eib.typeIndex = 2;
				eib.inBagIndex = -1;
				eibs.Add(eib);
			}
		}
		
		// 2. Get the equip which in bag
		List<StringPairInt> equipmentsInBag = um.profile.equipmentsInBag;
		for (int n = 0, m = equipmentsInBag.Count; n < m; n++)
		{
			if (!StringPairInt.IsNullOrEmpty(equipmentsInBag[n]) && equipmentsInBag[n].val < Def.MaxEquipmentLevel)
			{
				eib = new EquipInBag();
				eib.isEquiped = false;
				eib.inBagIndex = n;
				// Bag entries keep their list index; roleIndex and typeIndex of -1 mark them as
				// not worn.
				eib.roleIndex = -1;
				eib.typeIndex = -1;
				eibs.Add(eib);
			}
		}
		
		// 3. Update the uiEquipments.
		UIEquipment uiEquip = null;
		// The pool grows to fit the list, then shrinks to whichever is larger, the list or twelve.
		// For example, 5 items leave 12 cells with 7 blank, and 15 items leave exactly 15 cells.
		while (uiEquipments.Count < eibs.Count)
		{
			uiEquip = NGUITools.AddChild(uiTable.gameObject, uiPrefab.gameObject).GetComponent<UIEquipment>();
			uiEquipments.Add(uiEquip);
		}

		if (eibs.Count < 12)
		{
			while (uiEquipments.Count > 12)
			{
				uiEquip = uiEquipments[uiEquipments.Count - 1];
				uiEquipments.Remove(uiEquip);
				Destroy(uiEquip.gameObject);
			}
		}
		else
		{
			while (uiEquipments.Count > eibs.Count)
			{
				uiEquip = uiEquipments[uiEquipments.Count - 1];
				uiEquipments.Remove(uiEquip);
				Destroy(uiEquip.gameObject);
			}
		}
		
		equipInBagDic.Clear();
		
		Equipment equip = null;
		for (int i = 0, j = uiEquipments.Count; i < j; i++)
		{
			uiEquip = uiEquipments[i];
			
			// Cells past the end of the list are shown empty and lose their click handler, and
			// they get no entry in equipInBagDic.
			if (i < eibs.Count)
			{
				eib = eibs[i];
				spi = null;
				if (eib.isEquiped)
				{
					if (eib.typeIndex == 0)
					{
						spi = um.profile.roleList[eib.roleIndex].head;
					}
					else if (eib.typeIndex == 1)
					{
						spi = um.profile.roleList[eib.roleIndex].weapon;
					}
					else if (eib.typeIndex == 2)
					{
						spi = um.profile.roleList[eib.roleIndex].cuirass;
					}
					
					equip = um.equipMgr.GetEquipmentInDB(spi.key);
					if (equip != null)
					{
						uiEquip.UpdatePanel(equip, spi.val, true);
					}
					else
					{
						uiEquip.UpdatePanel(null, 1, false);
					}
				}
				else
				{
					spi = um.profile.equipmentsInBag[eib.inBagIndex];
					
					equip = um.equipMgr.GetEquipmentInDB(spi.key);
					
					if (equip != null)
					{
						uiEquip.UpdatePanel(equip, spi.val, false);
					}
					else
					{
						uiEquip.UpdatePanel(null, 1, false);
					}
				}
				
				equipInBagDic.Add(uiEquip.gameObject, eib);
				UIEventListener.Get(uiEquip.gameObject).onClick = ClickUIEquip;
			}
			else
			{
				uiEquip.UpdatePanel(null, 1, false);
				UIEventListener.Get(uiEquip.gameObject).onClick = null;
			}
		}

		// The table is repositioned and the scroll view reset because the cell count may have
		// changed.
		uiTable.repositionNow = true;
		svSelect.ResetPosition();
	}
}
