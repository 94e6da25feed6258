using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows a mission's award, one slot per part (icon and text; unused slots hidden), until the
/// accept button is pressed; then it closes and calls onFinished once.
/// </summary>
public class UIGetAward : MonoSingleton<UIGetAward>
{
	public GameObject rootGo;
	public GameObject btnAccept;
	/// <summary>
	/// Each slot is a UITexture with a UILabel child.
	/// </summary>
	public List<UITexture> slots = new List<UITexture>();

	Callback onFinished;

	void Awake()
	{
		rootGo.SetActive(false);
		UIEventListener.Get(btnAccept).onClick = delegate(GameObject go) {
			rootGo.SetActive(false);
			Callback cb = onFinished;
			onFinished = null;
			if (cb != null)
			{
				cb();
			}
		};
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void PlayIt(List<AwardPartInfo> awards, Callback onFinished)
	{
		this.onFinished = onFinished;
		// Shown first: the slots' labels are found only while they are active.
		rootGo.SetActive(true);
		for (int i = 0; i < slots.Count; i++)
		{
			slots[i].gameObject.SetActive(i < awards.Count);
			if (i < awards.Count)
			{
				slots[i].mainTexture = awards[i].texIcon;
				slots[i].GetComponentInChildren<UILabel>().text = awards[i].info;
			}
		}
	}
}
