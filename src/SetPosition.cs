using UnityEngine;

/// <summary>
/// Keeps this object (a tutorial hand) on its target every frame; without a target it stays put.
/// </summary>
public class SetPosition : MonoBehaviour
{
	public Transform target;

	void Update()
	{
		if (target != null)
		{
			transform.position = target.position;
		}
	}
}
