// Stand-in for the NGUI UI plugin's layout containers (UITable, UIGrid): setting repositionNow
// stacks the active children downwards, cellHeight apart, at the next Update.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
	const float cellHeight = 100f;

	bool reposition;

	public bool repositionNow
	{
		set { reposition = value; }
	}

	void Update()
	{
		if (!reposition) return;
		reposition = false;
		int i = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -cellHeight * i++, child.localPosition.z);
		}
	}
}

public class UITable : UIWidgetContainer
{
}

public class UIGrid : UIWidgetContainer
{
}
