/*
 * Drives the map-screen HUD. OnAwake wires the toolbar buttons, picks the cloud or plain
 * background and starts the map music. Start fills the hero icon, floor label and stat panel after
 * waiting one frame. The mission panel and the three shop panels are loaded by coroutines from
 * asset bundles into panelMissionRoot the first time they are clicked, and reopened with ToMenu
 * while they exist. OnOpenEnd and OnDestroy destroy them again, so the next click reloads them.
 * Map and battle music share one static AudioSource found by tag, so the static Play methods need
 * no reference to this menu.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Main in-map menu. It shows hero stats and keys, switches map and battle music, and loads the
/// mission and shop panels from asset bundles the first time they are opened.
/// </summary>
public class BaseMenu : UIMenu
{
    /// <summary>
    /// Set in OnAwake before base.OnAwake runs, so the newest BaseMenu replaces an older one;
    /// nothing in this class clears it.
    /// </summary>
    public static BaseMenu Instance = null;
    public MapManager mapMgr;
    public GameObject goInMap;
    public Camera uiCamera;
    public UITexture texBattleBackground;
    public UISprite spRoleIcon;
    public GameObject btnShop;
    public GameObject btnMission;
    public GameObject btnBag;
    public GameObject btnHuiCheng;
    public GameObject btnToOtherFloor;
    public RoleMenu rMenu;
    public GameController gCtrl;
    public GameObject btnRoot;
    public GameObject pnlRole;
    public GameObject pnlMonster;
    public GameObject pnlDengzhu;
    public GameObject pnlYun;
    public CloudInPlay cloud;
    public GameObject pnlBg;
    public UIPanel pnlAboveMapRole;
    public AudioClip battleBGM;
    private GUITexture2D guiFader;
    /// <summary>
    /// Static copy of battleBGM made in OnAwake so that the static PlayBattleBGM can reach it.
    /// OnDestroy nulls it, and after that PlayBattleBGM assigns a null clip and plays nothing.
    /// </summary>
    private static AudioClip _battleBGM;

    // menu
    public GameObject panelMissionRoot;
    /// <summary>
    /// These panel references stay null until their load coroutine finishes. A non-null value means
    /// the panel exists, and a click reopens it with ToMenu instead of loading it again.
    /// </summary>
    private MissionMenu missionMenu;
    private ShopMenu itemShop;
    private GlodShop goldShop;
    private DiamondShop diamondShop;
    private ToOtherFloor toOtherFloorMenu;

    /// <summary>
    /// Clears the background texture and both music references, then destroys whichever sub-panels
    /// are still loaded.
    /// </summary>
    void OnDestroy()
    {
        if (texBattleBackground != null)
        {
            texBattleBackground.mainTexture = null;
        }
        _battleBGM = null;

        battleBGM = null;
        toOtherFloorMenu = null;

        ReleaseMissionMenu();
        ReleaseItemShopMenu();
        ReleaseGoldShopMenu();
        ReleaseDiamondShopMenu();
    }

    /// <summary>
    /// Each time this menu finishes opening, every loaded sub-panel is destroyed, so the next click
    /// on its button downloads the bundle again.
    /// </summary>
    protected override void OnOpenEnd()
    {
        base.OnOpenEnd();

        ReleaseMissionMenu();
        ReleaseItemShopMenu();
        ReleaseGoldShopMenu();
        ReleaseDiamondShopMenu();
    }

    /// <summary>
    /// Each Release method destroys its panel, nulls the field so the next click reloads it, and
    /// asks Unity to unload assets that are no longer referenced. With no panel loaded it does
    /// nothing.
    /// </summary>
    void ReleaseMissionMenu()
    {
        if (missionMenu != null)
        {
            Destroy(missionMenu.gameObject);
            missionMenu = null;
            Resources.UnloadUnusedAssets();
        }
    }

    void ReleaseItemShopMenu()
    {
        if (itemShop != null)
        {
            Destroy(itemShop.gameObject);
            itemShop = null;
            Resources.UnloadUnusedAssets();
        }
    }

    void ReleaseGoldShopMenu()
    {
        if (goldShop != null)
        {
            Destroy(goldShop.gameObject);
            goldShop = null;
            Resources.UnloadUnusedAssets();
        }
    }

    void ReleaseDiamondShopMenu()
    {
        if (diamondShop != null)
        {
            Destroy(diamondShop.gameObject);
            diamondShop = null;
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// The parameterless overloads run the GameObject overload later through
    /// MonoExtend.YieldOneFrame, passing null as the clicked object, which that overload never
    /// reads.
    /// </summary>
    public void ForceToItemShopMenu()
    {
		MonoExtend.YieldOneFrame(this, delegate {
			ForceToItemShopMenu(null);
		});
    }

	public void ForceToGoldShopMenu()
	{
		MonoExtend.YieldOneFrame(this, delegate {
			ForceToGoldShopMenu(null);
		});
	}

	public void ForceToDiamondShopMenu()
	{
		MonoExtend.YieldOneFrame(this, delegate {
			ForceToDiamondShopMenu(null);
		});
	}

	/// <summary>
	/// Returns at once while UIHolding reports active. The load coroutines keep UIHolding open
	/// while they run, so a click during a download is ignored. Otherwise it reopens the loaded
	/// panel or starts loading it.
	/// </summary>
	public void ForceToItemShopMenu(GameObject go) 
	{
		if (UIHolding.IsActive())
		{
			return;
		}

		if (itemShop != null)
		{
			ToMenu(itemShop);
		}
		else
		{
			StartCoroutine(LoadItemShopMenu());
		}
    }

    /// <summary>
    /// Same flow as the item shop, for the GlodShop panel and its bundle.
    /// </summary>
    public void ForceToGoldShopMenu(GameObject go) 
    {
		if (UIHolding.IsActive())
		{
			return;
		}

		if (goldShop != null)
		{
			ToMenu(goldShop);
		}
		else
		{
			StartCoroutine(LoadGoldShopMenu());
		}
	}

    public void ForceToDiamondShopMenu(GameObject go)
    {
		if (UIHolding.IsActive())
		{
			return;
		}

		if (diamondShop != null)
		{
			ToMenu(diamondShop);
		}
		else
		{
			StartCoroutine(LoadDiamondShopMenu());
		}
    }

    /// <summary>
    /// Instance and toOtherFloorMenu are set before the GlobalManager check, so they exist even
    /// when the method returns early. Without a GlobalManager no buttons are wired, no music starts
    /// and the background is left as it is.
    /// </summary>
    protected override void OnAwake()
    {
        Instance = this;

        toOtherFloorMenu = FindObjectOfType<ToOtherFloor>();

        base.OnAwake();

        if (MonoSingleton<GlobalManager>.Instance == null)
        {
            return;
        }

        
        guiFader = MonoSingleton<GlobalManager>.Instance.guiFader;

        MonoSingleton<GlobalManager>.Instance.EnableBGM(GlobalManager.playBgm);

        _battleBGM = battleBGM;
       
        // activeCould from the current map part picks the scenery. True shows the cloud panel and
        // enables CloudInPlay, and hides pnlBg when it is assigned; false does the reverse.
        var mp  = MonoSingleton<GlobalManager>.Instance.GetMapPart();
        pnlYun.SetActive(mp.activeCould);
        cloud.enabled = mp.activeCould;

        if (pnlBg != null)
        {
            pnlBg.SetActive(!mp.activeCould);
        }

        PlayBGMInMap();
        UIMenu.current = this;
        UIEventListener.Get(btnShop).onClick = ForceToItemShopMenu;
        UIEventListener.Get(btnMission).onClick = (GameObject go) => {
			if (UIHolding.IsActive())
			{
				return;
			}

            if (missionMenu != null)
            {
                ToMenu(missionMenu);
            }
            else
            {
                StartCoroutine(LoadMissionMenu());
            }
        };
        UIEventListener.Get(btnBag).onClick = (GameObject go) => {
            ToMenu(rMenu);
        };
        // Pauses this menu before opening the confirm tip. Accept leads to LoadToMainMenu. Cancel
        // sets onCloseFinished to OnResume before closing the tip, so the menu resumes only after
        // the tip has finished closing.
        UIEventListener.Get(btnHuiCheng).onClick = (GameObject go) =>
        {
            MonoSingleton<GenericTip>.Instance.SetType(                    
                Localization.Get("k596"),
                Localization.Get("k613"),
                GenericTip.TipType.CancelOrAccept
            );

            MonoSingleton<GenericTip>.Instance.onAccept = LoadToMainMenu;
            MonoSingleton<GenericTip>.Instance.onCancel = delegate {
                MonoSingleton<GenericTip>.Instance.onCloseFinished = OnResume;
                MonoSingleton<GenericTip>.Instance.Open(false);
            };

            OnPause();
            MonoSingleton<GenericTip>.Instance.Open(true);
        };
        if (btnToOtherFloor != null)
        {
            UIEventListener.Get(btnToOtherFloor).onClick = (go) => {
                // Ignored when the scene has no ToOtherFloor or while GlobalManager.mover is still
                // moving.
                if (toOtherFloorMenu == null || GlobalManager.mover.moving)
                {
                    return;
                }
                ToMenu(toOtherFloorMenu);
            };
        }

        texBattleBackground.mainTexture = GlobalManager.loadToPlay.battleBg;
        uiCamera.backgroundColor = MonoSingleton<GlobalManager>.Instance.GetMapPart().bgColor;
        // Every finished map switch refreshes the floor label.
        mapMgr.onSwitchMapFinished = UpdateFloorLab;
    }

    /// <summary>
    /// Shows the holding overlay, downloads the bundle, instantiates the prefab under
    /// panelMissionRoot, then calls Unload(false). That frees the bundle but keeps the object that
    /// was just made. The extra frame lets the new panel initialise before ToMenu. Without a
    /// bundle the overlay is closed and no panel opens.
    /// </summary>
    IEnumerator LoadMissionMenu()
    {
        UIHolding.Open(true);
        WWW www = new WWW(Paths.loadPath + "pnlmenumission.unity3d");
        yield return www;
        AssetBundle ab = www.assetBundle;
        if (ab == null)
        {
            www.Dispose();
            UIHolding.Open(false);
            yield break;
        }
        AssetBundleRequest rq = ab.LoadAsync("pnlmenumission", typeof(GameObject));
        yield return rq;
        GameObject p = rq.asset as GameObject;
        GameObject go = NGUITools.AddChild(panelMissionRoot, p);
        missionMenu = go.GetComponent<MissionMenu>();
        p = null;
        ab.Unload(false);
        www.Dispose();
        yield return 1;
        ToMenu(missionMenu);
        UIHolding.Open(false);
    }

    /// <summary>
    /// Same steps as LoadMissionMenu, using the item shop bundle and a ShopMenu component; the shop
    /// is also parented under panelMissionRoot.
    /// </summary>
    IEnumerator LoadItemShopMenu()
    {
        UIHolding.Open(true);
        WWW www = new WWW(Paths.loadPath + "pnlitemshop.unity3d");
        yield return www;
        AssetBundle ab = www.assetBundle;
        if (ab == null)
        {
            www.Dispose();
            UIHolding.Open(false);
            yield break;
        }
        AssetBundleRequest rq = ab.LoadAsync("pnlitemshop", typeof(GameObject));
        yield return rq;
        GameObject p = rq.asset as GameObject;
        GameObject go = NGUITools.AddChild(panelMissionRoot, p);
        itemShop = go.GetComponent<ShopMenu>();
        p = null;
        ab.Unload(false);
        www.Dispose();
        yield return 1;
        ToMenu(itemShop);
        UIHolding.Open(false);
    }

    IEnumerator LoadGoldShopMenu()
    {
        UIHolding.Open(true);
        WWW www = new WWW(Paths.loadPath + "pnlgoldshop.unity3d");
        yield return www;
        AssetBundle ab = www.assetBundle;
        if (ab == null)
        {
            www.Dispose();
            UIHolding.Open(false);
            yield break;
        }
        AssetBundleRequest rq = ab.LoadAsync("pnlgoldshop", typeof(GameObject));
        yield return rq;
        GameObject p = rq.asset as GameObject;
        GameObject go = NGUITools.AddChild(panelMissionRoot, p);
        goldShop = go.GetComponent<GlodShop>();
        p = null;
        ab.Unload(false);
        www.Dispose();
        yield return 1;
        ToMenu(goldShop);
        UIHolding.Open(false);
    }

    IEnumerator LoadDiamondShopMenu()
    {
        UIHolding.Open(true);
        WWW www = new WWW(Paths.loadPath + "pnldiamondshop.unity3d");
        yield return www;
        AssetBundle ab = www.assetBundle;
        if (ab == null)
        {
            www.Dispose();
            UIHolding.Open(false);
            yield break;
        }
        AssetBundleRequest rq = ab.LoadAsync("pnldiamondshop", typeof(GameObject));
        yield return rq;
        GameObject p = rq.asset as GameObject;
        GameObject go = NGUITools.AddChild(panelMissionRoot, p);
        diamondShop = go.GetComponent<DiamondShop>();
        p = null;
        ab.Unload(false);
        www.Dispose();
        yield return 1;
        ToMenu(diamondShop);
        UIHolding.Open(false);
    }

    /// <summary>
    /// Unity treats a yielded plain number as a one-frame wait, so this resumes on the next frame.
    /// Without a UserManager the icon, floor label and stats stay unset.
    /// </summary>
    IEnumerator Start()
    {
        yield return 2;
        if (MonoSingleton<UserManager>.Instance != null)
        {
            Role r = MonoSingleton<UserManager>.Instance.GetRoleInDB();
            spRoleIcon.atlas = r.iconAtlas;
            spRoleIcon.spriteName = r.icon;
            UpdateFloorLab();
            UpdateRolePanel();
        }
    }

    /// <summary>
    /// Waits through MonoExtend.YieldOneFrame, fades out with guiFader over 0.3 seconds, and only
    /// then loads the main menu scene. guiFader is set only when a GlobalManager existed in
    /// OnAwake.
    /// </summary>
    public void LoadToMainMenu()
    {
        MonoExtend.YieldOneFrame(this, delegate {
            guiFader.Fade(true, 0.3f, () =>
            {
                UILoading.LoadLevel(SceneType.MainMenu);
            });
        });
    }

    /// <summary>
    /// Shared across instances and scenes. A destroyed Unity object compares equal to null, so
    /// GetAudioSource searches for the BGM-tagged object again once the old one is gone.
    /// </summary>
    static AudioSource audioSource;
    /// <summary>
    /// Leaves audioSource null when no object carries the BGM tag or that object has no
    /// AudioSource; both Play methods then do nothing.
    /// </summary>
    static void GetAudioSource()
    {
        if (audioSource == null)
        {
            GameObject go = GameObject.FindWithTag("BGM");
            if (go != null)
            {
                audioSource = go.GetComponent<AudioSource>();
            }
        }
    }

    public static void PlayBGMInMap()
    {
        GetAudioSource();
        if (audioSource != null)
        {
            // The clip is assigned even when it is null, so a map without mapBGM still replaces
            // the previous clip, and Play is skipped.
            audioSource.clip = GlobalManager.loadToPlay.mapBGM;
            if (audioSource.clip != null)
            {
                audioSource.Play();
            }
        }
    }

    public static void PlayBattleBGM()
    {
        GetAudioSource();
        if (audioSource != null)
        {
            audioSource.clip = _battleBGM;
            if (audioSource.clip != null)
            {
                audioSource.Play();
            }
        }
    }

    /// <summary>
    /// Pausing disables the GameController and hides pnlRole. OnResume re-enables both and redraws
    /// the stats.
    /// </summary>
    public override void OnPause()
    {
        base.OnPause();
        gCtrl.enabled = false;
        pnlRole.SetActive(false);
    }

    public override void OnResume()
    {
        base.OnResume();
        gCtrl.enabled = true;
        pnlRole.SetActive(true);
        UpdateRolePanel();
    }

    /// <summary>
    /// The sorting orders 0 and -1 are the same values OnOpen and OnClose give this panel.
    /// </summary>
    public void SetBtnsActive(bool active)
    {
        btnRoot.SetActive(active);
        if (pnlAboveMapRole != null)
        {
            pnlAboveMapRole.sortingOrder = active ? 0 : -1;
        }
    }

    protected override void OnOpen()
    {
        pnlRole.SetActive(true);
        pnlMonster.SetActive(true);
        pnlDengzhu.SetActive(true);
        base.OnOpen();
        gCtrl.enabled = true;
        UpdateRolePanel();
        if (pnlAboveMapRole != null)
        {
            pnlAboveMapRole.sortingOrder = 0;
        }
    }

    protected override void OnClose()
    {
        pnlRole.SetActive(false);
        pnlMonster.SetActive(false);
        pnlDengzhu.SetActive(false);
        base.OnClose();
        gCtrl.enabled = false;
        if (pnlAboveMapRole != null)
        {
            pnlAboveMapRole.sortingOrder = -1;
        }
    }

    public UILabel labBlue; 
    public UILabel labYellow; 
    public UILabel labRed; 
    public UILabel labLevel;
    public UILabel labHealth;
    public UILabel labDamage;
    public UILabel labDefence;
    public UILabel labFloor;
    public UISprite spHealth;
    public UISprite spExp;

    /// <summary>
    /// Example: map name 3 gives F3. An empty or null name keeps the old text.
    /// </summary>
    void UpdateFloorLab()
    {
        string curMapName = MapManager.GetCurrentMapName();
        if (!string.IsNullOrEmpty(curMapName))
        {
            labFloor.text = "F" + curMapName;
        }
    }

    /// <summary>
    /// Does nothing without a UserManager. The three Update calls, two of them with 0, run before
    /// the getters read the values shown below.
    /// </summary>
    public void UpdateRolePanel()
    {
        UserManager uMgr = MonoSingleton<UserManager>.Instance;
        if (uMgr == null)
        {
            return;
        }

        uMgr.UpdateRoleDamageAndDefence();
        uMgr.UpdateExp(0);
        uMgr.UpdateHealth(0);

        int curHealth = uMgr.GetHealth();
        int maxHealth = uMgr.GetMaxHealth();
        int lv = uMgr.GetLv();
        int damage = uMgr.GetDamage();
        int defence = uMgr.GetDefence();
        int exp = uMgr.GetExp();
        int expInDB = uMgr.GetExpInDB();

        // Item ids 1, 2 and 3 are the blue, yellow and red keys. Passing 0 reads the count
        // without changing it.
        int blueKeys = uMgr.itemMgr.UpdateItemNumber(Def.LanYaoShi, 0);
        int yellowKeys = uMgr.itemMgr.UpdateItemNumber(Def.HuangYaoShi, 0);
        int redKeys = uMgr.itemMgr.UpdateItemNumber(Def.HongYaoShi, 0);

        labLevel.text = "Lv " + lv;
        labHealth.text = curHealth + "/" + maxHealth;
        labDamage.text = damage.ToString();
        labDefence.text = defence.ToString();
        
        labBlue.text = blueKeys.ToString();
        labYellow.text = yellowKeys.ToString();
        labRed.text = redKeys.ToString();

        // Health fill is current over max with no clamp, so 30/120 gives 0.25. Experience is
        // clamped, so 150 of 100 shows a full bar of 1.
        spHealth.fillAmount = 1f * curHealth / maxHealth;
        spExp.fillAmount = Mathf.Clamp(1f * exp / expInDB, 0, 1);
    }
}
