using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The mission list (a bundle screen): one MissionItem row, named "mission" + id, for each mission
/// whose award is not taken yet (MissionItem has no look for state 4). Tapping a finished row
/// shows its award; accepting it gives the award and the row leaves the list.
/// </summary>
public class MissionMenu : UIMenu
{
	public MissionItem itemPrefab;
	public UIGrid grid;

	List<MissionItem> rows = new List<MissionItem>();
	bool claiming;

	protected override void OnAwake()
	{
		base.OnAwake();
		openState = OpenState.Closed;
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		UpdateList();
	}

	public void DisplayAwardAccepter(Mission mission)
	{
		// One award at a time, so a second tap cannot claim twice.
		if (claiming)
		{
			return;
		}
		claiming = true;
		MonoSingleton<UIGetAward>.Instance.PlayIt(mission.GetAwardPartInfo(), delegate {
			mission.GetAwards();
			claiming = false;
			UpdateList();
		});
	}

	void UpdateList()
	{
		List<Mission> shown = new List<Mission>();
		foreach (Mission m in MissionManager.Instance.GetComponentsInChildren<Mission>(true))
		{
			if (m.state < 4)
			{
				shown.Add(m);
			}
		}
		while (rows.Count < shown.Count)
		{
			rows.Add(NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject).GetComponent<MissionItem>());
		}
		for (int i = 0; i < rows.Count; i++)
		{
			rows[i].gameObject.SetActive(i < shown.Count);
			if (i < shown.Count)
			{
				rows[i].name = "mission" + shown[i].id;
				rows[i].UpdatePanel(shown[i]);
			}
		}
		grid.repositionNow = true;
	}
}
