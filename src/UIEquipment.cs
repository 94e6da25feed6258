/*
 * Shows one equipment slot with an icon, a level label and an optional equipped marker. Awake
 * remembers the icon's starting atlas and sprite so that UpdatePanel can put them back for an
 * empty slot. A null equip shows that empty slot and hides the level label and marker.
 */
using UnityEngine;

public class UIEquipment : MonoBehaviour {
	public GameObject labEquiped;
	public UILabel labLv;
	public UISprite spIcon;

	private UIAtlas defaultAtlas;
	private string defaultSpName;

	void Awake(){
		defaultAtlas = spIcon.atlas;
		defaultSpName = spIcon.spriteName;
	}

	void OnDestroy(){
		defaultAtlas = null;
		labLv = null;
		spIcon = null;
		labEquiped = null;
	}

	/// <summary>
	/// Gives the icon, every child widget, the root widget and any BoxCollider the same square
	/// size. The collider gets zero depth.
	/// </summary>
	public void SetSize(int size){
		spIcon.width = size;
		spIcon.height = size;
		var widgets = GetComponentsInChildren<UIWidget>();
		for(int i = 0, imax = widgets.Length; i < imax; ++i){
			widgets[i].width = size;
			widgets[i].height = size;
		}
		var widget = GetComponent<UIWidget>();
		widget.width = size;
		widget.height = size;
		var collider = GetComponent<BoxCollider>();
		if(collider != null)
			collider.size = new Vector3(size, size, 0f);
	}

	public void UpdatePanel(Equipment equip, int lv, bool isEquiped){
		if(equip == null){
			spIcon.atlas = defaultAtlas;
			spIcon.spriteName = defaultSpName;

			labLv.gameObject.SetActive(false);
			if(labEquiped != null) labEquiped.SetActive(false);
		}else{
			spIcon.atlas = equip.atlas;
			spIcon.spriteName = equip.icon;
			labLv.text = "Lv" + lv.ToString();
			labLv.gameObject.SetActive(true);
			if(labEquiped != null) labEquiped.SetActive(isEquiped);
		}
	}
}
