/*
 * Shows a single tooltip. Begin moves tipTrans onto the target, sets the text and starts a
 * coroutine that copies the target's position every frame, so the tip follows the target. End
 * stops all coroutines, hides the tip and drops the target. The open flag turns a second Begin or
 * End into a no-op.
 */
using System.Collections;
using UnityEngine;

public class SkillTip : MonoBehaviour {
	
	public bool open { get; private set; }
	
	[HideInInspector]
	public Transform pivotTrans;
	public Transform tipTrans;
	public UISprite spBackground;
	
	public UILabel labInfo;
	
	void Awake()
	{
		this.open = false;
	}

	public int GetWidth ()
	{
		return this.spBackground.width;
	}

	public int GetHeight ()
	{
		return this.spBackground.height;
	}

	public void SetSize (int w, int h)
	{
		this.spBackground.width = w;
		this.spBackground.height = h;
	}

	public void UpdateTip (string text)
	{
		this.labInfo.text = text;
	}
	
	public void Begin(Transform target, string text)
	{
		if (open)
			return;

		this.open = true;

		this.pivotTrans = target;
		this.tipTrans.position = this.pivotTrans.position;
		
		this.tipTrans.gameObject.SetActive(true);
		
		this.labInfo.text = text;
		
		StartCoroutine (this.FollowTarget ());
	}
	
	public void End()
	{
		if (!open)
			return;

		this.open = false;

		StopAllCoroutines ();
		
		this.tipTrans.gameObject.SetActive (false);
		this.pivotTrans = null;
	}
	
	IEnumerator FollowTarget ()
	{
		while(true){
			yield return 1;
			this.tipTrans.position = this.pivotTrans.position;
		}
	}
}
