/*
 * Tip panel whose Open only toggles rootGo; the back button just calls onBack, which must do the
 * hiding.
 */
using UnityEngine;

public class ClassicTip : MonoBehaviour {
	public EventDelegate.Callback onBack;
	public GameObject rootGo, btnBack;

	void Awake() {
		UIEventListener.Get(btnBack).onClick = delegate (GameObject go) {
			if ( onBack != null ) {
				onBack();
			}
		};
	}

	public void Open(bool state) {
		rootGo.SetActive(state);
	}
}
