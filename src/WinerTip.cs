/*
 * Battle-result popup that counts up the rewards stored in BattleResult. Open(true) resets the
 * labels, chooses the title texture by whether lvUped is above zero, and starts staggered iTween
 * value tweens on this object. The last tween's oncomplete calls OnFinished, which shows the
 * accept button and runs onFinished. On accept, if BattleResult.getEquip names known equipment,
 * the popup switches to a second result view, puts one of that item into the bag and clears
 * getEquip. Otherwise it runs onAccept.
 */
using UnityEngine;

public class WinerTip : MonoSingleton<WinerTip> {

	public EventDelegate.Callback onAccept;
	public EventDelegate.Callback onFinished;

	public GameObject rootGo;
	public GameObject btnAccept;
	
	public UILabel labExpUp;
	public UILabel labGlodUp;
	public UILabel labLvUp;
	public UILabel labHpUp;
	public UILabel labAtkUp;
	public UILabel labDefUp;
	public UITexture texTitle;
	public Texture texWin;
	public Texture texLvUp;

	public GameObject goLvUpInfo;

	public GameObject resultGo0;
	public GameObject resultGo1;
	public UISprite spEquipIcon;
	public UILabel labEquipName;

	void Awake() {
		UIEventListener.Get(btnAccept).onClick = delegate(GameObject go) {
			if(string.IsNullOrEmpty(BattleResult.getEquip)) {
				if(onAccept != null) {
					onAccept();
				}
			} else {
				Equipment equip = UserManager.Instance.equipMgr.GetEquipmentInDB(BattleResult.getEquip);
				// An unknown equipment key falls back to the plain accept path and logs the key.
				if(equip == null) {
					if(onAccept != null) {
						onAccept();
					}
					Debug.Log("not find eqipment : " + BattleResult.getEquip);
				} else {
					resultGo0.SetActive(false);
					labEquipName.text = Localization.Get(equip.nameKey);
					spEquipIcon.atlas = equip.atlas;
					spEquipIcon.spriteName = equip.icon;
					resultGo1.SetActive(true);

					StringPairInt sp = new StringPairInt();
					sp.key = equip.hashKey;
					sp.val = 1;
					UserManager.Instance.PutInBag(sp);
					// Clearing getEquip makes the next press take the plain onAccept branch.
					BattleResult.getEquip = string.Empty;
				}
			}
		};
		// The accept button starts hidden; OnFinished shows it only after the count-up ends.
		btnAccept.SetActive(false);
	}
	
	public WinerTip Open(bool state) {
		// Returns null and does nothing when rootGo is already in the requested state or when an
		// iTween is still attached here, for example a second Open(true) during the count-up.
		if(state == rootGo.activeSelf || GetComponent<iTween>() != null) {
			Debug.LogWarning("Too Fast");
			return null;
		}

		rootGo.SetActive(state);
		if(state) {
			resultGo0.SetActive(true);
			resultGo1.SetActive(false);

			ResetLabels();
			bool isLvUped = BattleResult.lvUped > 0;
			goLvUpInfo.SetActive(isLvUped);
			texTitle.mainTexture = isLvUped ? texLvUp : texWin;
			texTitle.MakePixelPerfect();

			// With no level-up, only exp and gold count up, 0.2 s each. Gold starts at 0.2 s, so
			// OnFinished fires at 0.4 s.
			if(!isLvUped) {
				iTween.ValueTo(gameObject, iTween.Hash(
					"time", 0.2f,
					"to", BattleResult.expUped,
					"from", 0,
					"onupdate", "UpdateExpLabel"));
				
				iTween.ValueTo(gameObject, iTween.Hash(
					"delay", 0.2f,
					"time", 0.2f,
					"to", BattleResult.glodUped,
					"from", 0,
					"onupdate", "UpdateGlodLabel",
					"oncomplete", "OnFinished"));
			} else {
				// On level-up, six counters run for 0.15 s each and start 0.1 s apart. Def starts
				// at 0.5 s and ends at 0.65 s, and only its oncomplete calls OnFinished.
				iTween.ValueTo(gameObject, iTween.Hash(
					"time", 0.15f,
					"to", BattleResult.expUped,
					"from", 0,
					"onupdate", "UpdateExpLabel"));
				
				iTween.ValueTo(gameObject, iTween.Hash(
					"delay", 0.1f,
					"time", 0.15f,
					"to", BattleResult.glodUped,
					"from", 0,
					"onupdate", "UpdateGlodLabel"));
				
				iTween.ValueTo(gameObject, iTween.Hash(
					"delay", 0.2f,
					"time", 0.15f,
					"to", BattleResult.lvUped,
					"from", 0,
					"onupdate", "UpdateLvLabel"));
				
				iTween.ValueTo(gameObject, iTween.Hash(
					"delay", 0.3f,
					"time", 0.15f,
					"to", BattleResult.hpUped,
					"from", 0,
					"onupdate", "UpdateHpLabel"));
				
				iTween.ValueTo(gameObject, iTween.Hash(
					"delay", 0.4f,
					"time", 0.15f,
					"to", BattleResult.atkUped,
					"from", 0,
					"onupdate", "UpdateAtkLabel"));
				
				iTween.ValueTo(gameObject, iTween.Hash(
					"delay", 0.5f,
					"time", 0.15f,
					"to", BattleResult.defUped,
					"from", 0,
					"onupdate", "UpdateDefLabel",
					"oncomplete", "OnFinished"));
			}
		} else {
			// Closing calls OnFinished at once; rootGo is now inactive, so this hides the accept
			// button.
			OnFinished();
		}
		return this;
	}

	void ResetLabels() {
		labExpUp.text = "0";
		labGlodUp.text = "0";
		labLvUp.text = "0";
		labHpUp.text = "0";
		labAtkUp.text = "0";
		labDefUp.text = "0";
	}
	
	/// <summary>
	/// iTween passes float values to these onupdate handlers, which round them to whole numbers for
	/// display.
	/// </summary>
	void UpdateExpLabel(float exp) {
		labExpUp.text = Mathf.RoundToInt(exp).ToString();
	}
	
	void UpdateGlodLabel(float glod) {
		labGlodUp.text = Mathf.RoundToInt(glod).ToString();
	}

	void UpdateLvLabel(float lv) {
		labLvUp.text = Mathf.RoundToInt(lv).ToString();
	}
	
	void UpdateHpLabel(float hp) {
		labHpUp.text = Mathf.RoundToInt(hp).ToString();
	}
	
	void UpdateAtkLabel(float atk) {
		labAtkUp.text = Mathf.RoundToInt(atk).ToString();
	}
	
	void UpdateDefLabel(float def) {
		labDefUp.text = Mathf.RoundToInt(def).ToString();
	}
	
	void OnFinished() {
		btnAccept.SetActive(rootGo.activeSelf);
		if(onFinished != null) {
			onFinished();
		}
	}
}
