/*
 * Battle HUD for the player side. Start waits for the UserManager, turns on the skill root for the
 * current role, and points the working arrays at that role's buttons, tips, offsets and power
 * costs. UpdateSkillBtnIcon shows, hides and scales the three skill buttons from the hero's level
 * and the power bar. ClickSkBtn spends power, records the chosen skill in BattleManager and steers
 * BattleInputHadler; the power bar calls the icon refresh again when its animation ends.
 * EnoughPower repeats the level and power test for a single skill.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleMenu : MonoBehaviour
{
	public UISprite spRoleIcon;
	public UISprite spMonsterIcon;
	public UILabel labRoleLv;
	public UILabel labMonsterName;
	public UILabel labFloor;
	public UIHealthBar healthBar;
	public UIPowerBar powerBar;
	/// <summary>
	/// Three sets of per-role arrays, each with one entry per skill: the first set serves Miller,
	/// the second Bonita, the third Mary. Start copies the matching set into the working arrays.
	/// </summary>
	public UISprite[] spSkillBtns = new UISprite[3];
	public UISprite[] spSkillTips = new UISprite[3];
	public GameObject[] skillBtns = new GameObject[3];
	public GameObject[] offsets = new GameObject[3];
	public int[] powerNeed = new int[3];

	public UISprite[] spSkillBtns2 = new UISprite[3];
	public UISprite[] spSkillTips2 = new UISprite[3];
	public GameObject[] skillBtns2 = new GameObject[3];
	public GameObject[] offsets2 = new GameObject[3];
	public int[] powerNeed2 = new int[3];

	public UISprite[] spSkillBtns3 = new UISprite[3];
	public UISprite[] spSkillTips3 = new UISprite[3];
	public GameObject[] skillBtns3 = new GameObject[3];
	public GameObject[] offsets3 = new GameObject[3];
	public int[] powerNeed3 = new int[3];

	public GameObject[] skRoot = new GameObject[3];

	private UserManager uMgr;
	public GameObject rootGo;

	public void Open(bool state)
	{
		rootGo.SetActive(state);
	}

	/// <summary>
	/// Needs Start to have run, since it uses uMgr and the arrays Start picks. A skill counts as
	/// unusable while the level is below its precondition; its button then gets zero alpha and
	/// scales to zero.
	/// </summary>
	public void UpdateSkillBtnIcon()
	{
		int lv = uMgr.GetLv();
		Role r = uMgr.GetRoleInDB();
		UpdateSkillBtnIcon(0, lv < r.firstSkill.precondition, r.firstSkill.activeIconInBattleRoom, r.firstSkill.inactiveIconInBattleRoom);
		UpdateSkillBtnIcon(1, lv < r.secondSkill.precondition, r.secondSkill.activeIconInBattleRoom, r.secondSkill.inactiveIconInBattleRoom);
		UpdateSkillBtnIcon(2, lv < r.thirdSkill.precondition, r.thirdSkill.activeIconInBattleRoom, r.thirdSkill.inactiveIconInBattleRoom);
	}

	public void UpdateMonsterName(string monsterName)
	{
		labMonsterName.text = monsterName;
		labMonsterName.MakePixelPerfect();
	}

	public void UpdateMonsterIcon(Role r)
	{
		spMonsterIcon.atlas = r.iconAtlas;
		spMonsterIcon.spriteName = r.icon;
	}

	public void UpdateFloorLabel()
	{
		labFloor.text = "F" + MapManager.GetCurrentMapName();
	}

	public void UpdateRoleLvLabel()
	{
		labRoleLv.text = "Lv" + uMgr.GetLv();
	}

	/// <summary>
	/// Working arrays chosen by Start. They stay null until Start has finished, and every index
	/// used with them is 0 to 2.
	/// </summary>
	UISprite[] btnIcon;
	UISprite[] btnTipIcon;
	GameObject[] btnArr;
	GameObject[] offsetArr;
	int[] powerArr;

	// 调整按钮状态
	void UpdateSkillBtnIcon(int index, bool unableUse, string active, string inactive)
	{
		// The collider stays off for the whole tween and is turned back on only by the
		// scale-to-one callback, so a button shrinking to zero is never clickable. Example with
		// costs 10, 20, 30 and 25 power: skills 0 and 1 get the active sprite and grow to full
		// size, while skill 2 gets the inactive sprite and shrinks.
		GameObject offset = offsetArr[index];
		GameObject btn = btnArr[index];
		btn.collider.enabled = false;//若在动效的过程中,则按钮不可按
		bool isScaleToMin = true;
		
		// True when the skill is locked, meaning the level is too low.
		bool isLocked = unableUse;
		// For Bonita the first skill is always treated as locked, whatever the level.
		if (index == 0 && uMgr.profile.currentRole == (int)RoleProfile.RoleName.Bonita)
		{
			isLocked = true;
		}

		//等级不足
		if (isLocked)
		{
			btnIcon[index].alpha = 0;
			btnTipIcon[index].alpha = 0;
		}
		else
		{//等级足够
			btnIcon[index].alpha = 1;
			btnTipIcon[index].alpha = 1;

			if (powerBar.curPower >= powerArr[index])
			{//能量足够
			 //switch to active
				btnIcon[index].spriteName = active;
				btnTipIcon[index].spriteName = active;

				//点击后变成最大
				isScaleToMin = false;
			}
			else
			{//能量不足
			 //switch to inactive
				btnIcon[index].spriteName = inactive;
				btnTipIcon[index].spriteName = inactive;
			}
		}

		if (isScaleToMin)
		{
			TweenScale.Begin(offset, 0.1f, Vector3.zero);	
		}
		else
		{
			TweenScale.Begin(offset, 0.1f, Vector3.one)
				.SetOnFinished(() =>
				{
				// 动效执行完毕后激活按钮
				btn.collider.enabled = true;
				}, true);
		}
	}

	/// <summary>
	/// Picks costs by role; any role other than Miller or Bonita uses powerNeed3. Returns true only
	/// when the level meets that skill's precondition and power covers its cost. Bonita's first
	/// skill and any index outside 0 to 2 return false, and a level shortfall also logs the values.
	/// </summary>
	public bool EnoughPower(int index)
	{
		int[] costs = null;
		int roleID = uMgr.profile.currentRole;
		if (roleID == (int)RoleProfile.RoleName.Miller)
		{
			costs = powerNeed;
		}
		else if (roleID == (int)RoleProfile.RoleName.Bonita)
		{
			costs = powerNeed2;
		}
		else
		{
			costs = powerNeed3;
		}

		int curPower = powerBar.curPower;
		if (index == 0)
		{
			if (roleID == (int) RoleProfile.RoleName.Bonita)
			{
				Debug.Log("[Info] index = 0, lv = " + uMgr.GetLv() + ", power = " + curPower);
			}
			else
			{
				if (uMgr.GetLv() >= uMgr.GetRoleInDB().firstSkill.precondition)
				{
					return (curPower >= costs[index]);
				}
				else
				{
					Debug.Log("lv = " + uMgr.GetLv() + ", power = " + curPower);
				}
			}
		}
		else if (index == 1)
		{
			if (uMgr.GetLv() >= uMgr.GetRoleInDB().secondSkill.precondition)
			{
				return (curPower >= costs[index]);
			}
			else
			{
				Debug.Log("lv = " + uMgr.GetLv() + ", power = " + curPower);
			}
		}
		else if (index == 2)
		{
			if (uMgr.GetLv() >= uMgr.GetRoleInDB().thirdSkill.precondition)
			{
				return (curPower >= costs[index]);
			}
			else
			{
				Debug.Log("lv = " + uMgr.GetLv() + ", power = " + curPower);
			}
		}

		return false;
	}

	/// <summary>
	/// 点击技能按钮
	/// </summary>
	public void ClickSkBtn(int id)
	{
		// Clicks are dropped while BattleInputHadler does not allow cancelling.
		if (!BattleInputHadler.Instance.cancelAble)
		{
			return;
		}

		BattleManager.applySkillId = id;
		int fromPower = powerBar.curPower;
		// The cost comes from the current role's powerArr. For example, 25 power with a cost of 20
		// animates the bar from 25 to 5, and onFinished redraws the buttons when the animation
		// ends.
		int toPower = powerBar.curPower - powerArr[id];
		powerBar.onFinished = UpdateSkillBtnIcon;
		powerBar.UpdatePowerBar(fromPower, toPower);

		// Skill 0 only calls ForceCancelInput(true). Skills 1 and 2 call it with false, then hand
		// BattleInputHadler input Type2 or Type3.
		if (BattleManager.applySkillId == 0)
		{
			BattleInputHadler.Instance.ForceCancelInput(true);
		}
		else if (BattleManager.applySkillId == 1)
		{
			BattleInputHadler.Instance.ForceCancelInput(false);
			BattleInputHadler.Instance.HandleInput(BattleInputHadler.InputType.Type2);
		}
		else if (BattleManager.applySkillId == 2)
		{
			BattleInputHadler.Instance.ForceCancelInput(false);
			BattleInputHadler.Instance.HandleInput(BattleInputHadler.InputType.Type3);
		}
		else
		{
			Debug.LogWarning("[Error] apply skill id : " + BattleManager.applySkillId);
		}
	}

	// 监听技能按钮点击事件
	IEnumerator Start()
	{
		uMgr = MonoSingleton<UserManager>.Instance;
		// Waits for UserManager, read again each frame until it appears.
		yield return 2;
		while (uMgr == null)
		{
			yield return 1;
			uMgr = MonoSingleton<UserManager>.Instance;
		}

		// currentRole is used directly as an index into skRoot, so it must be 0, 1 or 2.
		int id = uMgr.profile.currentRole;
		skRoot[id].SetActive(true);

		if (id == (int)RoleProfile.RoleName.Miller)
		{
			btnIcon = spSkillBtns;
			btnTipIcon = spSkillTips;
			btnArr = skillBtns;
			offsetArr = offsets;
			powerArr = powerNeed;
		}
		else if (id == (int)RoleProfile.RoleName.Bonita)
		{
			btnIcon = spSkillBtns2;
			btnTipIcon = spSkillTips2;
			btnArr = skillBtns2;
			offsetArr = offsets2;
			powerArr = powerNeed2;
		}
		else if (id == (int)RoleProfile.RoleName.Mary)
		{
			btnIcon = spSkillBtns3;
			btnTipIcon = spSkillTips3;
			btnArr = skillBtns3;
			offsetArr = offsets3;
			powerArr = powerNeed3;
		}

		// All buttons start at scale zero with colliders off; they appear only when
		// UpdateSkillBtnIcon runs.
		for (int i = 0; i < 3; i++)
		{
			offsetArr[i].transform.localScale = Vector3.zero;
			btnArr[i].collider.enabled = false;
		}

		UIEventListener.Get(btnArr[0]).onClick = (GameObject btn) => {
			ClickSkBtn(0);
		};

		UIEventListener.Get(btnArr[1]).onClick = (GameObject btn) => {
			ClickSkBtn(1);
		};

		UIEventListener.Get(btnArr[2]).onClick = (GameObject btn) => {
			ClickSkBtn(2);
		};

		Role r = uMgr.GetRoleInDB();
		spRoleIcon.atlas = r.iconAtlas;
		spRoleIcon.spriteName = r.icon;

	}

	/// <summary>
	/// Drops the atlas references held by the two icon sprites.
	/// </summary>
	void OnDestroy()
	{
		if (spRoleIcon != null)
		{
			spRoleIcon.atlas = null;
		}

		if (spMonsterIcon != null)
		{
			spMonsterIcon.atlas = null;
		}
	}
}
