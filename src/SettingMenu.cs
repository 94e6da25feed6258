/*
 * Settings menu that copies the global sound flags and the current language into its toggles when
 * opened, and puts two reset actions behind a confirm dialog. Each reset handler finds the
 * GenericTip on the same GameObject on first use, pauses the menu and opens the dialog. Cancelling
 * closes the dialog and resumes the menu once the close finishes. The story reset deletes a fixed
 * set of save files, resets role levels and door keys, and sets the static
 * DoNotSaveMissionsAndUserPrefs flag. It then turns the dialog into a single accept button that
 * quits the application. The classic reset calls UILoading.DeleteClassicData, shows a tip and
 * resumes the menu.
 */
using UnityEngine;

public class SettingMenu : UIMenu {

	public GameObject btnResetData;//reset savedata
	public GameObject btnResetMLZT;//重制明灵之塔打开钥匙
	GenericTip genericTip;
	public UIToggle togBgm;
	public UIToggle togFx;
	public UIToggle togCn;
	public UIToggle togEn;
	/// <summary>
	/// Static, so once the story reset sets it, it stays true for every instance for the rest of
	/// the process; no shown code sets it back to false.
	/// </summary>
	public static bool DoNotSaveMissionsAndUserPrefs = false;
	
	protected override void OnAwake ()
	{
		base.OnAwake ();
		this.openState = OpenState.Closed;
		
		UIEventListener.Get(this.btnResetData).onClick = ClickResetClassicMode;
		UIEventListener.Get (this.btnResetMLZT).onClick = ClickResetStoryMode;
	}

	protected override void OnOpen (){
		base.OnOpen ();

		this.YieldFrames (2, ()=>{
			// The toggles are inverted: a checked toggle means that sound is off.
			this.togBgm.value = !GlobalManager.playBgm;
			this.togFx.value = !GlobalManager.playFxSound;
		});

		// Any language other than exactly "Chinese" selects the English toggle.
		if(Localization.language == "Chinese"){
			this.togCn.value = true;
			this.togEn.value = false;
		}else{
			this.togCn.value = false;
			this.togEn.value = true;
		}
	}
	
	void ClickResetStoryMode (GameObject go)
	{
		if(genericTip == null){
			genericTip = this.GetComponent<GenericTip>();
		}
		
		if(genericTip == null)return;
		
		genericTip.SetType (Localization.Get ("k596"), Localization.Get("k657"), GenericTip.TipType.CancelOrAccept);
		
		genericTip.onCancel = ()=>{
			genericTip.Open(false).onCloseFinished = this.OnResume;
		};
		
		genericTip.onAccept = ()=>{

			string[] files = new string[]{
				Paths.savePath + "Save/Map_xuzhang.unity3d",
				Paths.savePath + "Save/Map_dilao.unity3d",
				Paths.savePath + "Save/Map_huoshan.unity3d",
				Paths.savePath + "Save/Map_xuedi.unity3d",
				Paths.savePath + "Save/Map_shenlin.unity3d",
				Paths.savePath + "Save/Map_chengbao.unity3d",
				Paths.savePath + "Save/Map_tiankong.unity3d",
				Paths.savePath + "Save/Missions/mission.unity3d",
				Paths.savePath + "Save/Preferences/user.unity3d",
			};
			string file = string.Empty;
			for (int i = 0, imax = files.Length; i < imax; i++) {
				file = files[i];
				if(System.IO.File.Exists(file)){
					System.IO.File.Delete(file);
				}
			}
			
			MonoSingleton<UserManager>.Instance.profile.ResetAllRoleLV();
			MonoSingleton<UserManager>.Instance.itemMgr.ResetDoorKeyNumber();
			
			SettingMenu.DoNotSaveMissionsAndUserPrefs = true;
			
			// The dialog is not closed here; its text and buttons change in place and the new
			// onAccept quits, so the menu is never resumed after a story reset.
			genericTip.SetType(Localization.Get("k596"), Localization.Get("k658"), GenericTip.TipType.Accept);
			
			genericTip.onAccept = ()=>{
				Application.Quit();
			};
		};
		
		this.OnPause ();
		
		genericTip.Open (true);
	}
	
	void ClickResetClassicMode (GameObject go)
	{
		if(genericTip == null){
			genericTip = this.GetComponent<GenericTip>();
		}
		
		if(genericTip == null)return;
		
		genericTip.SetType (Localization.Get ("k596"), Localization.Get("k627"), GenericTip.TipType.CancelOrAccept);
		
		genericTip.onCancel = ()=>{
			genericTip.Open(false).onCloseFinished = this.OnResume;
		};
		
		genericTip.onAccept = ()=>{
			UILoading.DeleteClassicData();
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k628"), Color.yellow);
			genericTip.Open(false).onCloseFinished = this.OnResume;
		};
		
		this.OnPause ();
		
		genericTip.Open (true);
	}
}
