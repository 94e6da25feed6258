/*
 * A UIMenu that marks itself closed once the base awake setup has run.
 */
using UnityEngine;
public class HelpMenu : UIMenu {
	protected override void OnAwake(){
		base.OnAwake();
		openState = OpenState.Closed;
	}
}
