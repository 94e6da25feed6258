/*
 * Stage select over six buttons described by btnInfos. When the menu opens, a button is unlocked
 * if the user preference keyed by the boss name of the matching MapPart is above 0; each button's
 * sprite and shade are then refreshed, and locked buttons are collected in lockedGo. A click
 * pauses the menu and opens the GenericTip found among the children. A locked stage gets an
 * accept-only message that resumes the menu on close. An unlocked stage gets a confirm whose
 * accept, after the dialog closes, sets the map part to the button's level and asks MainMenu to
 * load it.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageMenu : UIMenu {
	
	[System.Serializable]
	public class BtnInfo{
		public UISprite btn;
		public GameObject shade;
		public int level;
		public string active = string.Empty;
		public string inactive = string.Empty;
		public string title = string.Empty;
		public bool locked = true;
		
		/// <summary>
		/// Unlocking also resumes the button's GameObject; the locked branch only swaps the sprite
		/// and shows the shade.
		/// </summary>
		public void Update()
		{
			if(locked){
				btn.spriteName = inactive;
				shade.SetActive(true);
			}else{
				btn.spriteName = active;
				shade.SetActive(false);
				
				PauseHelper.Resmue(this.btn.gameObject);
			}
		}
	}
	
	public List<BtnInfo> btnInfos = new List<BtnInfo>();
	
	GenericTip genericTip;
	
	Dictionary<GameObject, int> levels = new Dictionary<GameObject, int>();

	Dictionary<GameObject, BtnInfo> infos = new Dictionary<GameObject, BtnInfo>();
	
	protected override void OnAwake ()
	{
		this.openState = OpenState.Closed;
		
		this.genericTip = this.GetComponentInChildren<GenericTip> ();
		
		BtnInfo info = null;
		// Only the first six entries get clicks; Dictionary.Add throws if two entries share a
		// GameObject.
		for(int index=0;index<6;index++){
			info = this.btnInfos[index];
			this.levels.Add (info.btn.gameObject, info.level);
			this.infos.Add (info.btn.gameObject, info);
			
			UIEventListener.Get(info.btn.gameObject).onClick = this.ToLoadLevel;
		}
		
		UIEventListener.Get (this.btnBack).onClick = (go)=>{
			this.OnBack();
		};
	}
	
	protected override void OnOpen ()
	{
		base.OnOpen ();

		this.lockedGo.Clear ();
		List<MapPart> mapPartList = MonoSingleton<GlobalManager>.Instance.mapInfoList;
		for (int i = 0; i < 6; i++) {
			MapPart mp = mapPartList[i];
			string bossName = mp.bossName;
			
			
			if(MonoSingleton<UserManager>.Instance.userPrefs.GetInt(bossName) > 0){
				btnInfos[i].locked = false;
			}else{
				btnInfos[i].locked = true;	
				this.lockedGo.Add (this.btnInfos[i].btn.gameObject);
			}
		}
		// Entries past the sixth keep their previous locked flag, which is true by default.
		int imax = this.btnInfos.Count;
		for (int i = 0; i < imax; i++) {
			this.btnInfos[i].Update();
		}
	}
	
	List<GameObject> lockedGo = new List<GameObject>();
	
	void ToLoadLevel (GameObject go)
	{
		this.OnPause ();
		
		if(this.lockedGo.Contains(go)){
			genericTip.SetType(Localization.Get("k596"), Localization.Get("k614"), GenericTip.TipType.Accept);
			
			
			genericTip.onAccept = ()=>{
				genericTip.Open(false).onCloseFinished = ()=>{
					this.OnResume();
				};
			};
			
			genericTip.Open(true);
			
			return;
		}
		
		genericTip.SetType(Localization.Get(this.infos[go].title), Localization.Get("k612"), GenericTip.TipType.CancelOrAccept);
		
		this.genericTip.onCancel = ()=>{
			genericTip.Open(false).onCloseFinished = this.OnResume;
		};
		
		this.genericTip.onAccept = ()=>{
			genericTip.Open(false).onCloseFinished = ()=>{
				MonoSingleton<GlobalManager>.Instance.SetMapPart(this.levels[go]);
				FindObjectOfType<MainMenu>().LoadToPlayLv();
			};
		};
		
		this.genericTip.Open(true);
	}
}
