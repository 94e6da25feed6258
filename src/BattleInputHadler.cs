/*
 * Runs the three kinds of skill input in a battle and reports when each one ends. For Type1 it
 * spawns PowerBtn objects under area transforms and tracks each through the active, clicked and
 * missed lists using static callbacks that Awake registers; when the last button is deleted it
 * adds the summed bonus to the power bar. Type2 and Type3 hand off to the swipe and gesture
 * handlers, which call back with a swipe count, a drawing time or a time-up, and these become a
 * damage scale. Every path ends in HandleInputEnd, which raises handleInputEnd and sets finished.
 * HandleInput must set iType before any callback arrives, because iType picks the ending path.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleInputHadler : MonoBehaviour {

	public GameObject btnPrefab;
	public float radius = 90;
	/// <summary>
	/// Indexed by btn.state when a clicked button is deleted, so a state outside 0 to 2 would
	/// throw.
	/// </summary>
	public int[] up = new int[3];
	/// <summary>
	/// Spawn parents: the random path takes up to six distinct entries and the tutorial uses index
	/// 6, so at least seven are needed; area[0]'s scale sizes the jitter.
	/// </summary>
	public List<Transform> area = new List<Transform>();
	public UILabel labType3Tips;

    public GameObject tutorial1;
    public GameObject tutorial2;
    public GameObject tutorial3;
    public GameObject tutorial4;
    public GameObject tutorial5;
    public GameObject tutorial6;

    public GameObject click1;
    public GameObject click2;
    public GameObject click3;
    public GameObject click4;
    public GameObject click5;
    public GameObject click6;

    public SetPosition setPosition1;
    public SetPosition setPosition2;

    public Transform target1;
    public Transform target2;

	/// <summary>
	/// Working copy that GenerateBtns() empties as it picks, so area itself is never changed.
	/// </summary>
	List<Transform> tempArea = new List<Transform>();
	UIPowerBar _powerbar;
	BattleMenu _battleMenu;
	SkillGesturesHandler _gesturesHandler;
	SkillSwipeHandler _swipeHandler;
	TimeBar _timeBar;
	List<PowerBtn> activeBtns = new List<PowerBtn>();
	List<PowerBtn> clickedBtns = new List<PowerBtn>();
	List<PowerBtn> missedBtns = new List<PowerBtn>();

	/// <summary>
	/// Template name chosen per role in Awake; it stays empty when there is no UserManager, so no
	/// drawn gesture can match and no tip is shown.
	/// </summary>
	string gestures = string.Empty;

	#region Static Fields
	/// <summary>
	/// Raised once per finished input, from HandleInputEnd or from ForceCancelInput(true).
	/// </summary>
	public static System.Action<BattleInputHadler> handleInputEnd;
	#endregion
	#region Static Properties
	/// <summary>
	/// Set by any Type1 click and reset at each HandleInput.
	/// </summary>
	public static bool inputed { get; private set; }
	public static BattleInputHadler Instance { get; private set; }
	public static float type3DmgScale { get; private set; }
	public static float type2DmgScale { get; private set; }
	#endregion
	#region Properties

	/// <summary>
	/// Only Type1 fills these lists, so this is false during swipe and gesture input.
	/// </summary>
	public bool cancelAble {
		get {
			return activeBtns.Count != 0 || clickedBtns.Count != 0 || missedBtns.Count != 0;
		}
	}

	public InputType iType { get; private set; }

	public int powerUp { get; private set; }

	public bool finished { get; private set; }

	/// <summary>
	/// Lazy lookup; while no UIPowerBar exists, FindObjectOfType runs again on every access.
	/// </summary>
	UIPowerBar powerbar {
		get {
			if (_powerbar == null) {
				_powerbar = FindObjectOfType<UIPowerBar>();
			}
			return _powerbar;
		}
	}

	BattleMenu battleMenu {
		get {
			if (_battleMenu == null) {
				_battleMenu = FindObjectOfType<BattleMenu>();
			}
			return _battleMenu;
		}
	}

	SkillGesturesHandler gesturesHandler {
		get {
			if (_gesturesHandler == null) {
				_gesturesHandler = FindObjectOfType<SkillGesturesHandler>();
			}
			return _gesturesHandler;
		}
	}

	SkillSwipeHandler swipeHandler {
		get {
			if (_swipeHandler == null) {
				_swipeHandler = FindObjectOfType<SkillSwipeHandler>();
			}
			return _swipeHandler;
		}
	}

	TimeBar timeBar {
		get {
			if (_timeBar == null) {
				_timeBar = FindObjectOfType<TimeBar>();
			}
			return _timeBar;
		}
	}
	#endregion
	#region Enum
	public enum InputType {
		Type1,
		Type2,
		Type3,
	}
	#endregion

	/// <summary>
	/// The callbacks are static, so whichever instance wakes last gets them all. With no
	/// UserManager the method returns before the gesture choice and the tutorial click handlers are
	/// set.
	/// </summary>
	void Awake() {
		Instance = this;
		finished = true;
		SkillGesturesHandler.drawGesture = CheckResult;
		SkillGesturesHandler.drawGestureTimeUp = Type3InputTimeUp;
		SkillGesturesHandler.forceEndDrawGesture = SetDmgScaleAndEndInput;

		SkillSwipeHandler.swipeTimeUp = Type2InputTimeUp;

		PowerBtn.onClick = OnClickBtn;
		PowerBtn.onMissClick = OnMissBtn;
		PowerBtn.onDelete = OnDeleteBtn;

		if (UserManager.Instance == null) return;

		int currentRole = UserManager.Instance.profile.currentRole;
		if (currentRole == (int)RoleProfile.RoleName.Miller){
			gestures = "Circle";
		}else if (currentRole == (int)RoleProfile.RoleName.Bonita){
			gestures = "Triangle";
		}else{
			gestures = "Square";
		}

		// Each tutorial overlay freezes the game with timeScale 0; its click handler restores 1
		// before doing anything else.
		UIEventListener.Get(click1).onClick = delegate(GameObject go){
			tutorial1.SetActive(false);
			Time.timeScale = 1;
		};

		UIEventListener.Get(click2).onClick = delegate(GameObject go){
			tutorial2.SetActive(false);
			Time.timeScale = 1;
			PlayerPrefs.SetInt("TutorialSK1OK", 1);
			battleMenu.ClickSkBtn(0);
		};

		// The swipe handler is paused while tutorial4 is shown, and click4 unpauses it.
		UIEventListener.Get(click3).onClick = delegate(GameObject go){
			tutorial3.SetActive(false);
			Time.timeScale = 1;
			battleMenu.ClickSkBtn(1);
			StartCoroutine(OpenTutorial4());
			swipeHandler.SetPause(true);
		};

		UIEventListener.Get(click4).onClick = delegate(GameObject go){
			tutorial4.SetActive(false);
			Time.timeScale = 1;
			PlayerPrefs.SetInt("TutorialSK2OK", 1);
			swipeHandler.SetPause(false);
		};

		UIEventListener.Get(click5).onClick = delegate(GameObject go){
			tutorial5.SetActive(false);
			Time.timeScale = 1;
			battleMenu.ClickSkBtn(2);
			StartCoroutine(OpenTutorial6());
			gesturesHandler.SetPause(true);
		};

		UIEventListener.Get(click6).onClick = delegate(GameObject go){
			tutorial6.SetActive(false);
			Time.timeScale = 1;
			PlayerPrefs.SetInt("TutorialSK3OK", 1);
			gesturesHandler.SetPause(false);
		};
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so this works only because the click handler has already
	/// set timeScale back to 1.
	/// </summary>
	System.Collections.IEnumerator OpenTutorial4(){
		yield return new WaitForSeconds(0.6f);
		tutorial4.SetActive(true);
		Time.timeScale = 0;
	}

	System.Collections.IEnumerator OpenTutorial6(){
		yield return new WaitForSeconds(0.6f);
		tutorial6.SetActive(true);
		Time.timeScale = 0;
	}

	/// <summary>
	/// Tiers by swipe count. For example, 25 swipes fails the 30 check, passes 20 and gives 1.2;
	/// fewer than 10 gives 0.6.
	/// </summary>
	void Type2InputTimeUp(int swipeTimes) {
		if (swipeTimes >= 30) {
			type2DmgScale = 1.5f;
		} else if (swipeTimes >= 20) {
			type2DmgScale = 1.2f;
		} else if (swipeTimes >= 10) {
			type2DmgScale = 0.9f;
		} else {
			type2DmgScale = 0.6f;
		}
		HandleInputEnd();
	}

	/// <summary>
	/// A time-up without a matching gesture gives 0.5, which is below every completion tier.
	/// </summary>
	void Type3InputTimeUp() {
		type3DmgScale = 0.5f;
		HandleInputEnd();
	}

	/// <summary>
	/// Faster drawing earns more. For example, 2.5 s fails the 3 check, passes 1 and gives 1.2; 4.9
	/// s or more gives 0.6.
	/// </summary>
	void SetDmgScaleAndEndInput(float usedTime) {
		if (usedTime >= 4.9f) {
			type3DmgScale = 0.6f;
		} else if (usedTime >= 3f) {
			type3DmgScale = 0.9f;
		} else if (usedTime >= 1f) {
			type3DmgScale = 1.2f;
		} else {
			type3DmgScale = 1.5f;
		}
		HandleInputEnd();
	}

	/// <summary>
	/// A drawn template that does not match is ignored, so the player can keep drawing until time
	/// runs out.
	/// </summary>
	void CheckResult(string templateName){
		if (templateName == gestures) {
			gesturesHandler.HandleInput(false);
		}
	}

	/// <summary>
	/// A click only moves the button to clicked; its bonus is counted later, in OnDeleteBtn.
	/// </summary>
	void OnClickBtn(PowerBtn btn) {
		if (activeBtns.Contains(btn)) {
			activeBtns.Remove(btn);
		}
		if (!clickedBtns.Contains(btn)) {
			clickedBtns.Add(btn);
		}
		inputed = true;
	}

	void OnMissBtn(PowerBtn btn) {
		if (activeBtns.Contains(btn)) {
			activeBtns.Remove(btn);
		}
		if (!missedBtns.Contains(btn)) {
			missedBtns.Add(btn);
		}
	}

	/// <summary>
	/// Power is summed here: each clicked button adds up[btn.state] when it is deleted, and missed
	/// buttons add nothing. The input ends as soon as the last tracked button is removed.
	/// </summary>
	void OnDeleteBtn(PowerBtn btn) {
		if (activeBtns.Contains(btn)) {
			activeBtns.Remove(btn);
		}
		if (clickedBtns.Contains(btn)) {
			clickedBtns.Remove(btn);
			powerUp += up[btn.state];
		}
		if (missedBtns.Contains(btn)) {
			missedBtns.Remove(btn);
		}
		if (activeBtns.Count == 0 && clickedBtns.Count == 0 && missedBtns.Count == 0) {
			HandleInputEnd();
		}
		Destroy(btn.gameObject);
	}

	/// <summary>
	/// Random.Range over ints excludes the maximum, so 3 to 6 buttons are made. Jitter is half of
	/// radius times area[0]'s lossy scale; with scale 0.0025 and radius 90 that is ±0.1125 world
	/// units.
	/// </summary>
	void GenerateBtns() {
		BattleManager.color = -1;
		powerUp = 0;
		tempArea.Clear();
		tempArea.AddRange(area);
		int count = Random.Range(3, 7);
		float uiScale = area[0].lossyScale.x;
		// lastIndex tracks tempArea.Count - 1 as areas are removed, so the pick stays in range.
		int lastIndex = tempArea.Count-1;
		for (int i = 0; i < count; i++) {
			// Because lastIndex + 1 equals tempArea.Count, each pick is among the remaining areas
			// and no area gets two buttons.
			Transform _area = tempArea[Random.Range(0, lastIndex+1)];
			tempArea.Remove(_area);
			GameObject go = NGUITools.AddChild(_area.gameObject, btnPrefab);
			Transform t = go.transform;
			float tempRadius = uiScale*this.radius*.5f;
			t.position += new Vector3(Random.Range(-tempRadius, tempRadius), Random.Range(-tempRadius, tempRadius), 0);
			activeBtns.Add(go.GetComponent<PowerBtn>());
			lastIndex--;
		}
	}

    /// <summary>
    /// Places buttons at fixed area indices without removing them, so repeated indices would stack
    /// buttons in one area.
    /// </summary>
    void GenerateBtns(int[] areaIndices){
        BattleManager.color = -1;
        powerUp = 0;
        float uiScale = area[0].lossyScale.x;
        for (int i = 0, max = areaIndices.Length; i < max; i++) {
            GameObject go = NGUITools.AddChild(area[areaIndices[i]].gameObject, btnPrefab);
            Transform t = go.transform;
            float tempRadius = uiScale*radius*.5f;
            t.position += new Vector3(Random.Range(-tempRadius, tempRadius), Random.Range(-tempRadius, tempRadius), 0);
            activeBtns.Add(go.GetComponent<PowerBtn>());
        }
    }

	/// <summary>
	/// Walks backwards so RemoveAt does not shift entries not yet visited. The null check skips
	/// buttons Unity has already destroyed.
	/// </summary>
	void CleanBtnList(List<PowerBtn> list) {
		PowerBtn tempBtn = null;
		for (int i = list.Count-1; i >= 0; i--) {
			tempBtn = list[i];
			list.RemoveAt(i);
			if (tempBtn != null) {
				Destroy(tempBtn.gameObject);
			}
		}
	}

	/// <summary>
	/// Destroys all buttons without adding any power. With end false it only clears them, without
	/// raising the event or setting finished.
	/// </summary>
	public void ForceCancelInput(bool end) {
		CleanBtnList(activeBtns);
		CleanBtnList(clickedBtns);
		CleanBtnList(missedBtns);

		if (end) {
			if (handleInputEnd != null) {
				handleInputEnd(this);
			}
			finished = true;
		}
	}

	/// <summary>
	/// Resets the flags, then starts the chosen mode. For Type1, the first-battle tutorial key
	/// gives fixed buttons and tutorial1. Otherwise the SK flags are checked in order, and the
	/// first unfinished skill tutorial whose skill has enough power is opened; Bonita skips SK1 and
	/// also aims a pointer.
	/// </summary>
	public void HandleInput(InputType type) {
		iType = type;
		inputed = false;
		finished = false;
		switch (iType) {
		case InputType.Type1:
            if(PlayerPrefs.HasKey("MtwyTutorialKey")){
                if(PlayerPrefs.GetInt("MtwyTutorialKey") == Def.EnterBattle){
                    GenerateBtns(new int[]{2,4,6});
                    // The 0.4 s delay lets the buttons appear before timeScale 0 freezes the
                    // scene.
                    MonoExtend.YieldSeconds(this, 0.4f, delegate() {
                        tutorial1.SetActive(true);
                        Time.timeScale = 0;
                    });
                }else{
                    GenerateBtns();
                    int tutorialSK1OK = PlayerPrefs.GetInt("TutorialSK1OK", 0);
                    int tutorialSK2OK = PlayerPrefs.GetInt("TutorialSK2OK", 0);
                    int tutorialSK3OK = PlayerPrefs.GetInt("TutorialSK3OK", 0);
                    int currentRole = UserManager.Instance.profile.currentRole;
                    if(currentRole == (int)RoleProfile.RoleName.Bonita){
                        if(tutorialSK2OK == 0){
                            if(battleMenu.EnoughPower(1)){
                                MonoExtend.YieldSeconds(this, 0.4f, delegate() {
                                    tutorial3.SetActive(true);
                                    setPosition1.target = target1;
                                    Time.timeScale = 0;
                                });
                            }
                        }else{
                            if(tutorialSK3OK == 0){
                                if(battleMenu.EnoughPower(2)){
                                    MonoExtend.YieldSeconds(this, 0.4f, delegate() {
                                        tutorial5.SetActive(true);
                                        setPosition2.target = target2;
                                        Time.timeScale = 0;
                                    });
                                }
                            }
                        }
                    }else{
                        if(tutorialSK1OK == 0){
                            if(battleMenu.EnoughPower(0)){
                                MonoExtend.YieldSeconds(this, 0.4f, delegate() {
                                    tutorial2.SetActive(true);
                                    Time.timeScale = 0;
                                });
                            }
                        }else{
                            if(tutorialSK2OK == 0){
                                if(battleMenu.EnoughPower(1)){
                                    MonoExtend.YieldSeconds(this, 0.4f, delegate() {
                                        tutorial3.SetActive(true);
                                        Time.timeScale = 0;
                                    });
                                }
                            }else{
                                if(tutorialSK3OK == 0){
                                    if(battleMenu.EnoughPower(2)){
                                        MonoExtend.YieldSeconds(this, 0.4f, delegate() {
                                            tutorial5.SetActive(true);
                                            Time.timeScale = 0;
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }else{
			    GenerateBtns();
            }
			break;
		case InputType.Type2:
			// The time bar runs for the handler's own duration, and the scale starts at 1 until a
			// callback sets it.
			timeBar.Open(true, swipeHandler.time);
			type2DmgScale = 1f;
			swipeHandler.HandleInput();
			break;
		case InputType.Type3:
			timeBar.Open(true, gesturesHandler.time);
			if (gestures == "Circle") {
				labType3Tips.text = Localization.Get("k756");
			} else if (gestures == "Triangle") {
				labType3Tips.text = Localization.Get("k757");
			} else if (gestures == "Square") {
				labType3Tips.text = Localization.Get("k758");
			}
			type3DmgScale = 1f;
			gesturesHandler.HandleInput(true);
			break;
		}
	}

	void HandleInputEnd() {
		switch (iType) {
		case InputType.Type1:
			// Power is capped at 100. For example, 90 plus a powerUp of 25 gives 100. The event
			// and finished wait for the bar animation's onFinished; if power is already 100, the
			// input ends at once with no animation.
			int oldV = powerbar.curPower;
			if (oldV < 100) {
				int newV = powerbar.curPower + powerUp;
				if (newV > 100) {
					newV = 100;
				}
				powerbar.onFinished = () => {
					battleMenu.UpdateSkillBtnIcon();
					if (handleInputEnd != null) {
						handleInputEnd(this);
					}
					finished = true;
				};
				powerbar.UpdatePowerBar(oldV, newV);
				powerUp = 0;
			} else {
				if (handleInputEnd != null) {
					handleInputEnd(this);
				}
				finished = true;
			}
			break;
		case InputType.Type2:
		case InputType.Type3:
			if (handleInputEnd != null) {
				handleInputEnd(this);
			}
			finished = true;
			// Closes the time bar and clears the tip for both timed modes, even though only Type3
			// set a tip.
			timeBar.Open(false, 0);
			labType3Tips.text = string.Empty;
			break;
		}
	}
}
