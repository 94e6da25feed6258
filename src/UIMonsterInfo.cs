using UnityEngine;

/// <summary>
/// One entry of the classic monster book: a copy of the monster as it stands on the map, its name
/// and stats, and the HP the hero would lose fighting it (the player strikes first; "???" when the
/// hero cannot hurt it). Null arguments blank the entry.
/// </summary>
public class UIMonsterInfo : MonoBehaviour
{
	public GameObject iconRoot;
	public UILabel labName;
	public UILabel labInfo;

	GameObject icon;

	public void UpdatePanel(Role role, ClassicModeData data, GameObject go)
	{
		if (icon != null)
		{
			Destroy(icon);
		}
		icon = go != null ? NGUITools.AddChild(iconRoot, go) : null;
		if (role == null || data == null)
		{
			labName.text = string.Empty;
			labInfo.text = string.Empty;
			return;
		}
		RoleProfile rp = role.profileList[0];
		int hit = data.atk - rp.defence;
		// The monster strikes once after each of the hero's blows but the last.
		string loss = hit > 0 ? (Mathf.Max(0, rp.damage - data.def) * ((rp.health - 1) / hit)).ToString() : "???";
		labName.text = Localization.Get(role.nameKey);
		labInfo.text = rp.GetMonsterInfo() + "\nGOLD " + rp.buy + "  EXP " + rp.experience + "\nHP -" + loss;
	}
}
