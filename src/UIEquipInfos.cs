using UnityEngine;

/// <summary>
/// The result panel of an equipment extraction: the piece's icon and description, and an accept
/// button that calls onAccept (EquipExtract closes the panel there).
/// </summary>
public class UIEquipInfos : UIBehaviour
{
	public EventDelegate.Callback onAccept;

	public UISprite spIcon;
	public UILabel labInfo;
	public GameObject btnAccept;

	protected override void OnAwake()
	{
		openState = OpenState.Closed;
		UIEventListener.Get(btnAccept).onClick = delegate(GameObject go) {
			if (onAccept != null)
			{
				onAccept();
			}
		};
	}

	public void SetIconSprite(UIAtlas atlas, string icon)
	{
		spIcon.atlas = atlas;
		spIcon.spriteName = icon;
	}

	public void SetInfoLabel(string info)
	{
		labInfo.text = info;
	}
}
