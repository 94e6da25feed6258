/// <summary>
/// Box content kinds; None is 0, then Medicines, Glods and Runes.
/// </summary>
public enum PreciousBoxType
{
	None,
	Medicines,
	Glods,
	Runes
}
