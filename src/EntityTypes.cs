/// <summary>
/// Tile codes passed to MapManager.GetAllEntity; the same values as NodeData.typeId.
/// </summary>
public static class EntityTypes
{
	public const int Monster = 4;
}
