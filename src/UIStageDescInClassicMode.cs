/*
 * Classic-mode stage description with one image and a next button. The callback passed to
 * EnableClick fires at most once, because clicked is never reset. When the object is destroyed,
 * OnDestroy clears the singleton reference and the texture.
 */
using UnityEngine;

public class UIStageDescInClassicMode : MonoSingleton<UIStageDescInClassicMode> {

	public EventDelegate.Callback onNext;
	public GameObject root;
	public GameObject btnNext;
	public UITexture texImage;
	
	bool clicked = false;
	
	public void SetupPanel(Texture image) {
		texImage.mainTexture = image;
	}
	
	public void EnableClick(EventDelegate.Callback callback) {
		onNext = callback;
		// Enabling the collider lets the next button receive clicks for the callback just stored.
		btnNext.collider.enabled = true;
	}

	void Awake() {

		UIEventListener.Get(btnNext).onClick = delegate(GameObject go) {
			if(!clicked && onNext != null) {
				clicked = true;
				onNext();
			}
		};
	}
	
	void OnDestroy() {
		if(MonoSingleton<UIStageDescInClassicMode>._instance != null) {
			MonoSingleton<UIStageDescInClassicMode>._instance = null;
		}
		
		if(texImage != null) {
			texImage.mainTexture = null;
		}
		
		root = null;
		texImage = null;
		onNext = null;
	}

}
