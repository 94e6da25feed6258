/*
 * Plays a DialogItem one part at a time, typing each part's words into the label one character per
 * interval after a speaker heading. The skip button has two roles: while typing it stops the
 * coroutine and shows the rest at once; otherwise it moves to the next part, or after the last
 * part closes the box and fires onDialogFinished. Skip does nothing until Begin has set a dialog
 * item.
 */
using UnityEngine;
using System.Collections;

public class DialogBox : MonoSingleton<DialogBox> {
	public EventDelegate.Callback onDialogFinished;
	public GameObject rootGo, btnSkip;
	public UILabel labDiablog;
	public float interval = 0.06f;
	
	private bool tweening = false;
	private string textToDisplay = string.Empty;
	private DialogItem dialogItem;
	private int dialogIndex;
	private int dialogLength;
	
	void OnDestroy() {
		dialogItem = null;
		_instance = null;
	}
	
	void Awake() {
		OnClose();
		
		UIEventListener.Get(btnSkip).onClick = OnSkip;
		
		labDiablog.text = string.Empty;
	}
	
	public void Begin(DialogItem item) {
		rootGo.SetActive(true);
		dialogItem = item;
		dialogLength = dialogItem.dialog.Count;
		dialogIndex = 0;
		UpdateLabel();
	}
	
	void OnClose() {
		dialogItem = null;
		dialogIndex = 0;
		dialogLength = 0;
		labDiablog.text = string.Empty;
		textToDisplay = string.Empty;
		tweening = false;
		rootGo.SetActive(false);
	}
	
	void UpdateLabel() {
		DialogPart part = dialogItem.dialog[dialogIndex];
		labDiablog.text = part.GetSpeaker() + ":\n";
		textToDisplay = part.GetWords();
		
		tweening = true;
		StartCoroutine(TypeText());
	}
	
	void OnSkip(GameObject go) {
		if ( dialogItem == null ) {
			return;
		}
		
		if ( tweening ) {
			// StopAllCoroutines also ends TypeText before it can clear tweening itself, so the
			// flag is reset here.
			StopAllCoroutines();
			tweening = false;
			labDiablog.text += textToDisplay;
			textToDisplay = string.Empty;
		} else {
			++dialogIndex;
			if ( dialogIndex < dialogLength ) {
				UpdateLabel();
			} else {
				OnClose();
				if ( onDialogFinished != null ) {
					onDialogFinished();
				}
			}
		}
	}
	
	IEnumerator TypeText() {
		while ( true ) {
			yield return new WaitForSeconds(interval);
			// Appends the first remaining character each step, so a 40-character part takes about
			// 40 × 0.06 = 2.4 seconds at the default interval.
			if ( textToDisplay.Length > 0 ) {
				labDiablog.text += textToDisplay.Substring(0, 1);
				textToDisplay = textToDisplay.Remove(0, 1);
			} else {
				break;
			}
		}
		tweening = false;
	}
}
