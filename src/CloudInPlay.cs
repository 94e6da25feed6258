using UnityEngine;

/// <summary>
/// Drifts the map's cloud layer sideways; BaseMenu enables it only for stages with clouds. The
/// layer wraps back to -range once it passes range.
/// </summary>
public class CloudInPlay : MonoBehaviour
{
	public float speed = 10f;
	public float range = 640f;

	void Update()
	{
		Vector3 p = transform.localPosition;
		p.x += speed * Time.deltaTime;
		if (p.x > range)
		{
			p.x -= 2f * range;
		}
		transform.localPosition = p;
	}
}
