/*
 * Singleton tip that toggles rootGo and forwards btnAccept clicks to whatever onAccept holds at
 * click time; Open returns null, with a warning, when rootGo already has the requested state.
 */
using UnityEngine;

public class LoserTip : MonoSingleton<LoserTip> {
	public EventDelegate.Callback onAccept;
	
	public GameObject rootGo;

	public GameObject btnAccept;
	
	private void Awake() {
		UIEventListener.Get(btnAccept).onClick = delegate {
			if (onAccept != null) {
				onAccept();
			}
		};
	}
	
	public LoserTip Open(bool state){
		if (state == rootGo.activeSelf) {
			Debug.LogWarning("Too Fast");
			return null;
		}
		rootGo.SetActive(state);
		return this;
	}
}
