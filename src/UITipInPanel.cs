/*
 * Singleton floating-text helper. Awake spawns the prefab under pivot and makes it follow pivot.
 * Add passes the value and colour to its HUDText, with the constant duration of 0.5 as the float
 * argument. OnDestroy clears the singleton reference.
 */
using UnityEngine;

public class UITipInPanel : MonoSingleton<UITipInPanel> {

	public const float duration = 0.5f;
	public Transform pivot;
	public GameObject prefab;
	
	HUDText hudText;
	UIFollowTarget uiFollow;
	
	public void Add(object obj, Color c) {
		hudText.Add(obj, c, duration);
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
		MonoSingleton<UITipInPanel>._instance = null;
	}
}
