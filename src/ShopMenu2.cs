/*
 * Keeps one panel in the shops list active at a time, shows or hides rootGo, and forwards
 * back-button clicks to onBack.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopMenu2 : MonoBehaviour {

	public EventDelegate.Callback onBack;

	public List<GameObject> shops = new List<GameObject>();
	public GameObject rootGo;
	public GameObject btnBack;

	/// <summary>
	/// Starts at 0, so shops[0] is taken to be the active panel at first and SetType(0) then does
	/// nothing.
	/// </summary>
	int lastShop;

	void Awake()
	{
		UIEventListener.Get (this.btnBack).onClick = (go)=>{
			if(this.onBack != null){
				this.onBack();
			}
		};
	}

	public void SetType(int index)
	{
		if(index != lastShop){
			this.shops[lastShop].SetActive(false);
			this.shops[index].SetActive(true);
			
			lastShop = index;
		}
	}

	public void Open(bool active)
	{
		this.rootGo.SetActive(active);
	}
}
