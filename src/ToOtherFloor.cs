using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The story floor-fly menu: one row, named "F" + floor key, for each floor of this stage the hero
/// has stood on. A floor counts as visited once it has been drawn as the current floor; the mark
/// is a UserPrefs counter "[visit][map file][floor]", so it is saved with the other counters and
/// cleared with them by a story reset. Choosing a floor leaves this one as the stairs do (killed
/// monsters come back, progress is saved) and puts the hero next to the entrance, as classic
/// mode's transmit menu does.
/// </summary>
public class ToOtherFloor : UIMenu
{
	public GameObject itemPrefab;
	public UIGrid grid;

	string stage = string.Empty;
	List<GameObject> rows = new List<GameObject>();
	List<string> floors = new List<string>();

	protected override void OnAwake()
	{
		base.OnAwake();
		openState = OpenState.Closed;
	}

	/// <summary>
	/// MapManager calls this while the stage is still known and before it draws the first floor.
	/// </summary>
	public void SetupList()
	{
		stage = GlobalManager.Instance.GetMapPart().fileName;
		FindObjectOfType<MapManager>().onSwitchMapFinished += MarkVisited;
	}

	void MarkVisited()
	{
		UserManager.Instance.userPrefs.SetInt(VisitKey(MapData.current.key), 1);
	}

	string VisitKey(string floor)
	{
		return "[visit][" + stage + "][" + floor + "]";
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		floors.Clear();
		foreach (MapData md in GlobalManager.mapMgr.mapDataInfo.mapDataList)
		{
			if (UserManager.Instance.userPrefs.GetInt(VisitKey(md.key)) > 0)
			{
				floors.Add(md.key);
			}
		}
		while (rows.Count < floors.Count)
		{
			GameObject row = NGUITools.AddChild(grid.gameObject, itemPrefab);
			UIEventListener.Get(row).onClick = Fly;
			rows.Add(row);
		}
		for (int i = 0; i < rows.Count; i++)
		{
			rows[i].SetActive(i < floors.Count);
			if (i < floors.Count)
			{
				rows[i].name = "F" + floors[i];
				rows[i].GetComponentInChildren<UILabel>().text = "F" + floors[i];
			}
		}
		grid.repositionNow = true;
	}

	void Fly(GameObject go)
	{
		string key = floors[rows.IndexOf(go)];
		MapManager mapMgr = GlobalManager.mapMgr;
		if (key != MapData.current.key)
		{
			MonoSingleton<GameController>.Instance.SaveDatas(true);
			mapMgr.SwitchToMap(key);
			NodeData n = mapMgr.GetBornNode();
			if (n != null)
			{
				// The hero keeps its own z, as on its first placement, to stay in its depth layer.
				Transform hero = GlobalManager.mover.moveTarget;
				Vector3 p = mapMgr.widgets[n.x, n.y].transform.position;
				p.z = hero.position.z;
				hero.position = p;
			}
		}
		OnBack();
	}
}
