/*
 * Drives the in-game status panel by copying the hero's stats from GameController2's data into
 * labels, and wires the shop, title, reset, tips, shoe and book buttons to their menus or
 * confirmation tips. Every one of those handlers first ignores the click while g2 is missing or
 * disabled or the mover is moving. It then pauses all six buttons and disables g2 so only the
 * opened menu takes input. The matching close callback resumes the buttons and re-enables g2.
 * Start runs a fader chain that waits for a click on the classic-mode stage description before
 * destroying it.
 */
using UnityEngine;

public class UIRoleStatus : MonoBehaviour {

	public UILabel labLv;
	public UILabel labHp;
	public UILabel labAtk;
	public UILabel labDef;
	public UILabel labExp;
	public UILabel labGlod;
	public UILabel labRedKey;
	public UILabel labBlueKey;
	public UILabel labYellowKey;
	public UILabel labDiamond;
	public UILabel labFloor;
	public UISprite spShoe;
	public UISprite spBook;

	public GameObject btnShoe;
	public GameObject btnBook;
	public GameObject btnShop;
	public GameObject btnTitle;
	public GameObject btnReset;
	public GameObject btnTips;

	public GameObject stageClearPanel;
	public GameObject btnStageClearAccept;

	/// <summary>
	/// UpdatePanel puts these sprite names on spShoe and spBook once the hero owns at least one
	/// shoe or book; nothing here sets the old sprite back.
	/// </summary>
	public string activeShoeSpName;
	public string activeBookSpName;

	/// <summary>
	/// These are filled in Awake by GetComponent, so the matching components must sit on this same
	/// GameObject.
	/// </summary>
	GameController2 g2;
	TransmitMenu tMenu;
	BookMenu bMenu;
	GenericTip tip;
	ClassicTip classicTip;
	ShopMenu2 s2;
	AudioSource audioSource;

	/// <summary>
	/// Clears the clip on the shared BGM AudioSource, found by tag in Start, so it no longer holds
	/// this scene's map music.
	/// </summary>
	void OnDestroy() {
		if(audioSource != null) {
			audioSource.clip = null;
		}
	}

	void Start() {
		// With no GlobalManager, both the fade chain and BGM playback are skipped.
		if(GlobalManager.Instance == null) {
			return;
		}

		GlobalManager.Instance.EnableBGM(GlobalManager.playBgm);
		// EnableClick runs when this fade completes and starts the chain EnableClick, then
		// FadeInAndDestroyDesc, then FadeInEndAndDestroyDesc.
		GlobalManager.Instance.guiFader.Fade(false, 0.3f, EnableClick);
		if(GlobalManager.playBgm) {
			// The AudioSource is looked up once by the "BGM" tag and cached; if no such object
			// exists, music is skipped.
			if(audioSource == null) {
				GameObject bgm = GameObject.FindWithTag("BGM");
				if(bgm != null) {
					audioSource = bgm.GetComponent<AudioSource>();
				}
			}
			if(audioSource != null) {
				audioSource.clip = GlobalManager.loadToPlay.mapBGM;
				// Music plays only when the loaded map supplies a BGM clip.
				if(audioSource.clip != null) {
					audioSource.Play();
				}
			}
		}
	}
	
	void EnableClick() {
		// Each step of the chain defers its work by one frame through YieldOneFrame.
		this.YieldOneFrame(() => {
			// The description's next button calls FadeInAndDestroyDesc, at most once.
			UIStageDescInClassicMode.Instance.EnableClick(FadeInAndDestroyDesc);
		});
	}
	
	void FadeInAndDestroyDesc() {
		this.YieldOneFrame(() => {
			GlobalManager.Instance.guiFader.Fade(true, 0.3f, FadeInEndAndDestroyDesc);
		});
	}

	void FadeInEndAndDestroyDesc() {
		this.YieldOneFrame(() => {
			GlobalManager.Instance.guiFader.Fade(false, 0.3f, null);
			// Destroying the description runs its OnDestroy, which clears its singleton reference.
			Destroy(UIStageDescInClassicMode.Instance.gameObject);
		});
	}

	/// <summary>
	/// ResumeBtns must cover the same six buttons this pauses, or some stay paused after a menu
	/// closes.
	/// </summary>
	void PauseBtns() {
		PauseHelper.Pause(btnShoe);
		PauseHelper.Pause(btnBook);
		PauseHelper.Pause(btnShop);
		PauseHelper.Pause(btnTitle);
		PauseHelper.Pause(btnReset);
		PauseHelper.Pause(btnTips);
	}

	void ResumeBtns() {
		PauseHelper.Resmue(btnShoe);
		PauseHelper.Resmue(btnBook);
		PauseHelper.Resmue(btnShop);
		PauseHelper.Resmue(btnTitle);
		PauseHelper.Resmue(btnReset);
		PauseHelper.Resmue(btnTips);
	}

	void Awake() {
		tip = GetComponent<GenericTip>();
		g2 = GetComponent<GameController2>();
		tMenu = GetComponent<TransmitMenu>();
		bMenu = GetComponent<BookMenu>();
		s2 = GetComponent<ShopMenu2>();
		classicTip = GetComponent<ClassicTip>();

		UIEventListener.Get(btnShop).onClick = delegate(GameObject go) {
			// This guard is what stops a second menu opening while one already has g2 disabled.
			if(g2 == null || g2.enabled == false || GlobalManager.mover.moving) {
				return;
			}

			PauseBtns();
			g2.enabled = false;
			EventDelegate.Callback close = delegate {
				ResumeBtns();
				s2.Open(false);
				g2.enabled = true;
			};
			s2.onBack = close;
			s2.SetType(1);
			s2.Open(true);

		};

		UIEventListener.Get(btnTitle).onClick = delegate(GameObject go) {
			if(g2 == null || g2.enabled == false || GlobalManager.mover.moving) {
				return;
			}

			PauseBtns();
			g2.enabled = false;
			tip.SetType(Localization.Get("k596"), Localization.Get("k613"), GenericTip.TipType.CancelOrAccept);
			tip.onCancel = delegate {
				// Later work waits for onCloseFinished, so the tip finishes closing before input
				// returns or the scene changes.
				tip.Open(false).onCloseFinished = delegate {
					ResumeBtns();
					g2.enabled = true;
				};
			};
			tip.onAccept = delegate {
				tip.Open(false).onCloseFinished = delegate {
					// Accept leaves g2 disabled and the buttons paused, because the main menu
					// scene replaces this one.
					GlobalManager.Instance.guiFader.Fade(true, 0.3f, delegate {
						UILoading.LoadLevel(SceneType.MainMenu);
					});
				};
			};
			tip.Open(true);
		};

		UIEventListener.Get(btnReset).onClick = delegate(GameObject go) {
			if(g2 == null || g2.enabled == false || GlobalManager.mover.moving) {
				return;
			}

			PauseBtns();
			g2.enabled = false;
			tip.SetType(Localization.Get("k596"), Localization.Get("k627"), GenericTip.TipType.CancelOrAccept);
			tip.onCancel = delegate {
				tip.Open(false).onCloseFinished = delegate {
					ResumeBtns();
					g2.enabled = true;
				};
			};
			tip.onAccept = delegate {
				tip.Open(false).onCloseFinished = delegate {
					GlobalManager.Instance.guiFader.Fade(true, 0.3f, delegate {
						// Reset restarts classic mode at UILoading.ClassicPart and sets
						// deleteClassicData before loading.
						GlobalManager.mapIndex = UILoading.ClassicPart;
						UILoading.deleteClassicData = true;
						UILoading.LoadLevel(SceneType.ClassicMode);
					});
				};
			};
			tip.Open(true);
		};

		UIEventListener.Get(btnTips).onClick = delegate(GameObject go) {
			if(g2 == null || g2.enabled == false || GlobalManager.mover.moving) {
				return;
			}

			PauseBtns();
			g2.enabled = false;
			classicTip.onBack = delegate {
				ResumeBtns();
				g2.enabled = true;
				classicTip.Open(false);
			};
			classicTip.Open(true);
		};

		UIEventListener.Get(btnShoe).onClick = delegate(GameObject go) {
			// The shoe menu also needs at least one shoe in g2.data.
			if(g2 == null || g2.data.shoe <= 0 || g2.enabled == false || GlobalManager.mover.moving) {
				return;
			}
			
			PauseBtns();
			g2.enabled = false;
			EventDelegate.Callback close = delegate {
				ResumeBtns();
				tMenu.Open(false);
				g2.enabled = true;
			};
			tMenu.onBack = close;
			// A failed map switch closes the menu the same way Back does.
			tMenu.onSwitchMapFailed = close;
			tMenu.onSwitchMapOk = delegate {
				// After a successful switch, the hero is moved to the new map's born node and
				// lastX, lastY and lastFloor record it, so UpdatePanel shows the new floor.
				NodeData n = GlobalManager.mapMgr.GetBornNode();
				if(n != null) {
					GlobalManager.mover.moveTarget.position = GlobalManager.mapMgr.widgets[n.x, n.y].transform.position;
					g2.data.lastX = n.x;
					g2.data.lastY = n.y;
					g2.data.lastFloor = MapData.current.key;
					UpdatePanel();
				} else {
					// The menu still closes after this warning, but the hero's position is left as
					// it was.
					Debug.LogWarning("[Error] Get Born Node Failed When After Switch Map In Transmit Menu");
				}
				close();
			};
			tMenu.Open(true);
		};

		UIEventListener.Get(btnBook).onClick = delegate(GameObject go) {
			if(g2 == null || g2.data.book <= 0 || g2.enabled == false || GlobalManager.mover.moving) {
				return;
			}

			g2.enabled = false;
			PauseBtns();

			EventDelegate.Callback close = delegate {
				ResumeBtns();
				bMenu.Open(false);
				g2.enabled = true;
			};
			bMenu.onBack = close;
			bMenu.Open(true);
		};

		UIEventListener.Get(btnStageClearAccept).onClick = delegate(GameObject go) {
			UILoading.LoadLevel(SceneType.GameEnd);
			// Turning off the collider stops a second click from requesting another load.
			go.collider.enabled = false;
		};
	}

	public void ShowWinPanel() {
		stageClearPanel.SetActive(true);
	}

	/// <summary>
	/// Copies g2.data into the labels, but diamonds come from the user profile. Nothing happens
	/// while g2 is null. The floor gets an F prefix, so lastFloor 3 shows as "F3".
	/// </summary>
	public void UpdatePanel() {
		if(g2 != null) {
			labHp.text = g2.data.hp.ToString();
			labAtk.text = g2.data.atk.ToString();
			labDef.text = g2.data.def.ToString();
			labExp.text = g2.data.exp.ToString();
			labGlod.text = g2.data.glod.ToString();
			labDiamond.text = UserManager.Instance.profile.diamond.ToString();
			labLv.text = g2.data.lv.ToString();
			labRedKey.text = g2.data.red.ToString();
			labBlueKey.text = g2.data.blue.ToString();
			labYellowKey.text = g2.data.yellow.ToString();
			labFloor.text = "F" + g2.data.lastFloor.ToString();
			if(spShoe.spriteName != activeShoeSpName && g2.data.shoe > 0) {
				spShoe.spriteName = activeShoeSpName;
			}
			if(spBook.spriteName != activeBookSpName && g2.data.book > 0) {
				spBook.spriteName = activeBookSpName;
			}
		}
	}
}
