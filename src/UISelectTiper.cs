/*
 * Shows a short marker at a world position that scales up and fades out, using one of two prefabs
 * depending on whether the spot is moveable. Each finished marker is deactivated and pushed onto
 * the pool for its kind. Select reuses a marker from that pool before creating a new child of
 * tipRoot.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISelectTiper : MonoSingleton<UISelectTiper> {

	public GameObject moveableTip;
	public GameObject unmoveableTip;
	public GameObject tipRoot;

	List<GameObject> moveablePool = new List<GameObject>();
	List<GameObject> unmoveablePool = new List<GameObject>();

	public void Select(Vector3 worldPos, bool moveable) {
		GameObject pfb = null;
		GameObject go = null;
		List<GameObject> list = null;

		if(moveable) {
			list = moveablePool;
			pfb = moveableTip;
		} else {
			list = unmoveablePool;
			pfb = unmoveableTip;
		}

		// The pool works as a stack, so the marker returned last is reused first.
		int count = list.Count;
		if(count == 0) {
			go = NGUITools.AddChild(tipRoot, pfb);
		} else {
			go = list[count - 1];
			list.RemoveAt(count - 1);
		}
		go.SetActive(true);
		// Scale and alpha are reset because a pooled marker keeps the values its last tweens ended
		// at, scale one and alpha zero.
		go.transform.localScale = Vector3.zero;
		go.transform.position = worldPos;

		UIWidget uiWidget = go.GetComponentInChildren<UIWidget>();
		if(uiWidget != null) {
			uiWidget.alpha = 1f;
		}

		TweenScale ts = TweenScale.Begin(go, 0.3f, Vector3.one);
		
		// The 0.5 s fade outlasts the 0.3 s scale-up, so its finish marks the end of the marker.
		TweenAlpha ta = TweenAlpha.Begin(go, 0.5f, 0f);
		ta.SetOnFinished(delegate {
			list.Add(go);
			go.SetActive(false);
			
			// Removing both tweens lets the next Begin on a reused marker start from fresh
			// components.
			NGUITools2.RemoveTween<TweenScale>(ts);
			NGUITools2.RemoveTween<TweenAlpha>(ta);
		}, true);
	}

}
