/*
 * Singleton pre-battle prompt. UpdatePanel stores four callbacks, fills in the monster text, icon
 * and combat machine count, and shows one of two button layouts; the button handlers later call
 * the stored callbacks. Both accept buttons share one handler. OnDestroy clears the singleton
 * slot, the texture and atlas references, and all callbacks.
 */
using UnityEngine;

public class BattleTip : MonoSingleton<BattleTip>
{

    public const string HasComBatMachineKey = "k27";

	public enum State
	{
		AcceptOrCancel,
		AcceptOrUseCM
	}

	public EventDelegate.Callback onAccept;
	public EventDelegate.Callback onUseCMOk;
	public EventDelegate.Callback onUseCMFailed;
	public EventDelegate.Callback onCancel;

	public GameObject rootGo;
	public UILabel labMonsterInfo;
	public UILabel labCombatMachine;

	public GameObject btnCancel;

	public GameObject btnAccept0;
	public GameObject btnAccept1;

	public GameObject btnUseCombatMachine;

	public UITexture texBg;
	public UISprite spIcon;

	public GameObject state0; // accept or cancel
	public GameObject state1; // accept or use combat machine

	private void ClickAccept(GameObject go)
	{
	    if (onAccept != null)
	    {
	        onAccept();
	    }
	}

	private void ClickCancel(GameObject go)
	{
	    if (onCancel != null)
	    {
	        onCancel();
	    }
	}

	/// <summary>
	/// Runs onUseCMOk when CombatMachine.HasTimes reports remaining uses, otherwise onUseCMFailed;
	/// a null callback is skipped.
	/// </summary>
	private void ClickUseCM(GameObject go)
	{
		if (CombatMachine.HasTimes())
		{
			if (onUseCMOk != null)
			{
				onUseCMOk();
			}
		}
		else
		{
			if (onUseCMFailed != null)
			{
				onUseCMFailed();
			}
		}
	}

	void Awake()
	{
		UIEventListener.Get(btnAccept0).onClick = ClickAccept;
		UIEventListener.Get(btnAccept1).onClick = ClickAccept;

		UIEventListener.Get(btnUseCombatMachine).onClick = ClickUseCM;

		UIEventListener.Get(btnCancel).onClick = ClickCancel;
	}

	void Start()
	{
		if (MonoSingleton<GlobalManager>.Instance != null)
		{
			texBg.mainTexture = GlobalManager.loadToPlay.battleAcceptBg;
		}
	}

	void OnDestroy()
	{
		if (MonoSingleton<BattleTip>._instance != null)
		{
			MonoSingleton<BattleTip>._instance = null;
		}

		if (texBg != null)
		{
			texBg.mainTexture = null;
		}

		if (spIcon != null)
		{
			spIcon.atlas = null;
		}

		onAccept = null;
		onCancel = null;
		onUseCMOk = null;
		onUseCMFailed = null;
	}

	public void Open(bool active)
	{
		rootGo.SetActive(active);
	}

	/// <summary>
	/// Each call replaces all four callbacks, so null arguments clear earlier handlers. The icon
	/// sprite name is set only when the monster's atlas is not null.
	/// </summary>
	public void UpdatePanel(BattleTip.State state, string monsterInfo, Role monsterInDB, EventDelegate.Callback accept, EventDelegate.Callback cancel, EventDelegate.Callback useCMOk, EventDelegate.Callback useCMFailed)
	{
		onAccept = accept;
		onCancel = cancel;
		onUseCMOk = useCMOk;
		onUseCMFailed = useCMFailed;

		labMonsterInfo.text = monsterInfo;
		spIcon.atlas = monsterInDB.iconAtlas;
		if (spIcon.atlas != null)
		{
			spIcon.spriteName = monsterInDB.icon;
		}

		labCombatMachine.text = Localization.Get(HasComBatMachineKey) + CombatMachine.GetTimes();

		// AcceptOrCancel shows state0; any other value shows state1.
		if (state == State.AcceptOrCancel)
		{
			state0.SetActive(true);
			state1.SetActive(false);
		}
		else
		{
			state0.SetActive(false);
			state1.SetActive(true);
		}
    }
}
