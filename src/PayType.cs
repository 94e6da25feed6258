/// <summary>
/// Two pay kinds, numbered Glod 0 and Diamond 1.
/// </summary>
public enum PayType
{
	Glod,
	Diamond
}
