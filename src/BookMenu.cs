/*
 * Shows the monsters on the current floor five at a time in a book panel. Open(true) rebuilds two
 * index-aligned lists, each monster's Role from the user database and its live map GameObject, for
 * every monster entity whose profile resolves and whose database entry exists, then fills the five
 * slots. The left and right buttons move the page start by five and refill the slots. The back
 * button only calls onBack, so the caller decides how to close.
 */
using UnityEngine;
using System.Collections.Generic;

public class BookMenu : MonoBehaviour {
	public EventDelegate.Callback onBack;
	public GameObject rootGo;
	/// <summary>
	/// The five slot views; UpdatePanel reads indices 0 to 4, so this list needs at least five
	/// entries.
	/// </summary>
	public List<UIMonsterInfo> all = new List<UIMonsterInfo>();
	public GameObject btnBack, btnLeft, btnRight;

	private GameController2 g2;
	private int index, len;
	private List<Role> activeMonster = new List<Role>();
	private List<GameObject> activeMonsterGo = new List<GameObject>();

	void OnDestroy() {
		all.Clear();
		activeMonster.Clear();
		activeMonsterGo.Clear();
	}

	void Awake() {
		g2 = GetComponent<GameController2>();

		UIEventListener.Get(btnBack).onClick = delegate (GameObject go) {
			if ( onBack != null ) {
				onBack();
			}
		};
		UIEventListener.Get(btnLeft).onClick = Prev;
		UIEventListener.Get(btnRight).onClick = Next;
	}

	public void Open(bool active) {
		rootGo.SetActive(active);
		if ( active ) {
			index = 0;
			GetAllMonsterInThisFloor(out activeMonster, out activeMonsterGo);
			UpdatePanel();

		} else {
			activeMonster.Clear();
			activeMonsterGo.Clear();
		}
	}

	void Next(GameObject go) {
		len = activeMonster.Count;
		// A page past the end is undone, so with 7 monsters index goes from 0 to 5 and then stays
		// at 5.
		index += 5;
		if ( index >= len ) {
			index -= 5;
		}

		UpdatePanel();
	}

	void Prev(GameObject go) {
		len = activeMonster.Count;
		index -= 5;
		if ( index < 0 ) {
			index = 0;
		}

		UpdatePanel();
	}

	void UpdatePanel() {
		len = activeMonster.Count;
		for (int i = 0; i < 5; i++) {
			if ( (index + i) < len ) {
				all[i].UpdatePanel(activeMonster[index + i], g2.data, activeMonsterGo[index + i]);
			} else {
				// Slots beyond the last monster get nulls so they show empty.
				all[i].UpdatePanel(null, null, null);
			}
		}
	}

	void GetAllMonsterInThisFloor(out List<Role> lis, out List<GameObject> goLis) {
		lis = new List<Role>();
		goLis = new List<GameObject>();

		List<NodeData> monsterEntities = MapManager.GetAllEntity(EntityTypes.Monster);
		for (int i = 0, n = monsterEntities.Count; i < n; i++) {
			int proID = monsterEntities[i].hashId;
			MonsterProfile pro = null;
			if (GlobalManager.Instance.monsterMgr.GetProfile(proID, out pro)) {
				string key = pro.monsterKey;
				Role mon = UserManager.Instance.GetMonsterInDB(key);
				if (mon != null) {
					lis.Add(mon);
					goLis.Add(GlobalManager.mapMgr.activeMonsterGo[monsterEntities[i]]);
				}
			}
		}
	}
}
