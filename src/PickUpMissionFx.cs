using UnityEngine;

/// <summary>
/// The "mission accepted" pop-up: shows rootGo for duration seconds of game time, hides it and
/// calls onFinished.
/// </summary>
public class PickUpMissionFx : MonoSingleton<PickUpMissionFx>
{
	public GameObject rootGo;
	public float duration = 1.2f;

	void Awake()
	{
		rootGo.SetActive(false);
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void PlayIt(Callback onFinished)
	{
		rootGo.SetActive(true);
		this.YieldSeconds(duration, delegate {
			rootGo.SetActive(false);
			if (onFinished != null)
			{
				onFinished();
			}
		});
	}
}
