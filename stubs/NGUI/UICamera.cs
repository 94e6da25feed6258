// Stand-in for the NGUI UI plugin's event system: UICamera takes the host's clicks and presses
// and sends them as the OnClick / OnPress messages; UIEventListener turns those into delegates.
using UnityEngine;

public static class UICamera
{
	/// <summary>Layers that take clicks (bit per layer); -1 is all.</summary>
	public static int eventReceiverMask = -1;

	/// <summary>Host input: clicks go. True when the click was delivered.</summary>
	public static bool Click(GameObject go)
	{
		if (!Receives(go)) return false;
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>Host input: presses (true) or releases (false) go. True when delivered.</summary>
	public static bool Press(GameObject go, bool pressed)
	{
		if (!Receives(go)) return false;
		go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>Only an active object whose collider (if any) is enabled, on a receiving layer.</summary>
	static bool Receives(GameObject go)
	{
		return go != null && go.activeInHierarchy && (go.collider == null || go.collider.enabled)
			&& (eventReceiverMask & (1 << go.layer)) != 0;
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	/// <summary>The listener on go, added if it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick()
	{
		if (onClick != null) onClick(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null) onPress(gameObject, isPressed);
	}
}
