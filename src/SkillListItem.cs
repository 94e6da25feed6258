/*
 * One row of the skill list: it shows an icon, an upgrade cost and a level label, switches between
 * the max-level and upgradable views, and wires clicks and presses to callbacks handed in by the
 * owning list.
 */
using UnityEngine;

public class SkillListItem : MonoBehaviour {

	public Transform pivot;
	public GameObject btnAddition;
	public GameObject btnTip;
	public UISprite spIcon;
	public UILabel labGlod;
	public UILabel labLvInfo;

	public GameObject maxGo;
	public GameObject noMaxGo;

	public void SetUpState(bool fullLv)
	{
		this.maxGo.SetActive (fullLv);
		this.noMaxGo.SetActive (!fullLv);
	}

	public void SetUpLvInfo(int from)
	{
		// E.g. from = 3 shows "Lv3 to Lv4".
		this.labLvInfo.text = "Lv"+from+" to Lv"+(from+1);
	}
	
	public void SetUpGlod(int glod)
	{
		this.labGlod.text = glod.ToString();
	}
	
	public void SetUpIcon(string spName)
	{
		this.spIcon.spriteName = spName;
	}
	
	public void SetUpAdditionEvent(UIEventListener.VoidDelegate callback)
	{
		UIEventListener.Get(this.btnAddition).onClick = callback;
	}
	
	public void SetUpTipEvent(UIEventListener.BoolDelegate callback)
	{
		// Uses onPress, so the callback runs on both press and release, with the pressed flag
		// telling them apart.
		UIEventListener.Get(this.btnTip).onPress = callback;
	}
	
	public void SetUpIconEvent(UIEventListener.VoidDelegate callback)
	{
		UIEventListener.Get(this.spIcon.gameObject).onClick = callback;
	}
}
