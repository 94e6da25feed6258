/*
 * Animates a power fill bar between two values on a 0–100 scale over 0.25 s with iTween, and
 * raises onFinished when the animation ends.
 */
using UnityEngine;
using System;

public class UIPowerBar : MonoBehaviour 
{
	public UISprite spPower;
	public Action onFinished;
	
	// Properties
	public int curPower
	{
		get;
		private set;
	}
	
	void Awake()
	{
		curPower = 0;
	}
	
	public void UpdatePowerBar(int from, int to)
	{
		// curPower takes the target value at once, before the animation finishes; stopping any
		// running tween lets the new one start from from.
		curPower = to;
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash("onupdate", "UpdateSprite", "from", from, "to", to, "time", 0.25f,
		                                       "oncomplete", "Finished"));
	}
	
	void UpdateSprite(float cur)
	{
		// Maps the 0–100 power scale to fill, so 40 fills 0.4.
		spPower.fillAmount = cur * 0.01f;
	}
	
	void Finished()
	{
		if(onFinished != null) onFinished();
	}
}
