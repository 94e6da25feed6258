/*
 * Drains a fill bar from full to empty over a given number of seconds, then hides rootGo; calling
 * Open again restarts it.
 */
using UnityEngine;
using System.Collections;

public class TimeBar : MonoBehaviour {
	public GameObject rootGo;
	public UISprite bar;
	
	
	float speed;
	
	public void Open(bool state, float duration)
	{
		this.StopAllCoroutines ();
		this.rootGo.SetActive (state);
		
		if(state){
			this.bar.fillAmount = 1f;
			// E.g. a duration of 2 drains 0.5 of the bar per second.
			this.speed = 1f / duration;
			StartCoroutine(this.TimeCount());
		}		
	}
	
	IEnumerator TimeCount ()
	{
		while(bar.fillAmount > 0f){
			yield return 1;
			bar.fillAmount -= speed * Time.deltaTime;
		}
		
		this.Open(false, 0f);
	}
}
