/*
 * Floor-transfer menu whose btns and floorNames lists pair up by index. Open shows rootGo and
 * handles each button in turn: if GameController2's data.unlockFloors holds that floor name, the
 * button is resumed and its label shown; otherwise it is paused and its label hidden. A click maps
 * the button back to its floor name and asks GlobalManager.mapMgr to switch maps, then fires
 * onSwitchMapOk or onSwitchMapFailed depending on the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class TransmitMenu : MonoBehaviour {

	public EventDelegate.Callback onSwitchMapOk;
	public EventDelegate.Callback onSwitchMapFailed;
	public EventDelegate.Callback onBack;

	public List<UIButton> btns = new List<UIButton>();
	public List<string> floorNames = new List<string> ();

	public GameObject rootGo;
	public GameObject btnBack;

	GameController2 g2;

	public void Open(bool active)
	{
		this.rootGo.SetActive (active);
		
		// floorNames needs at least as many entries as btns, and g2 is set in Awake, so Open must
		// come after it.
		for (int i = 0, imax = this.btns.Count; i < imax; i++) {
			if(this.g2.data.unlockFloors.Contains(this.floorNames[i])){
				PauseHelper.Resmue(this.btns[i].gameObject);
				
				UILabel lab = this.btns[i].GetComponentInChildren<UILabel>();
				if(lab != null){
					lab.alpha = 1f;
				}
				
			}else{
				PauseHelper.Pause(this.btns[i].gameObject);
				
				UILabel lab = this.btns[i].GetComponentInChildren<UILabel>();
				if(lab != null){
					lab.alpha = 0f;
				}
			}
		}
	}

	void Awake()
	{
		this.g2 = this.GetComponent<GameController2>();

		UIEventListener.Get (this.btnBack).onClick = (go)=>{
			if(this.onBack != null){
				this.onBack();
			}
		};

		for (int i = 0, imax = this.btns.Count; i < imax; i++) {
			UIEventListener.Get(this.btns[i].gameObject).onClick = this.OnClick;
		}
	}

	void OnClick(GameObject go)
	{
		UIButton btn = go.GetComponent<UIButton>();
		// Clicks from objects without a UIButton, or with one that is not in btns, do nothing.
		if(btn != null){
			int index = this.btns.IndexOf(btn);

			if(index >= 0){
				this.SwitchMap(this.floorNames[index]);
			}

		}
	}

	void SwitchMap(string mapName)
	{
		if(GlobalManager.mapMgr.SwitchToMap(mapName)){
			if(this.onSwitchMapOk != null){
				this.onSwitchMapOk();
			}
		}else{
			if(this.onSwitchMapFailed != null){
				this.onSwitchMapFailed();
			}
		}
	}
}
