using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A map event run when a classic monster dies or a SetAsWay NPC has spoken: it turns tiles of the
/// current floor into way tiles (an NPC or wall there is gone, a building loses its top sprite
/// layer) and redraws the floor.
/// </summary>
public class EeventHandler : MonoBehaviour
{
	/// <summary>
	/// Tiles (x, y) that Excute() opens.
	/// </summary>
	public List<Vector2> targets = new List<Vector2>();

	public void Excute()
	{
		foreach (Vector2 t in targets)
		{
			SetAsWay((int)t.x, (int)t.y);
		}
		GlobalManager.mapMgr.SwitchToMap(MapData.current);
	}

	/// <summary>
	/// Opens the tile (x, y) of whoever triggered the event.
	/// </summary>
	public void Excute(int x, int y)
	{
		SetAsWay(x, y);
		GlobalManager.mapMgr.SwitchToMap(MapData.current);
	}

	public static void SetAsWay(int x, int y)
	{
		NodeData nd = MapData.current.nodeDatas[x, y];
		nd.typeId = Def.Way;
		nd.hashId = 0;
		if (nd.spriteDataList.Count > 1)
		{
			nd.spriteDataList.RemoveAt(nd.spriteDataList.Count - 1);
		}
	}
}
