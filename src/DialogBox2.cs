/*
 * Dialog that types the text from SetText into its label with TweenText when opened, with the
 * accept button's collider off until typing finishes; accept clears the pending text and calls
 * onAccept.
 */
using UnityEngine;

public class DialogBox2 : MonoBehaviour {
	public EventDelegate.Callback onAccept;
	public GameObject rootGo;
	public UILabel labDialog;
	public GameObject btnAccept;
	public float interval = 0.03f;

	private string toDisplay = string.Empty;

	void Awake() {
		UIEventListener.Get(btnAccept).onClick = delegate (GameObject go) {
			toDisplay = string.Empty;
			if ( onAccept != null ) {
				onAccept();
			}
		};
	}

	/// <summary>
	/// Must run before Open, which reads toDisplay.
	/// </summary>
	public void SetText(string text) {
		toDisplay = text;
		labDialog.text = string.Empty;
	}

	public void Open(bool active) {

		btnAccept.collider.enabled = false;
		rootGo.SetActive(active);
		this.TweenText(interval, toDisplay,
			delegate (string display) {
				labDialog.text = display;
			},
			delegate () {
				btnAccept.collider.enabled = true;
			});
	}
}
