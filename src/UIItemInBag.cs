using UnityEngine;

/// <summary>
/// One cell of the item bag in RoleMenu: the item's name and how many are owned. A null item
/// blanks the cell.
/// </summary>
public class UIItemInBag : MonoBehaviour
{
	public UILabel labName;
	public UILabel labNumber;

	public void UpdatePanel(ItemProfile item, int number)
	{
		ItemDesc desc = item != null ? item.GetComponent<ItemDesc>() : null;
		labName.text = desc != null ? Localization.Get(desc.title) : string.Empty;
		labNumber.text = item != null ? "x" + number : string.Empty;
	}
}
