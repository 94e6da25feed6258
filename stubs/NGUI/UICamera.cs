// Stand-in for the NGUI UI plugin's event system: UICamera takes the host's clicks and sends
// them as the OnClick message; UIEventListener turns that into its delegate.
using UnityEngine;

public static class UICamera
{
	/// <summary>Layers that take clicks (bit per layer); -1 is all.</summary>
	public static int eventReceiverMask = -1;

	/// <summary>Host input: clicks go. True when the click was delivered.</summary>
	public static bool Click(GameObject go)
	{
		if (!Receives(go)) return false;
		go.SendMessage("OnClick");
		return true;
	}

	/// <summary>Only an active object whose collider (if any) is enabled, on a receiving layer.</summary>
	public static bool Receives(GameObject go)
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
	public BoolDelegate onPress;	// the host sends no presses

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
}
