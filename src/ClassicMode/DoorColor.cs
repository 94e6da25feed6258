namespace ClassicMode
{
	/// <summary>
	/// Classic door colours; each value is the door tile's hashId and equals the id of its key
	/// (Def.LanYaoShi, HuangYaoShi, HongYaoShi).
	/// </summary>
	public enum DoorColor
	{
		Blue = 1,
		Yellow = 2,
		Red = 3,
	}
}
