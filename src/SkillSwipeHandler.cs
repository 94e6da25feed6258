/*
 * Counts swipes over a target within a fixed window. HandleInput shows the fruit, resets the count
 * and schedules EndHandleInput after time seconds, which reports swipeTimes through swipeTimeUp
 * and hides everything. Each hover Enter while input is open counts one swipe, plays a sound,
 * spawns particles turned along the finger's path and shakes the fruit. A finger-tip hint appears
 * after tipInterval seconds without a touch; finger down hides it and finger up re-arms it.
 */
using UnityEngine;
using System.Collections;
using System;

public class SkillSwipeHandler : MonoBehaviour 
{
	public static Action<int> swipeTimeUp;
	public GameObject fruit;
	public GameObject trailPrefab;
	public GameObject fingerTip;
	public ParticleSystem fxPrefab;
	public UILabel lab;
	public AudioClip adClip;
	public float time = 9;
	public float zOffset = 100;
	public float tipInterval = 3f;
	
	
	Camera trailCam;
	GameObject trail;
	
	public bool allowHandleInput
	{
		get;
		private set;
	}
	public int swipeTimes
	{
		get;
		private set;
	}
	public bool moving
	{
		get;
		private set;
	}
	
	// API
	public void SetPause(bool pause)
	{
		allowHandleInput = !pause;
	}
	
	public void HandleInput()
	{
		// A second call while input is open is ignored, so the count and timer are not reset.
		if(allowHandleInput)	return;
		allowHandleInput = true;
		swipeTimes = 0;
		lab.text = string.Empty;
		fruit.SetActive(true);
		MonoExtend.YieldSeconds(this, time, EndHandleInput);
		StartCoroutine("CheckFingerTipActive");
	}
	
	void EndHandleInput()
	{
		allowHandleInput = false;
		if(swipeTimeUp != null) swipeTimeUp(swipeTimes);
		fruit.SetActive(false);
		if(trail != null) Destroy(trail);
		// Stopping by name matches the name-based StartCoroutine calls.
		StopCoroutine("CheckFingerTipActive");
		fingerTip.SetActive(false);
		lab.text = string.Empty;
	}
	
	IEnumerator CheckFingerTipActive()
	{
		yield return new WaitForSeconds(tipInterval);
		// Each start of this coroutine shows the hint only once, and only if input is still open
		// and no finger is down.
		fingerTip.SetActive(allowHandleInput && !moving);
	}
	
	void OnFingerHover(FingerHoverEvent e)
	{
		if(!allowHandleInput || e.Phase != FingerHoverPhase.Enter)	return;
		if(adClip != null)	NGUITools.PlaySound(adClip);
		swipeTimes++;
		
		Vector3 wPoint = trailCam.ScreenToWorldPoint(e.Position);
		// z is zeroed so the particles' depth comes only from zOffset.
		wPoint.z = 0;
		Vector3 wPointPrev = trailCam.ScreenToWorldPoint(e.Finger.PreviousPosition);

		ParticleSystem fx = Instantiate(fxPrefab, wPoint + Vector3.forward * zOffset, Quaternion.identity) as ParticleSystem;
		// Rotates the particles to match the direction from the current point back to the previous
		// one, converted to radians and negated.
		fx.startRotation = - Mathf.Deg2Rad * Quaternion.FromToRotation(Vector3.right, (wPointPrev - wPoint).normalized).eulerAngles.z;
		Destroy(fx.gameObject, 1);
		
		lab.text = swipeTimes.ToString();
		// A punch starts only when no iTween is already running on the fruit, so rapid swipes do
		// not stack shakes.
		if(fruit.GetComponent<iTween>() == null)
		{
			iTween.PunchPosition(fruit, new Vector3(UnityEngine.Random.Range(-2f, 2f), UnityEngine.Random.Range(-2f, 2f)), 0.5f);
		}
	}
	
	// MonoBehaviour
	void Awake()
	{
		allowHandleInput = false;
		moving = false;
		trailCam = GetComponentInChildren<Camera>();
	}

	Vector3 ScreenToWorld(Vector2 screenPos)
	{
		return trailCam.ScreenToWorldPoint(screenPos) + new Vector3(0, 0, zOffset);
	}
	
	void OnFingerDown(FingerDownEvent e)
	{
		if(moving || !allowHandleInput)	return;
		moving = true;
		trail = Instantiate(trailPrefab, ScreenToWorld(e.Position), Quaternion.identity) as GameObject;
		StopCoroutine("CheckFingerTipActive");
		fingerTip.SetActive(false);
	}

	void OnFingerUp(FingerUpEvent e)
	{
		if(!moving)	return;
		moving = false;
		if(trail != null) Destroy(trail);
		StartCoroutine("CheckFingerTipActive");
	}

	void OnFingerMove(FingerMotionEvent e)
	{
		if(trail != null)
		{
			trail.transform.position = ScreenToWorld(e.Position);
		}
	}
}
