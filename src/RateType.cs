/// <summary>
/// Four rate grades, from Normal 0 up to Super 3.
/// </summary>
public enum RateType
{
	Normal,
	Good,
	High,
	Super
}
