/*
 * Awake spawns the prefab under pivot, keeps its HUDText and makes the copy follow pivot. Add
 * forwards a value, colour and position to that HUDText.
 */
using UnityEngine;

public class UITipInBattle : MonoBehaviour {

	public Transform pivot;
	public GameObject prefab;

	HUDText hudText;
	UIFollowTarget uiFollow;

	public void Add(object obj, Color c, Vector3 pos) {
		hudText.Add(obj, c, pos);
	}

	void Awake() {
		if(pivot != null && prefab != null) {
			GameObject go = NGUITools.AddChild(pivot.gameObject, prefab);
			hudText = go.GetComponentInChildren<HUDText>();
			uiFollow = go.AddComponent<UIFollowTarget>();
			uiFollow.target = pivot;
		}
	}

	void OnDestroy() {
		hudText = null;
		uiFollow = null;
	}
}
