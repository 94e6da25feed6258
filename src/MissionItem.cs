/*
 * Fills one mission list entry's icon, title, description and status label from a Mission, and
 * opens the award screen when a finished entry is clicked. UpdatePanel stores the mission that
 * OnClick later checks, so clicks do nothing until it has run with a non-null mission.
 */
using UnityEngine;

public class MissionItem : MonoBehaviour
{
	// 颜色值
	public const string Color00 = "[FFFFFF]";
	public const string Color01 = "[F68519]";
	public const string Color02 = "[FB4821]";
	public const string Color03 = "[06B9F9]";
	public const string Color04 = "[07E100]";
	public const string Color05 = "[FF60E9]";
	public const string Color06 = "[FFFF00]";
	public const string ColorEnd = "[-]";

	public const string LockKey = "k10";
	public const string UnLockKey = "k11";
	public const string FinishKey = "k12";

	public GameObject iconLocked;
	public UISprite spIcon;
	public UILabel labTitle;
	public UILabel labInfo;
	public UILabel labState;

	public Mission mission { get; private set; }

	MissionMenu _menu;
	/// <summary>
	/// Looks up the scene's MissionMenu once and caches it; while none is found, each access
	/// searches again.
	/// </summary>
	MissionMenu menu
	{
		get {
			if (_menu == null)
				_menu = FindObjectOfType<MissionMenu>();
			return _menu;
		}
	}

	void OnClick()
	{
		// Only state 3, shown with the FinishKey text, reacts to clicks. A null mission or a
		// missing menu makes the click a no-op.
		if (mission == null || mission.state != 3 || menu == null)
			return;
		menu.DisplayAwardAccepter(mission);
	}

	void OnDestroy()
	{
		mission = null;
		_menu = null;
	}

	public void UpdatePanel( Mission toDisplay )
	{
		mission = toDisplay;
		// A null mission gets the same locked look as state 0, but with blank title and info.
		if (mission == null)
		{
			spIcon.gameObject.SetActive(false);
			iconLocked.SetActive(true);
			labTitle.text = string.Empty;
			labInfo.text = string.Empty;
			labState.text = Localization.Get(LockKey);
		}
		else
		{
			var desc = mission.GetComponent<MissionDesc>();
			if (desc == null)
			{
				labTitle.text = string.Empty;
				labInfo.text = string.Empty;
			}
			else
			{
				labTitle.text = desc.GetTitle();
				// Description, award and stage go on separate lines. The stage is wrapped in its
				// map type's colour tag and closed by ColorEnd; other map types are left
				// uncoloured.
				var text = desc.GetDesc() + "\n" + desc.GetAward() + "\n";
				switch(mission.stage) {
				case MapType.XUZHANG:
					text += Color00 + desc.GetStage() + ColorEnd;
					break;
				case MapType.DILAO:
					text += Color01 + desc.GetStage() + ColorEnd;
					break;
				case MapType.HUOSHAN:
					text += Color02 + desc.GetStage() + ColorEnd;
					break;
				case MapType.XUEDI:
					text += Color03 + desc.GetStage() + ColorEnd;
					break;
				case MapType.SHENLIN:
					text += Color04 + desc.GetStage() + ColorEnd;
					break;
				case MapType.CHENGBAO:
					text += Color05 + desc.GetStage() + ColorEnd;
					break;
				case MapType.TIANKONG:
					text += Color06 + desc.GetStage() + ColorEnd;
					break;
				default:
					text += desc.GetStage();
					break;
				}
				labInfo.text = text;
			}

			// Any state outside 0 to 3 leaves the icon and state label as the previous call set
			// them.
			if (mission.state == 0)
			{
				spIcon.gameObject.SetActive(false);
				iconLocked.SetActive(true);
				labState.text = Localization.Get(LockKey);
			}
			else if (mission.state == 1)
			{
				iconLocked.SetActive(false);
				spIcon.spriteName = mission.icon;
				spIcon.gameObject.SetActive(true);
				labState.text = Localization.Get(UnLockKey);
			}
			else if (mission.state == 2)
			{
				iconLocked.SetActive(false);
				spIcon.spriteName = mission.icon;
				spIcon.gameObject.SetActive(true);
				// For example, currentStep 2 and maxStep 5 show "(2/5)".
				labState.text = "(" + mission.currentStep + "/" + mission.maxStep + ")";
			}
			else if (mission.state == 3)
			{
				iconLocked.SetActive(false);
				spIcon.spriteName = mission.icon;
				spIcon.gameObject.SetActive(true);
				labState.text = Localization.Get(FinishKey);
			}
		}
	}
}
