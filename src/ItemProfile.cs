using UnityEngine;

/// <summary>
/// An item: its category, its bag rules, and in story mode the pick-up from the map.
/// </summary>
public class ItemProfile : Profile
{
	public ItemType itemType;
	/// <summary>
	/// The shop sells no more once the player owns this many.
	/// </summary>
	public int maxHave = 999;
	public bool showInBag;
	public bool useableInBag;

	/// <summary>
	/// Story pick-up: a red gem (Atk) or blue gem (Def) goes to the playing hero (3 attack or 3
	/// defence each), anything else into the item bag. The item leaves the map, the tile becomes
	/// a way tile and the hero walks on.
	/// </summary>
	public override bool Encounter(NodeData stayIn)
	{
		UserManager userMgr = MonoSingleton<UserManager>.Instance;
		if (hashId == (int)ItemType.Atk)
		{
			userMgr.GetRoleProfile().red++;
		}
		else if (hashId == (int)ItemType.Def)
		{
			userMgr.GetRoleProfile().blue++;
		}
		else
		{
			userMgr.itemMgr.UpdateItemNumber(hashId, 1);
		}
		GlobalManager.mapMgr.DestroyItemGo(stayIn);
		stayIn.typeId = Def.Way;
		stayIn.hashId = 0;

		BaseMenu baseMenu = FindObjectOfType<BaseMenu>();
		if (baseMenu != null)
		{
			baseMenu.UpdateRolePanel();
		}
		return true;
	}
}
