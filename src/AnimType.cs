/// <summary>
/// Map animation states of RoleAnimInMap, as ints because the classic controller passes the same
/// values as literals.
/// </summary>
public static class AnimType
{
	public const int Idle = 0;
	public const int Walk = 1;
}
