/*
 * Menu that starts closed. Its accept button runs onAccept, if set, and then opens a fixed web
 * address through Application.OpenURL. SetLabelText fills the body text.
 */
using UnityEngine;

public class UpdateTiper : UIMenu {

	public EventDelegate.Callback onAccept;
	public UILabel labBody;
	public GameObject btnAccept;
	
	public void SetLabelText(string text) {
		labBody.text = text;
	}

	protected override void OnAwake() {
		base.OnAwake();
		openState = OpenState.Closed;
		UIEventListener.Get(btnAccept).onClick = delegate(GameObject go) {
			if(onAccept != null) {
				onAccept();
			}
			Application.OpenURL("https://itunes.apple.com/us/app/magic-tower-story/id961856774?ls=1&mt=8");
		};
	}
}
