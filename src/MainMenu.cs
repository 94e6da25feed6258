/*
 * Runs the main menu: each button is wired to a submenu, a scene load or an external service, and
 * the Glod and diamond labels follow callbacks registered on UserManager. Four submenus are loaded
 * from asset bundles on first use, parented under panelMissionRoot, and destroyed whenever this
 * menu finishes opening or is destroyed. OnAwake pauses the buttons, and the fade-out callback
 * resumes them and starts a coroutine that shows tutorial tips, a comment prompt, the gift menu or
 * a pending jump to the stage menu.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Extension methods that move a GameObject onto UIBehaviour.PausedLayer or ResumeLayer through
/// NGUITools.SetLayer; MainMenu uses them to switch all its buttons at once.
/// </summary>
public static class PauseHelper{
	
	public static void Pause(this GameObject go) {
		NGUITools.SetLayer(go,UIBehaviour.PausedLayer);
	}
	
	public static void Resmue(this GameObject go) {
		NGUITools.SetLayer(go,UIBehaviour.ResumeLayer);
	}
	
}

public class MainMenu : UIMenu {
	public static bool chkVer = false;
	/// <summary>
	/// Static, so the comment prompt in WhenFadeOutEnd shows at most once per run of the app, even
	/// when this menu is rebuilt.
	/// </summary>
	private static bool showedCommentTip;

	public GameObject btnCharacter;
	public GameObject btnStage;
	public GameObject btnMission;
	public GameObject btnShop;
	public GameObject btnGlod;
	public GameObject btnDiamond;
	public GameObject btnXuzhang;
	public GameObject btnJDMS;
	public GameObject btnGameCenter;
	public GameObject btnGM;
	public GameObject btnSetting;
	public GameObject btnHelp;
	public GameObject btnDownload;
	public GameObject btnGiftPack;

	public UILabel labGlod;
	public UILabel labDiamond;

	public EquipmentManager equipmentMgr;
	public RoleManager roleMgr;
	public RolePrefabs roleInRoom;

	public GameObject enterStageTip;
	public GameObject openRoleMenuTip;
	public GameObject panelMissionRoot;

	public const string MissionMenuUrl = "pnlmenumission.unity3d";
	public const string MissionMenuPrefab = "pnlmenumission";

	public const string ItemShopMenuUrl = "pnlitemshop.unity3d";
	public const string ItemShopMenuPrefab = "pnlitemshop";

	public const string GoldShopMenuUrl = "pnlgoldshop.unity3d";
	public const string GoldShopMenuPrefab = "pnlgoldshop";

	public const string DiamondShopMenuUrl = "pnldiamondshop.unity3d";
	public const string DiamondShopMenuPrefab = "pnldiamondshop";

	private MissionMenu missionMenu;
	private ShopMenu itemShop;
	private GlodShop goldShop;
	private DiamondShop diamondShop;

	/// <summary>
	/// Set while the Escape quit prompt is open so later Escape presses in Update don't open it
	/// again; cleared only after a cancelled prompt finishes closing.
	/// </summary>
	private bool showQuitTip;

	private RoleMenu _roleMenu;
	/// <summary>
	/// Each lazy property caches the first match from FindObjectOfType; while none is found it
	/// searches again on every access and returns null.
	/// </summary>
	private RoleMenu roleMenu{
		get{ if(_roleMenu == null){_roleMenu = FindObjectOfType<RoleMenu>();} return _roleMenu; }
	}
	
	private StageMenu _stageMenu;
	private StageMenu stageMenu{
		get{ if(_stageMenu == null){_stageMenu = FindObjectOfType<StageMenu>();} return _stageMenu; }
	}
	
	private UpdateTiper _updateTip;
	private UpdateTiper updateTip{
		get{ if(_updateTip == null){_updateTip = FindObjectOfType<UpdateTiper>();} return _updateTip; }
	}
	
	private SettingMenu _settingMenu;
	private SettingMenu settingMenu{
		get{ if(_settingMenu == null){_settingMenu = FindObjectOfType<SettingMenu>();} return _settingMenu; }
	}

	private HelpMenu _helpMenu;
	private HelpMenu helpMenu{
		get{ if(_helpMenu == null){_helpMenu = FindObjectOfType<HelpMenu>();} return _helpMenu; }
	}

	private GiftPackShop _giftPackShop;
	private GiftPackShop giftPackShop{
		get{ if(_giftPackShop == null){_giftPackShop = FindObjectOfType<GiftPackShop>();} return _giftPackShop; }
	}

	private GiftMenu _giftMenu;
	private GiftMenu giftMenu{
		get{ if(_giftMenu == null){_giftMenu = FindObjectOfType<GiftMenu>();} return _giftMenu; }
	}
	
	private DownloadMenu _downloadMenu;
	private DownloadMenu downloadMenu{
		get{ if(_downloadMenu == null){_downloadMenu = FindObjectOfType<DownloadMenu>();} return _downloadMenu; }
	}

	/// <summary>
	/// Clears the UserManager callbacks and manager references set in OnAwake so they no longer
	/// point at this destroyed menu, then releases any loaded submenus.
	/// </summary>
	private void OnDestroy() {
		var um = UserManager.Instance;
		if(um != null){
			um.onUpdateGlod = null;
			um.onUpdateDiamond = null;
			um.equipMgr = null;
			um.roleMgr = null;
		}
		if(GlobalManager.Instance != null){
			GlobalManager.Instance.rolePrefabsInRoom = null;
		}

		ReleaseMissionMenu();
		ReleaseItemShopMenu();
		ReleaseGoldShopMenu();
		ReleaseDiamondShopMenu();
	}

	/// <summary>
	/// The bundle-loaded submenus are destroyed each time this menu finishes opening, so opening
	/// one of them again loads its bundle anew.
	/// </summary>
	protected override void OnOpenEnd() {
		base.OnOpenEnd();
		ReleaseMissionMenu();
		ReleaseItemShopMenu();
		ReleaseGoldShopMenu();
		ReleaseDiamondShopMenu();
	}

	/// <summary>
	/// Each Release method destroys its submenu, clears the field and calls
	/// Resources.UnloadUnusedAssets; with the field already null it does nothing, so a second call
	/// is harmless.
	/// </summary>
	void ReleaseDiamondShopMenu() {
		if (diamondShop != null) {
			Destroy(diamondShop.gameObject);
			diamondShop = null;
			Resources.UnloadUnusedAssets();
		}
	}

	void ReleaseGoldShopMenu() {
		if (goldShop != null) {
			Destroy(goldShop.gameObject);
			goldShop = null;
			Resources.UnloadUnusedAssets();
		}
	}

	void ReleaseItemShopMenu() {
		if (itemShop != null) {
			Destroy(itemShop.gameObject);
			itemShop = null;
			Resources.UnloadUnusedAssets();
		}
	}

	void ReleaseMissionMenu() {
		if (missionMenu != null) {
			Destroy(missionMenu.gameObject);
			missionMenu = null;
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Forces to item shop menu.
	/// </summary>
	public void ForceToItemShopMenu() {
		// Hands the call to MonoExtend.YieldOneFrame, whose delegate calls the GameObject overload
		// with null; that overload never reads its argument.
		MonoExtend.YieldOneFrame(this,delegate {
			ForceToItemShopMenu(null);
		});
	}
	
	/// <summary>
	/// Forces to gold shop menu.
	/// </summary>
	public void ForceToGoldShopMenu() {
		MonoExtend.YieldOneFrame(this,delegate {
			ForceToGoldShopMenu(null);
		});
	}

	/// <summary>
	/// Forces to diamond shop menu.
	/// </summary>
	public void ForceToDiamondShopMenu() {
		MonoExtend.YieldOneFrame(this,delegate {
			ForceToDiamondShopMenu(null);
		});
	}

	/// <summary>
	/// The signature matches UIEventListener onClick so it can be assigned to btnShop directly.
	/// While UIHolding is active, as it is during a bundle load, the click is ignored, which keeps
	/// a second load from starting; otherwise a loaded menu is reused or the load begins.
	/// </summary>
	public void ForceToItemShopMenu(GameObject go) {
		if (UIHolding.IsActive()) {
			return;
		}
		if (itemShop != null) {
			ToMenu(itemShop); 
		} else {
			StartCoroutine(LoadItemShopMenu());
		}
	}
	
	public void ForceToGoldShopMenu(GameObject go) {
		if (UIHolding.IsActive()) {
			return;
		}
		if (goldShop != null) {
			ToMenu(goldShop); 
		} else {
			StartCoroutine(LoadGoldShopMenu());
		}
	}

	public void ForceToDiamondShopMenu(GameObject go) {
		if (UIHolding.IsActive()) {
			return;
		}
		if (diamondShop != null) {
			ToMenu(diamondShop); 
		} else {
			StartCoroutine(LoadDiamondShopMenu());
		}
	}

	public override void OnPause () {
		btnCharacter.Pause();
		btnStage.Pause();
		btnMission.Pause();
		btnShop.Pause();
		btnGlod.Pause();
		btnDiamond.Pause();
		btnXuzhang.Pause();
		btnJDMS.Pause();
		btnGameCenter.Pause();
		btnGM.Pause();
		btnSetting.Pause();
		btnHelp.Pause();
		btnDownload.Pause();
		btnGiftPack.Pause();
	}

	public override void OnResume () {
		// While a jump to the stage menu is pending the buttons stay paused; WhenFadeOutEnd clears
		// that flag after opening the stage menu.
		if(!BattleManager.openStageMenuInMainMenuScene){
			btnCharacter.Resmue();
			btnStage.Resmue();
			btnMission.Resmue();
			btnShop.Resmue();
			btnGlod.Resmue();
			btnDiamond.Resmue();
			btnXuzhang.Resmue();
			btnJDMS.Resmue();
			btnGameCenter.Resmue();
			btnGM.Resmue();
			btnSetting.Resmue();
			btnHelp.Resmue();
			btnDownload.Resmue();
			btnGiftPack.Resmue();
		}
	}

	/// <summary>
	/// End callback of the fade started in OnAwake: resumes the buttons paused there, then begins
	/// the post-fade sequence.
	/// </summary>
	void FadeOutEnd () {
		OnResume();
		StartCoroutine(WhenFadeOutEnd());
	}

	protected override void OnOpen () {
		base.OnOpen();
		OnResume();
	}

	protected override void OnClose () {
		base.OnClose();
		OnPause();
		// At most one achievement per close: three or more owned roles give nomorealone, exactly
		// two give fighttogether, fewer give none; with 3 roles the else branch is skipped.
		int roleCount = UserManager.Instance.GetRoleOwnNumber();
		if(roleCount > 2){
			UserManager.Instance.GetAchievement(AchievementType.nomorealone);
		}else if(roleCount > 1){
			UserManager.Instance.GetAchievement(AchievementType.fighttogether);
		}
	}

	private IEnumerator ChkMoreAppBtnEnable() {
		// Yielding a plain value waits one frame, so this polls every frame until MoreAppHandler
		// reports its cache ready, then shows btnGM.
		while(!MoreAppHandler.cacheOK){
			yield return 3;
		}
		btnGM.SetActive(true);
	}

	protected override void OnAwake () {
		// Without a GlobalManager the method returns before any button is wired or any callback
		// registered.
		if(GlobalManager.Instance == null){
			Debug.LogWarning(233);
			return;
		}
		// Hands the scene's equipment and role managers to UserManager and calls Hash on each;
		// OnDestroy clears these references.
		if(equipmentMgr != null){
			UserManager.Instance.equipMgr = equipmentMgr;
			UserManager.Instance.equipMgr.Hash();
		}
		if(roleMgr != null){
			UserManager.Instance.roleMgr = roleMgr;
			UserManager.Instance.roleMgr.Hash();
		}
		if(roleInRoom != null){
			GlobalManager.Instance.rolePrefabsInRoom = roleInRoom;
		}
		GlobalManager.Instance.EnableBGM(GlobalManager.playBgm);
		UserManager.Instance.ResetHealth();
		// FadeOutEnd resumes the buttons when the fade ends, so OnPause below keeps them inactive
		// until then.
		GlobalManager.Instance.guiFader.Fade(false,0.3f,FadeOutEnd);
		GlobalManager.Instance.guiFader.content = string.Empty;
		OnPause();
		// Marks this menu current and opened without running an open transition, so the Escape
		// check in Update matches from the first frame.
		current = this;
		openState = OpenState.Opened;
		
		// Both level buttons pick a map part, pause the buttons so no further clicks land, then
		// fade and load the story-mode scene.
		UIEventListener.Get(btnXuzhang).onClick = delegate {
			GlobalManager.Instance.SetMapPart(0);
			OnPause();
			LoadToPlayLv();
		};
		UIEventListener.Get(btnJDMS).onClick = delegate {
			GlobalManager.Instance.SetMapPart(UILoading.ClassicPart);
			OnPause();
			LoadToPlayLv();
		};
		UIEventListener.Get(btnCharacter).onClick = delegate {
			ToMenu(roleMenu);
		};
		UIEventListener.Get(btnStage).onClick = delegate {
			ToMenu(stageMenu);
		};
		UIEventListener.Get(btnMission).onClick = delegate {
			if(UIHolding.IsActive()){
				return;
			}

			if (missionMenu != null) {
				ToMenu(missionMenu);
			} else {
				StartCoroutine(LoadMissionMenu());
			}
		};
		UIEventListener.Get(btnShop).onClick = ForceToItemShopMenu;
		UIEventListener.Get(btnGlod).onClick = ForceToGoldShopMenu;
		UIEventListener.Get(btnDiamond).onClick = ForceToDiamondShopMenu;
		UIEventListener.Get(btnSetting).onClick = delegate {
			ToMenu(settingMenu);
		};
		UIEventListener.Get(btnHelp).onClick = delegate {
			ToMenu(helpMenu);
		};
		UIEventListener.Get(btnDownload).onClick = delegate {
			ToMenu(downloadMenu);
		};
		UIEventListener.Get(btnGiftPack).onClick = delegate {
			ToMenu(giftPackShop);
		};
		
		// Callbacks are registered before the first refresh so later profile changes can update
		// the labels; the two direct calls show the current values at once.
		UserManager.Instance.onUpdateGlod = UpdateGlodLabel;
		UserManager.Instance.onUpdateDiamond = UpdateDiamondLabel;
		
		UpdateGlodLabel();
		UpdateDiamondLabel();
		
		UIEventListener.Get(btnGM).onClick = delegate {
			GlobalManager.Instance.moreAppHandler.ShowMoreApps();
		};
		
		UIEventListener.Get(btnGameCenter).onClick = delegate {
			PlayGameHandler.GetInstance.ShowLeaderboardOrInit();
		};
	}

	IEnumerator LoadItemShopMenu() {
		// Holds the UI until the screen is shown; if the download or bundle fails, the hold is
		// released and no screen opens.
		UIHolding.Open(true);
		WWW www = new WWW(Paths.loadPath + ItemShopMenuUrl);
		yield return www;
		AssetBundle ab = www.assetBundle;
		if(ab == null) {
			www.Dispose();
			UIHolding.Open(false);
			yield break;
		}
		AssetBundleRequest rq = ab.LoadAsync(ItemShopMenuPrefab,typeof(GameObject));
		yield return rq;
		GameObject p = rq.asset as GameObject;
		// Instantiates the prefab under panelMissionRoot; the menu component is read from the new
		// instance, not from the prefab.
		GameObject go = NGUITools.AddChild(panelMissionRoot,p);
		itemShop = go.GetComponent<ShopMenu>();
		p = null;
		// Unload(false) frees the bundle itself but leaves the instantiated menu and the assets it
		// already uses in place.
		ab.Unload(false);
		www.Dispose();
		// Waits a frame so the new menu can initialise before ToMenu switches to it; the hold is
		// released only after that switch.
		yield return 1;		
		ToMenu(itemShop);
		UIHolding.Open(false);
	}
	
	IEnumerator LoadGoldShopMenu() {
		UIHolding.Open(true);
		WWW www = new WWW(Paths.loadPath + GoldShopMenuUrl);
		yield return www;
		AssetBundle ab = www.assetBundle;
		if(ab == null) {
			www.Dispose();
			UIHolding.Open(false);
			yield break;
		}
		AssetBundleRequest rq = ab.LoadAsync(GoldShopMenuPrefab,typeof(GameObject));
		yield return rq;
		GameObject p = rq.asset as GameObject;
		GameObject go = NGUITools.AddChild(panelMissionRoot,p);
		goldShop = go.GetComponent<GlodShop>();
		p = null;
		ab.Unload(false);
		www.Dispose();
		yield return 1;		
		ToMenu(goldShop);
		UIHolding.Open(false);
	}

	IEnumerator LoadDiamondShopMenu() {
		UIHolding.Open(true);
		WWW www = new WWW(Paths.loadPath + DiamondShopMenuUrl);
		yield return www;
		AssetBundle ab = www.assetBundle;
		if(ab == null) {
			www.Dispose();
			UIHolding.Open(false);
			yield break;
		}
		AssetBundleRequest rq = ab.LoadAsync(DiamondShopMenuPrefab,typeof(GameObject));
		yield return rq;
		GameObject p = rq.asset as GameObject;
		GameObject go = NGUITools.AddChild(panelMissionRoot,p);
		diamondShop = go.GetComponent<DiamondShop>();
		p = null;
		ab.Unload(false);
		www.Dispose();
		yield return 1;		
		ToMenu(diamondShop);
		UIHolding.Open(false);
	}

	IEnumerator LoadMissionMenu() {
		// Same sequence as LoadItemShopMenu for the mission bundle; btnMission's handler makes the
		// same UIHolding and reuse checks as the Force methods before starting it.
		UIHolding.Open(true);
		WWW www = new WWW(Paths.loadPath + MissionMenuUrl);
		yield return www;
		AssetBundle ab = www.assetBundle;
		if(ab == null) {
			www.Dispose();
			UIHolding.Open(false);
			yield break;
		}
		AssetBundleRequest rq = ab.LoadAsync(MissionMenuPrefab,typeof(GameObject));
		yield return rq;
		GameObject p = rq.asset as GameObject;
		GameObject go = NGUITools.AddChild(panelMissionRoot,p);
		missionMenu = go.GetComponent<MissionMenu>();
		p = null;
		ab.Unload(false);
		www.Dispose();
		yield return 1;		
		ToMenu(missionMenu);
		UIHolding.Open(false);
	}

	IEnumerator VerCheck () {
		yield return 1;
	}

	IEnumerator MoreAppShowInterstitial(){
		// Shown only in the free version and only if buyAnyThing is 0 or below, with an absent key
		// read as 0; the interstitial follows a one-second wait.
		if(Versions.isFree&&PlayerPrefs.GetInt("buyAnyThing",0) <= 0){
			var app = FindObjectOfType<MoreAppHandler>();
			if(app != null) {
				yield return new WaitForSeconds(1);
				app.ShowInterstitial();
			}
		}
	}

	IEnumerator WhenFadeOutEnd ()
	{
		// Waits a frame, then keeps waiting until UserManager.Instance exists, since every later
		// step reads it.
		yield return 1;

		while(UserManager.Instance == null) {
			yield return 1;
		}

		// When a story-mode reset is needed and this is not the first run, the reset screen opens
		// and the coroutine loops forever on 60-second waits, so nothing below runs.
		if(!UserManager.firstRun && UIForceResetStoryMode.Instance.NeedToReset()){
			UIForceResetStoryMode.Instance.Open();
			while(true){
				yield return new WaitForSeconds(60);
			}
		}

		// GetInt returns 0 for a missing key; only the listed Def values pick a tutorial tip, and
		// any other value takes the default branch.
		int tutorialState = PlayerPrefs.GetInt("MtwyTutorialKey");

		switch (tutorialState) {
		case Def.EnterStage:
		case Def.EnterBattle:
			enterStageTip.SetActive(true);
			break;
		case Def.OpenRoleMenu:
			openRoleMenuTip.SetActive(true);
			break;
		default:
			if (!showedCommentTip) {
				// The prompt needs the DontShowAgain key present with a value of 0 or below, so
				// without the key it never shows; the coroutine then waits each frame until it
				// closes.
				if (PlayerPrefs.HasKey("DontShowAgain") && PlayerPrefs.GetInt("DontShowAgain") <= 0) {
					showedCommentTip = true;
					UIComment.Instance.Open();
					while (UIComment.Instance.IsActive()) {
						yield return 1;
					}
				}
			}
			UserManager.Instance.ResetHealth(0);
			UserManager.Instance.ResetHealth(1);
			UserManager.Instance.ResetHealth(2);
			// The gift menu opens only when it exists in the scene, GiftMenu.getGift1 is false and
			// this is not the free version.
			if(giftMenu != null && !GiftMenu.getGift1 && !Versions.isFree){
				ToMenu(giftMenu);
			}
			StartCoroutine(VerCheck());
			StartCoroutine(ChkMoreAppBtnEnable());
			StartCoroutine(MoreAppShowInterstitial());

			// A pending stage-menu jump is taken once and its flag cleared; in the paid version,
			// when the gift menu has just opened, the switch goes through the gift menu instead of
			// this menu.
			if(BattleManager.openStageMenuInMainMenuScene){
				if(!Versions.isFree){
					if(giftMenu != null && giftMenu.openState == OpenState.Opened){
						giftMenu.ToMenu(stageMenu);
						BattleManager.openStageMenuInMainMenuScene = false;
					}else{
						ToMenu(stageMenu);
						BattleManager.openStageMenuInMainMenuScene = false;
					}	
				}else{
					ToMenu(stageMenu);
					BattleManager.openStageMenuInMainMenuScene = false;
				}
			}
			break;
		}
	}

	public void LoadToPlayLv() {
		GlobalManager.Instance.guiFader.Fade(true,0.3f,delegate {
			UILoading.LoadLevel(SceneType.StoryMode);
		});
	}

	private void UpdateGlodLabel(){
		this.labGlod.text = UserManager.Instance.profile.glod.ToString();
	}
	
	private void UpdateDiamondLabel(){
		this.labDiamond.text = UserManager.Instance.profile.diamond.ToString();
	}

	void Update () {
		var tip = GenericTip.Instance;
		// Escape opens the quit prompt only when this menu is current, a GenericTip exists and no
		// prompt is already showing.
		if (Input.GetKeyDown(KeyCode.Escape) && tip != null && !showQuitTip && (UIMenu.current == this)) {
			showQuitTip = true;
			OnPause();
			// Accepting quits the application; cancelling closes the tip and, once closing
			// finishes, clears showQuitTip and resumes the buttons paused above.
			tip.SetType(Localization.Get("k596"),Localization.Get("k662"),GenericTip.TipType.CancelOrAccept);
			tip.onAccept = delegate {
				Application.Quit();
			};
			tip.onCancel = delegate {
				tip.Open(false).onCloseFinished = delegate {
					showQuitTip = false;
					OnResume();
				};
			};
			tip.Open(true);
		}
	}
	
}
