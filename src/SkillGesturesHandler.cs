/*
 * Gives the player a time window to draw a gesture. HandleInput(true) opens input and schedules a
 * time-up after time seconds; HandleInput(false) closes it and reports the elapsed seconds. While
 * input is open, finger down, move and up drive a trail placed in front of the child camera. Each
 * recognized PointCloudGesture is reported through drawGesture and shows an effect for the three
 * configured names. EndMoving is the shared teardown for both the time-up and the forced end.
 */
using UnityEngine;
using System;

public class SkillGesturesHandler : MonoBehaviour
{
	public static Action<string> drawGesture;
	public static Action drawGestureTimeUp;
	public static Action<float> forceEndDrawGesture;
	
	public GameObject[] fx = new GameObject[3];
	public GameObject trailPrefab;
	public float zOffset = 100;
	public float time = 12;
	public string[] gesturesName = new string[3];
	
	GameObject trail;
	float lastTime;
	Camera trailCam;
	
	public bool moving
	{
		get;
		private set;
	}
	public bool allowHandleInput
	{
		get;
		private set;
	}
	
	// API
	public void SetPause(bool pause)
	{
		allowHandleInput = !pause;
	}
	
	public void HandleInput(bool allow)
	{
		// A repeated call with the same value is ignored, so an open window's timer is not
		// restarted.
		if(allowHandleInput == allow)
		{
			return;
		}
		
		allowHandleInput = allow;
		
		if(allowHandleInput)
		{
			lastTime = Time.time;
			MonoExtend.YieldSeconds(this, time, delegate 
			{
				EndMoving();
				if(drawGestureTimeUp != null) drawGestureTimeUp();
			});
		}
		else
		{
			EndMoving();
			// For example, input opened at 10 s and closed at 13.5 s reports 3.5.
			float allTime = Time.time - lastTime;
			if(forceEndDrawGesture != null) forceEndDrawGesture(allTime);
			lastTime = 0;
		}
	}
	
	// MonoBehaviour
	void Awake()
	{
		moving = false;
		allowHandleInput = false;
		trailCam = GetComponentInChildren<Camera>();
	}
	
	Vector3 ScreenToWorld(Vector2 screenPos)
	{
		// zOffset moves the point along the camera's depth so the trail renders in front of it.
		return trailCam.ScreenToWorldPoint(screenPos) + new Vector3(0, 0, zOffset);
	}
	
	void OnCustomGesture(PointCloudGesture g)
	{
		if(allowHandleInput && drawGesture != null)
		{
			// drawGesture is raised for any recognized template, but an effect appears only for
			// the three names in gesturesName.
			drawGesture(g.RecognizedTemplate.name);
			GameObject fxOb = null;
			if(g.RecognizedTemplate.name == gesturesName[0])
			{
				fxOb = fx[0];
			}
			else if(g.RecognizedTemplate.name == gesturesName[1])
			{
				fxOb = fx[1];
			}
			else if(g.RecognizedTemplate.name == gesturesName[2])
			{
				fxOb = fx[2];
			}
			
			if(fxOb != null)
			{
				GameObject go = Instantiate(fxOb, trailCam.ScreenToWorldPoint(g.Position), Quaternion.identity) as GameObject;
				TweenScale.Begin(go, 1, Vector3.zero);
				TweenPosition.Begin(go, 1, Vector3.zero);
				Destroy(go, 1);
			}
		}
	}
	
	void OnFingerDown(FingerDownEvent e)
	{
		// Only one trail exists at a time, and none is made while input is closed.
		if(moving || !allowHandleInput)
		{
			return;
		}
		
		moving = true;
		trail = Instantiate(trailPrefab, ScreenToWorld(e.Position), Quaternion.identity) as GameObject;
	}

	void OnFingerUp(FingerUpEvent e)
	{
		if(!moving)
		{
			return;
		}

		moving = false;
		if(trail != null) Destroy(trail);
	}

	void OnFingerMove(FingerMotionEvent e)
	{
		if(trail != null)
		{
			trail.transform.position = ScreenToWorld(e.Position);
		}
	}
	
	void EndMoving()
	{
		StopAllCoroutines();
		allowHandleInput = false;
		moving = false;
		if(trail != null) Destroy(trail);
	}
}
