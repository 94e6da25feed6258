/*
 * Sells six items for diamonds. Each button stores its index in click and runs CheckForAccept,
 * which pauses the panel and shows a tip. The tip either asks to confirm, and on accept adds one
 * of keys[click] to the bag and deducts pays[click], or reports too few diamonds. Closing the tip
 * resumes the panel, and the close button hides the shop and calls onClose.
 */
using UnityEngine;

public class DarkShop : MonoBehaviour {
	public EventDelegate.Callback onClose;
	public GameObject rootGo, btnClose;
	public GenericTip tip;
	public GameObject[] btns = new GameObject[0];
	/// <summary>
	/// btns, keys and pays are parallel by index; Awake wires btns[0] to btns[5], so each array
	/// needs six entries.
	/// </summary>
	public string[] keys = new string[0];
	public int[] pays = new int[0];

	private int click = -1;

	public void Open(bool state) {
		rootGo.SetActive(state);
	}

	void Awake() {
		UIEventListener.Get(btns[0]).onClick = delegate (GameObject go) {
			click = 0;
			CheckForAccept();
		};

		UIEventListener.Get(btns[1]).onClick = delegate (GameObject go) {
			click = 1;
			CheckForAccept();
		};

		UIEventListener.Get(btns[2]).onClick = delegate (GameObject go) {
			click = 2;
			CheckForAccept();
		};

		UIEventListener.Get(btns[3]).onClick = delegate (GameObject go) {
			click = 3;
			CheckForAccept();
		};

		UIEventListener.Get(btns[4]).onClick = delegate (GameObject go) {
			click = 4;
			CheckForAccept();
		};

		UIEventListener.Get(btns[5]).onClick = delegate (GameObject go) {
			click = 5;
			CheckForAccept();
		};

		UIEventListener.Get(btnClose).onClick = delegate (GameObject go) {
			Open(false);
			if ( onClose != null ) {
				onClose();
			}
		};
	}

	void CheckForAccept() {
		// Called with a zero change to get the diamond count that is compared against the price.
		int diamonds = UserManager.Instance.UpdateDiamond(0);
		PauseHelper.Pause(rootGo);
		if ( diamonds >= pays[click] ) {
			tip.SetType(Localization.Get("k596"), Localization.Get("k584") + "-" + pays[click], GenericTip.TipType.CancelOrAccept);
			tip.onCancel = delegate () {
				tip.Open(false);
			};
			tip.onAccept = delegate () {
				StringPairInt si = new StringPairInt();
				si.key = keys[click];
				si.val = 1;
				UserManager.Instance.PutInBag(si);
				UserManager.Instance.UpdateDiamond(-pays[click]);
				tip.Open(false);
			};
		} else {
			tip.SetType(Localization.Get("k596"), Localization.Get("k597"), GenericTip.TipType.Accept);
			tip.onAccept = delegate () {
				tip.Open(false);
			};
		}
		tip.onCloseFinished = delegate() {
			PauseHelper.Resmue(rootGo);
		};
		tip.Open(true);
	}
}
