/*
 * Sets a popup's text and replaces both buttons' click handlers with the given delegates; a null
 * argument clears that handler. rootGo is then shown or hidden according to state.
 */
using UnityEngine;

public class UITipInWindow : MonoSingleton<UITipInWindow> {
	public GameObject rootGo;
	public UILabel lab;
	public GameObject btnCancel;
	public GameObject btnAccept;

	public void Open(bool state, string text, UIEventListener.VoidDelegate cancel = null, UIEventListener.VoidDelegate accept = null) {
		lab.text = text;
		UIEventListener.Get(btnCancel).onClick = cancel;
		UIEventListener.Get(btnAccept).onClick = accept;
		rootGo.SetActive(state);
	}
}
