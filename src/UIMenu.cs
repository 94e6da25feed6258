using UnityEngine;

/// <summary>
/// A full screen menu. ToMenu closes this menu and opens the next one, which remembers who opened
/// it; OnBack closes it again and reopens that menu. Closing only hides rootGo: the component
/// stays active because the menus find each other with FindObjectOfType.
/// </summary>
public class UIMenu : UIBehaviour
{
	public static UIMenu current;

	public GameObject btnBack;

	UIMenu openedBy;

	protected override void OnAwake()
	{
		if (btnBack != null)
		{
			UIEventListener.Get(btnBack).onClick = delegate(GameObject go) {
				OnBack();
			};
		}
	}

	public void ToMenu(UIMenu menu)
	{
		if (menu == null)
		{
			return;
		}
		menu.openedBy = this;
		Switch(this, menu);
	}

	public void OnBack()
	{
		if (openState == OpenState.Opened && openedBy != null)
		{
			Switch(this, openedBy);
		}
	}

	static void Switch(UIMenu from, UIMenu to)
	{
		from.openState = OpenState.Closed;
		from.OnClose();
		to.openState = OpenState.Opened;
		current = to;
		to.OnOpen();
		to.OnOpenEnd();
	}

	protected virtual void OnOpen()
	{
		if (rootGo != null)
		{
			rootGo.SetActive(true);
		}
	}

	protected virtual void OnClose()
	{
		if (rootGo != null)
		{
			rootGo.SetActive(false);
		}
	}

	protected virtual void OnOpenEnd()
	{
	}
}
