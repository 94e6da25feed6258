/*
 * A timed tap target. Once its intro TweenScale ends it becomes clickable, its bar drains, and its
 * state steps to 1 at 1.5 s and to 2 at 3 s, raising BattleManager.color to the highest state
 * reached. A tap before the bar empties raises onClick, shrinks the button and flies a trail
 * effect to the collect location. An empty bar raises onMissClick and fades the button out. In
 * both cases onDelete is raised at the end.
 */
using UnityEngine;
using System.Collections;
using System;

public class PowerBtn : MonoBehaviour
{
	public static Action<PowerBtn> onClick;
	public static Action<PowerBtn> onMissClick;
	public static Action<PowerBtn> onDelete;
	
	public UISprite spBar;
	
	public GameObject clickFx;
	public GameObject trailFx;
	GameObject fx;
	
	public string[] spNames = new string[3];
	
	// Properties
	public int state
	{
		get;
		private set;	// 0 1 2
	}
	public bool clicked
	{
		get;
		private set;
	}
	
	// MonoBehaviour
	IEnumerator Start()
	{
		clicked = false;
		state = 0;
		
		TweenScale t = GetComponent<TweenScale>();
		yield return new WaitForSeconds(t.duration);
		Destroy(t);
		collider.enabled = true;
		
		// Starting from a full bar of 1, a drain of 1/4.5 per second empties it in 4.5 s.
		float speed = 1 / 4.5f;
		MonoExtend.YieldSeconds(this, 1.5f, delegate 
		{
			state = 1;
			spBar.spriteName = spNames[state];
			if(BattleManager.color < state)
			{
				BattleManager.color = state;
			}
		});
		MonoExtend.YieldSeconds(this, 3f, delegate 
		{
			state = 2;
			spBar.spriteName = spNames[state];
			if(BattleManager.color < state)
			{
				BattleManager.color = state;
			}
		});
		
		while(!clicked)
		{
			// Yields one frame and then drains by speed times the frame time, about 0.0037 per
			// frame at 60 fps.
			yield return 1;
			spBar.fillAmount -= speed * Time.deltaTime;
			if(spBar.fillAmount <= 0)
			{
				spBar.fillAmount = 0;
				break;
			}
		}
		
		collider.enabled = false;
		StopAllCoroutines();
		
		if(clicked)
		{
			// set state color
			if(onClick != null) onClick(this);
			
			// delete object
			TweenScale.Begin(gameObject, 0.2f, Vector3.zero);
			
			// fx
			NGUITools.AddChild(HUDRoot.go, clickFx).transform.position = transform.position;
			fx = Instantiate(trailFx, transform.position + Vector3.back, Quaternion.identity) as GameObject;
			MonoExtend.YieldSeconds(this, 0.15f, delegate 
			{
				Vector3[] movePath = new Vector3[3];
				movePath[0] = fx.transform.position;
				movePath[2] = MonoSingleton<BattleManager>.Instance.collectLocation.position + Vector3.back;
				// The midpoint is pushed sideways at random by up to a third of half the path, so
				// each flight curves differently; with a path of 6, the offset on each axis is at
				// most ±1.
				movePath[1] = Vector3.Lerp(movePath[0], movePath[2], 0.5f);
				float distance = Vector3.Distance(movePath[0], movePath[1]);
				float offsetMax = distance * 0.33f;
				movePath[1] += new Vector3(UnityEngine.Random.Range(-offsetMax, offsetMax), 
				                       UnityEngine.Random.Range(-offsetMax, offsetMax), 0);
				iTween.MoveTo(fx, iTween.Hash("time", 0.8f, "path", movePath, "easeType", iTween.EaseType.easeInCubic));
				// onDelete fires at 0.9 s, just after the 0.8 s move ends.
				MonoExtend.YieldSeconds(this, 0.9f, delegate 
				{
					if(onDelete != null) onDelete(this);
				});
				
			});
		}
		else
		{
			if(onMissClick != null) onMissClick(this);
			TweenAlpha.Begin(gameObject, 0.29f, 0);
			TweenScale.Begin(gameObject, 0.3f, Vector3.one * 2).SetOnFinished(delegate 
			{
				if(onDelete != null) onDelete(this);
			}, true);
		}
	}
	
	void OnClick()
	{
		if(!clicked)
		{
			clicked = true;
		}
	}
	
	void OnDestroy()
	{
		// The trail is a separate object, so it has to be destroyed together with the button.
		if(fx != null)
		{
			Destroy(fx);
		}
	}
}
