/// <summary>
/// Map animation states of RoleAnimInMap, as ints.
/// </summary>
public static class AnimType
{
	public const int Idle = 0;
	public const int Walk = 1;
}
