/*
 * A popup with a title, a body and up to two buttons that scales in and out with iTween. Callers
 * set the text and the button layout with SetType, assign onAccept, onCancel and the finish
 * callbacks, then call Open. The button handlers bound in Awake only forward to whatever callbacks
 * are set at click time, so each caller replaces the previous caller's handlers. The popup is
 * paused during the animation and resumed only when an opening animation completes.
 */
using UnityEngine;

public class GenericTip : MonoSingleton<GenericTip>
{
	public EventDelegate.Callback onAccept;
	public EventDelegate.Callback onCancel;
	public EventDelegate.Callback onOpenFinished;
	public EventDelegate.Callback onCloseFinished;

	public GameObject rootGo;

	public UILabel title;
	public UILabel body;
	public GameObject btnAccept;
	public GameObject btnCancel;

	/// <summary>
	/// Target state of the last Open call, used to reject a repeated call for the same state.
	/// </summary>
	protected bool toState = false;
	public float time = 0.3f;
	protected Vector3 left = Vector3.zero;
	protected Vector3 center = Vector3.zero;
	protected Vector3 right = Vector3.zero;

	/// <summary>
	/// Sets the type.
	/// </summary>
	/// <param name="type">Type.</param>
	public virtual void SetType(string title, string body, TipType type)
	{
		switch (type)
		{
		case TipType.CancelOrAccept:
			btnCancel.transform.localPosition = left;
			btnAccept.transform.localPosition = right;
			
			btnCancel.gameObject.SetActive(true);
			btnAccept.gameObject.SetActive(true);

			break;
		case TipType.Cancel:
			btnCancel.transform.localPosition = center;
			
			btnCancel.gameObject.SetActive(true);
			btnAccept.gameObject.SetActive(false);
			break;
		case TipType.Accept:
			btnAccept.transform.localPosition = center;
			
			btnCancel.gameObject.SetActive(false);
			btnAccept.gameObject.SetActive(true);
			break;
		}

		this.title.text = title;
		this.body.text = body;
	}

	public GenericTip Open(bool state)
	{
		// Returns null instead of this when the requested state matches the last one, so callers
		// that chain onCloseFinished must alternate opening and closing.
		if (toState == state)
		{
			Debug.LogWarning("Invoking This Method Too Fast");
			return null;
		}

		toState = state;

		PauseHelper.Pause(rootGo);

		if (toState)
		{
			// iTween calls OpenFinished or CloseFinished on this object by name when the tween
			// ends.
			iTween.ScaleTo(rootGo, iTween.Hash("scale", Vector3.one, "time", time, 
			                                   "easeType", iTween.EaseType.easeOutBack,  
			                                   "oncomplete", "OpenFinished", "oncompletetarget", gameObject));
		}
		else
		{
			iTween.ScaleTo(rootGo, iTween.Hash("scale", Vector3.zero, "time", time,
			                                   "easeType", iTween.EaseType.easeInBack,
			                                   "oncomplete", "CloseFinished", "oncompletetarget", gameObject));
		}

		return this;
	}

	public enum TipType
	{
		CancelOrAccept,
		Cancel,
		Accept
	}

	protected virtual void Awake()
	{
		UIEventListener.Get(btnAccept).onClick = delegate(GameObject go) {
			if (onAccept != null)
			{
				onAccept();
			}
		};
		
		UIEventListener.Get(btnCancel).onClick = delegate(GameObject go) {
			if (onCancel != null)
			{
				onCancel();
			}
		};

		// Button slots come from the editor layout: cancel's spot is left and accept's is right,
		// while center is x = 0 at cancel's height. SetType moves a lone button to center.
		left = btnCancel.transform.localPosition;
		center = new Vector3(0 , btnCancel.transform.localPosition.y, 0);
		right = btnAccept.transform.localPosition;
	}

	void CloseFinished()
	{
		if (onCloseFinished != null)
		{
			onCloseFinished();
		}
	}

	void OpenFinished()
	{
		if (onOpenFinished != null)
		{
			onOpenFinished();
		}
		PauseHelper.Resmue(rootGo);
	}
}
