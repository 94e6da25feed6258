/*
 * Menu that starts closed; its accept button opens a store page through Application.OpenURL.
 */
using UnityEngine;

public class DownloadMenu : UIMenu {
	public GameObject btnAccept;

	protected override void OnAwake() {
		base.OnAwake();

		openState = OpenState.Closed;

		UIEventListener.Get(btnAccept).onClick = delegate (GameObject go) {
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.magictowerstorypaid");
		};
	}
}
