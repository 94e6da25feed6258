// Stand-in for the HUDText add-on of NGUI: floating texts (each a child UILabel that goes away
// after its stay time), UIFollowTarget (keeps an object on a target) and HUDRoot (the HUD's root).
using UnityEngine;

public class HUDText : MonoBehaviour
{
	/// <summary>Stay time of a text added at a world position.</summary>
	const float stayAtPosition = 1f;

	/// <summary>Shows obj in colour c for stayDuration seconds.</summary>
	public void Add(object obj, Color c, float stayDuration)
	{
		AddLabel(obj, c, stayDuration);
	}

	/// <summary>Shows obj in colour c at the world position pos for stayAtPosition seconds.</summary>
	public void Add(object obj, Color c, Vector3 pos)
	{
		AddLabel(obj, c, stayAtPosition).transform.position = pos;
	}

	GameObject AddLabel(object obj, Color c, float stay)
	{
		GameObject go = new GameObject("HUDText");
		go.transform.SetParent(transform, false);
		UILabel label = go.AddComponent<UILabel>();
		label.text = obj.ToString();
		label.color = c;
		Destroy(go, stay);
		return go;
	}
}

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;

	void Update()
	{
		if (target != null) transform.position = target.position;
	}
}

public class HUDRoot : MonoBehaviour
{
	public static GameObject go;

	void Awake()
	{
		go = gameObject;
	}
}
