/// <summary>
/// A story door. A black door never opens. A bomb door (needItem) spends itemNeed of item itemId.
/// A key door spends needKey keys, the key being the item whose id is this door's hashId. A rune
/// door opens while the player holds itemNeed of item itemId, spending nothing.
/// </summary>
public class DoorProfile : Profile
{
	public bool blackDoor;
	public bool needItem;
	public bool runeDoor;
	public int needKey = 1;
	public int itemId;
	public int itemNeed = 1;

	public bool enoughKey
	{
		get { return ItemNumber(hashId) >= needKey; }
	}

	public bool enoughRune
	{
		get { return EnoughItem(); }
	}

	public bool EnoughItem()
	{
		return ItemNumber(itemId) >= itemNeed;
	}

	public void UseItemNeed()
	{
		MonoSingleton<UserManager>.Instance.itemMgr.UpdateItemNumber(itemId, -itemNeed);
	}

	static int ItemNumber(int id)
	{
		return MonoSingleton<UserManager>.Instance.itemMgr.GetItemNumber(id);
	}
}
