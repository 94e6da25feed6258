using UnityEngine;

/// <summary>
/// Data of one kind of map tile (item, door, monster, NPC, event), found by the hashId that the
/// tile's NodeData carries. prefab is what the map shows on the tile.
/// </summary>
public class Profile : MonoBehaviour
{
	public int hashId;
	public GameObject prefab;

	/// <summary>
	/// What standing on the tile does in story mode; true lets the hero walk on.
	/// </summary>
	public virtual bool Encounter(NodeData stayIn)
	{
		return true;
	}
}
