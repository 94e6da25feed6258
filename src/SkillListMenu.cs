/*
 * Slide-in panel listing the skills of the role RoleMenu is previewing; RoleMenu and SkillTip are
 * taken from the same GameObject. MoveTo tweens the panel to moveTo or back to its origin and
 * keeps it paused during the tween. When the tween finishes, the panel is resumed if shown,
 * onMoveEnd fires, and the panel is deactivated if hidden. UpdateSkillList destroys the old rows
 * and builds one per entry of the role profile's skillList, filling parallel lists so a clicked
 * GameObject maps back to its row index. Row clicks then play the skill animation or spend gold on
 * a level-up, and pressing a row shows the skill's tip while held.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillListMenu : MonoBehaviour {

	public EventDelegate.Callback onMoveEnd;

	public GameObject pnlGo;
	public UIScrollView sv;
	public UIGrid grid;
	public SkillListItem prefab;

	RoleMenu roleMenu;
	
	List<SkillListItem> items = new List<SkillListItem> ();

	SkillTip skTip;

	/// <summary>
	/// These lists, items and tips are indexed by row; IndexOf on a clicked GameObject gives the
	/// row used to read the others.
	/// </summary>
	List<GameObject> icons = new List<GameObject> ();
	List<GameObject> backgrounds = new List<GameObject> ();
	List<GameObject> additions = new List<GameObject> ();
	List<string> tips = new List<string> ();
	List<UISprite> spIcons = new List<UISprite>();

	/// <summary>
	/// Rows whose skill is unusable because the role is locked or below the skill's precondition
	/// level; clicks on their icon and level-up button are ignored.
	/// </summary>
	List<GameObject> inactiveIcon = new List<GameObject> ();
	List<GameObject> inactiveAdditionBtn = new List<GameObject> ();

	/// <summary>
	/// Set while a skill animation plays; cleared by the animation's finish callback or by a
	/// rebuild.
	/// </summary>
	bool playingAnim = false;

	public void Pause()
	{
		PauseHelper.Pause (this.pnlGo);
	}
	
	public void Resume()
	{
		PauseHelper.Resmue (this.pnlGo);
	}
	
	public bool showed{get;private set;}

	public Transform moveTo;

	public float duration = 0.15f;

	void Awake()
	{
		this.showed = false;

		this.roleMenu = this.GetComponent<RoleMenu> ();
		this.skTip = this.GetComponent<SkillTip> ();

		// The panel starts paused and not shown; MoveEnd resumes it after a MoveTo(true).
		PauseHelper.Pause (pnlGo);
	}

	public void MoveTo(bool show)
	{
		// A repeated request for the current state is ignored, so the tween and onMoveEnd run once
		// per change.
		if (this.showed == show) {
			return;
		}
		
		this.showed = show;

		// Activated even when hiding so the tween can play; MoveEnd deactivates it afterwards.
		this.pnlGo.SetActive (true);
		
		if(show ){
			this.sv.ResetPosition();
		}
		
		PauseHelper.Pause (this.pnlGo);
		
		Vector3 to = show ? this.moveTo.localPosition : Vector3.zero;
		
		TweenPosition.Begin (this.pnlGo, this.duration, to).SetOnFinished (MoveEnd, true);
	}
	
	void MoveEnd ()
	{
		if(showed){
			PauseHelper.Resmue (this.pnlGo);
		}
		
		if(this.onMoveEnd != null){
			this.onMoveEnd();
		}
		
		if(!this.showed){
			this.pnlGo.SetActive (false);
		}			
	}

	/// <summary>
	/// Updates the skill list.
	/// </summary>
	public void UpdateSkillList()
	{
		// The open tip points at a row that is about to be destroyed, so it is closed first.
		if (this.skTip.open) {
			this.skTip.End();
		}

		this.playingAnim = false;
		
		this.icons.Clear ();
		
		this.backgrounds.Clear ();
		
		this.additions.Clear ();
		
		this.tips.Clear ();

		this.inactiveIcon.Clear ();

		this.inactiveAdditionBtn.Clear ();
		
		SkillListItem item = null;
		// Walks backwards so RemoveAt does not shift the rows still to visit.
		for (int i = this.items.Count - 1; i >= 0; i--) {
			item = this.items[i];
			this.items.RemoveAt(i);
			
			Destroy(item.gameObject);
		}
		
		RoleProfile roleProfile = MonoSingleton<UserManager>.Instance.GetRoleProfile (roleMenu.previewIndex);
		Role roleInfo = MonoSingleton<UserManager>.Instance.GetRoleInDB (MonoSingleton<UserManager>.Instance.GetRoleKey (roleMenu.previewIndex));
		List<StringPairInt> userSkillLvList = roleProfile.skillList;
		// A lockingStates entry of 0 or less makes every row inactive.
		int lockState = MonoSingleton<UserManager>.Instance.profile.lockingStates [roleMenu.previewIndex];
		
		for (int i = 0, imax = userSkillLvList.Count; i < imax; i++) {
			SkillListItem c = NGUITools.AddChild (this.grid.gameObject, this.prefab.gameObject).GetComponent<SkillListItem>();
			c.SetUpAdditionEvent(OnLevelUp);
			c.SetUpIconEvent(OnPlayAnim);
			c.SetUpTipEvent(OnTip);
			
			SkillData skd = null;
			// Row 0 uses firstSkill, row 1 uses secondSkill, and every later row uses thirdSkill.
			if(i == 0){
				skd = roleInfo.firstSkill;
			}else if(i == 1){
				skd = roleInfo.secondSkill;
			}else{
				skd = roleInfo.thirdSkill;
			}
			
			c.SetUpIcon(skd.activeIconInSkillMenu);
			
			// Below the cap the row shows the next level's cost; e.g. at level 4 it shows
			// PayForLvUp(5) and "Lv4 to Lv5".
			if(userSkillLvList[i].val >= Def.MaxSkillLevel){
				c.SetUpState(true);
			}else{
				c.SetUpGlod(skd.PayForLvUp(userSkillLvList[i].val + 1, false));
				c.SetUpLvInfo(userSkillLvList[i].val);
			}
			
			this.items.Add (c);
			
			this.icons.Add(c.spIcon.gameObject);
			this.spIcons.Add(c.spIcon);
			
			// Inactive rows stay in every list so the indices line up; they only get the inactive
			// icon and join the ignore lists.
			bool inactive = lockState <= 0 || roleProfile.level < skd.precondition;
			if(inactive){
				c.SetUpIcon(skd.inactiveIconInSkillMenu);
				inactiveIcon.Add(c.spIcon.gameObject);
				inactiveAdditionBtn.Add(c.btnAddition);
			}
			
			this.backgrounds.Add(c.btnTip);
			this.additions.Add(c.btnAddition);
			
			
			this.tips.Add(this.GetSkillInfo(skd, userSkillLvList[i].val));
		}
		
		this.grid.repositionNow = true;
		this.sv.ResetPosition();
	}

	public GameObject buffPrefab;

	/// <summary>
	/// Guards run in order: the first icon of role 1, an open tip, a playing animation, a locked
	/// role (red tip), an inactive row. Only then is RoleAnimInRoom looked up, and nothing plays if
	/// the scene has none.
	/// </summary>
	void OnPlayAnim (GameObject go)
	{
		//邪法图标
		if (this.roleMenu.previewIndex == 1 && this.icons.IndexOf(go) == 0) {
			return;
		}
		
		if (this.skTip.open)
			return;
		
		if(this.playingAnim){
			return;
		}
		
		int lockState = MonoSingleton<UserManager>.Instance.profile.lockingStates [this.roleMenu.previewIndex];
		if(lockState <= 0){
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k588"), Color.red);
			return;
		}
		
		if (this.inactiveIcon.Contains(go)) {
			return;
		}
		
		RoleAnimInRoom roleAnim = FindObjectOfType<RoleAnimInRoom>();
		if(roleAnim != null){
			int localIndex = icons.IndexOf(go);
			if(localIndex >= 0){
				this.playingAnim = true;
				roleAnim.onSkillFinished = ()=>{
					this.playingAnim = false;
				};
				roleAnim.PlaySkill(localIndex);
				
				// Role 2's first skill also spawns buffPrefab on the animated role, which is
				// destroyed after 0.8 seconds.
				if(localIndex == 0 && this.roleMenu.previewIndex == 2){
					Destroy (NGUITools.AddChild(roleAnim.gameObject, this.buffPrefab), 0.8f);
				}
			}else{
				Debug.LogWarning(233);
			}
		}
	}

	/// <summary>
	/// An open tip, a locked role (red tip) or an inactive row stops the level-up before any gold
	/// is read.
	/// </summary>
	void OnLevelUp (GameObject go)
	{
		if(this.skTip.open){
			return;
		}
		
		int lockState = MonoSingleton<UserManager>.Instance.profile.lockingStates [this.roleMenu.previewIndex];
		if(lockState <= 0){
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k588"), Color.red);
			return;
		}
		
		if (this.inactiveAdditionBtn.Contains(go)) {
			return;
		}
		
		int localIndex = this.additions.IndexOf(go);
		RoleProfile rp = MonoSingleton<UserManager>.Instance.GetRoleProfile (roleMenu.previewIndex);
		Role roleInfo = MonoSingleton<UserManager>.Instance.GetRoleInDB (MonoSingleton<UserManager>.Instance.GetRoleKey (roleMenu.previewIndex));
		
		SkillData skd = null;
		if(localIndex == 0){
			skd = roleInfo.firstSkill;
		}else if(localIndex == 1){
			skd = roleInfo.secondSkill;
		}else{
			skd = roleInfo.thirdSkill;
		}
		
		StringPairInt p = rp.skillList [localIndex];

		// The cost of reaching the next level, as the row shows it; after the level-up the row shows
		// the cost of the one after, e.g. at level 9 it charges PayForLvUp(10) and then shows
		// PayForLvUp(11).
		int cost = skd.PayForLvUp (p.val + 1, false);
		
		int curGlod = MonoSingleton<UserManager>.Instance.UpdateGlod(0);
		
		SkillListItem item = this.items[localIndex];
		
		// Three outcomes: with enough gold and a level of at most 99, the skill levels up; a level
		// above 99 shows one red tip; anything else shows the other. E.g. 500 gold against a cost
		// of 600 at level 20 ends in the last branch.
		if (curGlod >= cost && p.val <= 99) {
			MonoSingleton<UserManager>.Instance.UpdateGlod(-cost);
			p.val++;

			// The stored tip text is refreshed so that a later press shows the new level.
			this.tips[localIndex] = this.GetSkillInfo(skd, p.val);
			cost = skd.PayForLvUp (p.val + 1, false);

			item.SetUpLvInfo(p.val);
			item.SetUpGlod(cost);
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k616"), Color.yellow);
			// Achievements fire on reaching exactly level 10, 50 or 100.
			switch (p.val) {
			case 10:
				MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.skilleduse);
				break;
			case 50:
				MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.massiveinjury);
				break;
			case 100:
				MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.armageddon);
				break;
			}
			
			if(p.val >= Def.MaxSkillLevel){
				item.SetUpState(true);
			}	
		}else if(p.val > 99){
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k601"), Color.red);
		}else {
			MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k598"), Color.red);
		}
	}
	private string GetSkillInfo(SkillData skd, int curLv)
	{
		// Builds three lines: a label with the localized name, a label with the level number, and
		// a label with the localized description.
		return Localization.Get("k619") + Localization.Get(skd.sName) + "\n" + Localization.Get("k615") + curLv + "\n" + Localization.Get("k591") + Localization.Get(skd.sDesc);
	}	
	
	private void OnTip(GameObject go, bool pressed) {
		if(pressed){
			if(this.skTip.open){
				return;
			}
			int localIndex = this.backgrounds.IndexOf(go);
			// The tip is anchored to the row's pivot and follows it until the press is released.
			this.skTip.Begin(this.items[localIndex].pivot, this.tips[localIndex]);
		}else{
			if(!this.skTip.open){
				return;
			}
			this.skTip.End();
		}
	}
}
