/*
 * Singleton panel showing a stage image, title and description. The caller fills it with
 * SetupPanel, then hands EnableClick a callback that the next button runs. OnDestroy clears the
 * singleton reference and drops the texture, label references and callback.
 */
using UnityEngine;

public class UIStageDesc : MonoSingleton<UIStageDesc> {

	public EventDelegate.Callback onNext;
	public GameObject root;
	public GameObject btnNext;
	public UITexture texImage;
	public UILabel labTitle;
	public UILabel labDesc;
	
	/// <summary>
	/// Nothing resets clicked, so onNext fires at most once per instance, even if EnableClick is
	/// called again.
	/// </summary>
	bool clicked = false;
	
	public void SetupPanel(bool isInStageDilao, Texture image, string title, string desc) {
		texImage.mainTexture = image;
		labTitle.text = title;
		labDesc.text = desc;
	}
	
	public void EnableClick(EventDelegate.Callback callback) {
		onNext = callback;
		// The button's collider is turned on here, so clicks register once a callback is in place.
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
		if(MonoSingleton<UIStageDesc>._instance != null) {
			MonoSingleton<UIStageDesc>._instance = null;
		}
		
		if(texImage != null) {
			texImage.mainTexture = null;
		}
		
		root = null;
		texImage = null;
		labTitle = null;
		labDesc = null;
		onNext = null;
	}

}
