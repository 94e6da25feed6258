/*
 * Runs a turn-based duel between the player's role (left side) and one monster (right side).
 * TriggerBattle loads both profiles and fades in. TriggerBattleFadeInEnd spawns the two role
 * objects and points the input handler's end callback at TargetAction. Each action follows a fixed
 * chain. TargetAction leads, through an optional forward tween, to TargetMoveForwardEnd, which
 * plays an attack or skill animation whose Spine "combo" events deal damage in HandleSpineEvents.
 * ApplyAttackEnd or ApplySkillEnd then adds buffs, and TargetMoveBackEnd and TargetActionEnd check
 * for victory or defeat and hand the turn over. Buffs are BuffC entries in leftBuffs and
 * rightBuffs whose SkillData attackTurns count down per turn. Static fields such as applySkillId,
 * color, turns and inTurn carry turn state shared with other classes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BattleManager : MonoSingleton<BattleManager> {

    /// <summary>
    /// Panels whose startingRenderQueue is lowered by 2000 while the victory tip is shown and
    /// restored afterwards, matched by list index.
    /// </summary>
    public List<UIPanel> pnls = new List<UIPanel>();
    /// <summary>
    /// Buff token prefabs, looked up by GameObject name (for example "dmgUp", "hpDown") through
    /// GetGameObjectInList; a missing name just means no token is shown.
    /// </summary>
    public List<GameObject> buffTokenPrefabs =new List<GameObject>();
    /// <summary>
    /// Buff effect prefabs, looked up by name ("freezing", "offsetDmg", "dmgUp", "defUp", "hpUp");
    /// a missing name means no effect object is created.
    /// </summary>
    public List<GameObject> buffFxPrefabs = new List<GameObject>();

    /// <summary>
    /// Count of player turns in the current battle, incremented at the start of each player action
    /// and used by applyBossSkill to time the boss skill.
    /// </summary>
    public static int turns;
    /// <summary>
    /// Whose turn it is, compared against Def.playerTurn and Def.monsterTurn; TargetActionEnd
    /// toggles it between the two.
    /// </summary>
    public static int inTurn;
    public static bool openStageMenuInMainMenuScene;
    /// <summary>
    /// True when the monster key equals the map part's boss name; it selects the boss spawn point,
    /// the boss auto-skill and the boss rewards.
    /// </summary>
    public static bool bossBattle;
    /// <summary>
    /// Set per action in TargetAction from the acting animation's settings; when false the move
    /// tweens are skipped and TargetMoveBackEnd is called directly.
    /// </summary>
    public static bool moveForward;
    /// <summary>
    /// The most recent hit, set by each combo event on either side; TargetActionEnd reads it for
    /// the Bonita heal.
    /// </summary>
    public static int lastDamage { get; private set; }
    
    /// <summary>
    /// -1 means a plain attack; 0, 1 and 2 pick the role's first, second or third skill. For the
    /// monster, 0 means the boss skill. TargetActionEnd resets it to -1 after every action.
    /// </summary>
    public static int applySkillId = -1;
    public static string bossName { get; private set; }


    /// <summary>
    /// Spawn parents for the role and monster objects; leftLocation and rightLocation are also the
    /// positions the move-back tweens return to.
    /// </summary>
    public Transform collectLocation;
    public Transform leftLocation;
    public Transform rightLocation;
    public Transform rightLocationBoss;
    public UITipInBattle hudTipLeft;
    public UITipInBattle hudTipRight;
    /// <summary>
    /// Tables holding buff token icons; each is reparented under its side's role object during
    /// battle so the icons follow it.
    /// </summary>
    public UITable leftTable;
    public UITable rightTable;
    /// <summary>
    /// The two cameras let world positions be mapped between the UI and the effects: UI position
    /// goes to screen point with uiCamera, then to an effects-world point with fxCamera.
    /// </summary>
    public Camera fxCamera;
    public Camera uiCamera;

    /// <summary>
    /// Found by name in Awake; CleanBattleObjs puts nguiShader back on both animations before the
    /// role objects are destroyed.
    /// </summary>
    public static Shader textShader;
    public static Shader nguiShader;


    private GameObject leftGo;
    private GameObject rightGo;

    /// <summary>
    /// leftProfile is the live role profile; rightProfile comes from CloneMonsterProfileInDB. Both
    /// lose health in battle and have their damage and defence changed by buffs.
    /// </summary>
    private RoleProfile leftProfile;
    private RoleProfile rightProfile;

    /// <summary>
    /// Active buffs per side; several entries may share one SkillData, so turn counting and stat
    /// refresh skip repeated SkillData references.
    /// </summary>
    private List<BuffC> leftBuffs = new List<BuffC>();
    private List<BuffC> rightBuffs = new List<BuffC>();


    /// <summary>
    /// Child anchors "pos_hudtext" and "pos_movetarget" found on the spawned objects; an attacker
    /// tweens to the opponent's move target.
    /// </summary>
    private Transform leftHudTextLocation;
    private Transform rightHudTextLocation;

    private Transform leftMoveTargetLocation;
    private Transform rightMoveTargetLocation;

    /// <summary>
    /// Clones of the skill being played this action, destroyed at the start of the next action and
    /// in CleanBattleObjs.
    /// </summary>
    private SkillData leftSkill;
    private SkillData rightSkill;

    /// <summary>
    /// Keys of the two combatants: the role prefab key and the monster key passed to TriggerBattle.
    /// </summary>
    private string leftK = string.Empty;
    private string rightK = string.Empty;

    private Role leftR;
    private Role rightR;

    private RoleAnimInRoom leftAnim;
    private RoleAnimInRoom rightAnim;

    /// <summary>
    /// Clone of the boss's second skill, present only in a boss battle with rightR.autoSkill; it
    /// supplies the monster's skill damage.
    /// </summary>
    private SkillData bossSkillData;

    private GUITexture2D guiFader;
    private BattleMenu battleMenu;
    private BaseMenu baseMenu;

    /// <summary>
    /// Invoked once the post-battle fade finishes in FinishedBattleFadeOut; it is skipped when
    /// null.
    /// </summary>
    public static System.Action onFinished;

    /// <summary>
    /// Damage modifier for the player's next plain attack, compared with Def.yellow and Def.red; -1
    /// means no modifier, and it is reset after every plain hit and every action.
    /// </summary>
    public static int color = -1;
    /// <summary>
    /// Set by a successful AttackTimesUp event so that TargetMoveBackEnd starts another monster
    /// action instead of ending the turn.
    /// </summary>
    public static bool monsterAttackMoreOnce;

    /// <summary>
    /// The player's equipment set bonus, read once per battle; King, Magic, Golden, Snow and Dark
    /// each change the fight in a different place below.
    /// </summary>
    private EquipCombinationTypes equipCombination;

    /// <summary>
    /// One-shot guard so SetupTutorialStep writes its preference at most once per instance, even
    /// though both the battle end and OnDestroy call it.
    /// </summary>
    private bool setupTutorialStepToOpenRoleMenu;
    

    /// <summary>
    /// Due on turns that are positive multiples of autoHappenTurns; for example, with
    /// autoHappenTurns 3 it is due on turns 3, 6 and 9. Since turns only grows on player turns, the
    /// monster action after the player's 3rd action uses the skill. When bossSkillData is set,
    /// autoHappenTurns must be non-zero, because % by zero throws.
    /// </summary>
    public bool applyBossSkill
    {
        get
        {
            return bossSkillData != null && turns > 0 && turns % rightR.autoHappenTurns == 0;
        }
    }

    /// <summary>
    /// True when no input was registered and no skill was chosen, meaning the player made no action
    /// this turn.
    /// </summary>
    public static bool noInputs
    {
        get
        {
            return !BattleInputHadler.inputed && applySkillId < 0;
        }
    }

    /// <summary>
    /// The player wins when the monster's health reaches 0; HandleSpineEvents clamps it at 0, so
    /// the check cannot be skipped by negative health.
    /// </summary>
    private bool isWiner
    {
        get { return rightProfile.health <= 0; }
    }

    private bool isLoser
    {
        get { return leftProfile.health <= 0; }
    }

    /// <summary>
    /// Compares the static inTurn with the player constant, so every helper that branches on it
    /// follows the current turn.
    /// </summary>
    private bool inPlayerTurn
    {
        get { return inTurn == Def.playerTurn; }
    }

    /// <summary>
    /// The battle counts as a tutorial only while the tutorial preference holds exactly
    /// Def.EnterBattle; SetupTutorialStep moves it past that value.
    /// </summary>
    private bool inTutorial
    {
        get { return PlayerPrefs.HasKey("MtwyTutorialKey") && PlayerPrefs.GetInt("MtwyTutorialKey") == Def.EnterBattle; }
    }


    /// <summary>
    /// Advances the tutorial step (a no-op if it was already done), releases the singleton slot and
    /// drops references, including the static shaders.
    /// </summary>
    void OnDestroy()
    {
        SetupTutorialStep();

        if (MonoSingleton<BattleManager>._instance != null)
            MonoSingleton<BattleManager>._instance = null;

        leftR = null;
        rightR = null;
        leftAnim = null;
        rightAnim = null;
        leftGo = null;
        rightGo = null;
        leftProfile = null;
        rightProfile = null;
        leftHudTextLocation = null;
        rightHudTextLocation = null;
        leftMoveTargetLocation = null;
        rightMoveTargetLocation = null;
        bossSkillData = null;
        textShader = null;
        nguiShader = null;
    }

    /// <summary>
    /// Without a GlobalManager this returns early, leaving the menus, fader and shaders unset, so
    /// TriggerBattle then fails on guiFader.
    /// </summary>
    void Awake()
    {
        if (MonoSingleton<GlobalManager>.Instance == null) return;

        battleMenu = FindObjectOfType<BattleMenu>();
        baseMenu = FindObjectOfType<BaseMenu>();
        guiFader = MonoSingleton<GlobalManager>.Instance.guiFader;
        textShader = Shader.Find("GUI/Text Shader");
        nguiShader = Shader.Find("Unlit/Transparent Colored");
        // bossName is static and is refreshed here from the current map part; TriggerBattle and
        // the reward code compare against it.
        bossName = MonoSingleton<GlobalManager>.Instance.GetMapPart().bossName;
    }

    /// <summary>
    /// Resets per-battle counters, loads both sides' data and starts the fade. The rest of the
    /// setup runs in TriggerBattleFadeInEnd once the fade completes.
    /// </summary>
    public void TriggerBattle(string leftKey, string rightKey)
    {
        lastDamage = 0;
        turns = 0;
        inTurn = Def.playerTurn;
        leftK = leftKey;
        rightK = rightKey;
        bossBattle = rightK == bossName;

        // The role comes from UserManager's profile and DB entry, and the monster's stats from
        // CloneMonsterProfileInDB, so the changes below apply only to the returned monster profile
        // object.
        leftProfile = MonoSingleton<UserManager>.Instance.GetRoleProfile();
        leftR = MonoSingleton<UserManager>.Instance.GetRoleInDB();

        rightR = MonoSingleton<UserManager>.Instance.GetMonsterInDB(rightK);
        rightProfile = MonoSingleton<UserManager>.Instance.CloneMonsterProfileInDB(rightK);

        equipCombination = MonoSingleton<UserManager>.Instance.GetEquipCombinationType();

        // The King set lowers the monster's damage and defence to 70%, rounded; for example,
        // damage 50 becomes 35 and defence 20 becomes 14.
        switch (equipCombination)
        {
            case EquipCombinationTypes.King:
                rightProfile.damage=Mathf.RoundToInt(rightProfile.damage*0.7f);
                rightProfile.defence = Mathf.RoundToInt(rightProfile.defence*0.7f);
                break;
        }

        guiFader.Fade(true, 0.4f, TriggerBattleFadeInEnd);
    }

    /// <summary>
    /// Runs while the screen is faded. It fills the battle menu, swaps the map UI for the battle
    /// UI, spawns both fighters and hooks input, then fades back out one frame later.
    /// </summary>
    private void TriggerBattleFadeInEnd()
    {
        battleMenu.UpdateSkillBtnIcon();
        battleMenu.UpdateRoleLvLabel();
        battleMenu.UpdateFloorLabel();
        battleMenu.UpdateMonsterName("Lv" + rightProfile.level);

        baseMenu.goInMap.SetActive(false);
        battleMenu.rootGo.SetActive(true);

        battleMenu.healthBar.UpdateRolePanel();
        battleMenu.healthBar.UpdateMonsterPanel(rightK, rightProfile.health);
        battleMenu.UpdateMonsterIcon(rightR);

        // Bosses spawn at rightLocationBoss, except the boss keyed "minbing3", which uses the
        // normal right location.
        leftGo = NGUITools.AddChild(leftLocation.gameObject, MonoSingleton<GlobalManager>.Instance.GetRolePrefabInRoom(leftK));
        rightGo = NGUITools.AddChild(bossBattle && rightK != "minbing3" ? rightLocationBoss.gameObject : rightLocation.gameObject, MonoSingleton<GlobalManager>.Instance.monsterInRoom.GetGO(rightK));
        // The spawned prefabs must contain children named "pos_hudtext" and "pos_movetarget"; if
        // they do not, later uses of these transforms throw.
        leftHudTextLocation = leftGo.transform.FindChild("pos_hudtext");
        rightHudTextLocation = rightGo.transform.FindChild("pos_hudtext");
        leftMoveTargetLocation = leftGo.transform.FindChild("pos_movetarget");
        rightMoveTargetLocation = rightGo.transform.FindChild("pos_movetarget");
        // Parenting the buff tables to the role objects keeps the icons with them. CleanBattleObjs
        // restores the original parents before destroying the role objects.
        leftTable.transform.parent = leftGo.transform;
        rightTable.transform.parent = rightGo.transform;

        leftAnim = leftGo.GetComponentInChildren<RoleAnimInRoom>();
        rightAnim = rightGo.GetComponentInChildren<RoleAnimInRoom>();

        // The boss auto-skill is cloned once per battle; applyBossSkill reads its presence to
        // decide when the monster casts.
        if (bossBattle && rightR.autoSkill)
        {
            bossSkillData = rightR.secondSkill.Clone();
        }

        // Each time the input handler finishes, TargetAction runs the player's chosen action; the
        // input parameter is ignored.
        BattleInputHadler.handleInputEnd = (p) => TargetAction();

        // Waits one frame before fading out, so the newly spawned objects are in place when the
        // screen clears.
        MonoExtend.YieldOneFrame(this, TriggerBattleFadeOut);
    }

    /// <summary>
    /// Fades the cover away and then hands control to the input handler for the player's first
    /// turn.
    /// </summary>
    private void TriggerBattleFadeOut()
    {
        guiFader.Fade(false, 0.3f, TriggerBattleFadeOutEnd);
    }

    /// <summary>
    /// Starts the player's first turn by asking the input handler for input; later player turns are
    /// started the same way from TargetActionEnd.
    /// </summary>
    private void TriggerBattleFadeOutEnd()
    {        
        BattleInputHadler.Instance.HandleInput(BattleInputHadler.InputType.Type1);
    }

    /// <summary>
    /// A side is frozen while any of its buffs carries an AttackTimesDown event; a frozen side
    /// skips its action.
    /// </summary>
    private bool IsFreezing(bool left)
    {
        return IsInBuff(left, BattleEventTypes.AttackTimesDown);
    }

    /// <summary>
    /// A side is "darking" while any buff carries a HealthDown event; ApplySkillEnd uses this so
    /// the Dark set does not stack a second poison on the monster.
    /// </summary>
    private bool IsDarking(bool left)
    {
        return IsInBuff(left, BattleEventTypes.HealthDown);
    }

    /// <summary>
    /// Linear scan over every buff's skillEndEvents for the given type; an empty list gives false.
    /// </summary>
    private bool IsInBuff(bool left, BattleEventTypes t)
    {
        var buffs = left ? leftBuffs : rightBuffs;
        List<BattleEventData> skillEndEvents = null;
        for (int i = 0, max = buffs.Count; i < max; i++)
        {
            skillEndEvents = buffs[i].buff.skillEndEvents;
            for (int j = 0, max2 = skillEndEvents.Count; j < max2; j++)
            {
                if (skillEndEvents[j].type == t) return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs while the screen is covered after the result tip. It restores the map UI, forces a
    /// garbage collection, waits a frame, fades back in and then fires onFinished.
    /// </summary>
    private void FinishedBattleFadeOut()
    {
        battleMenu.rootGo.SetActive(false);
        baseMenu.goInMap.SetActive(true);
        baseMenu.UpdateRolePanel();
        // A full collection while the screen is covered keeps the pause from showing, since the
        // battle objects were destroyed just before.
        GC.Collect();
        MonoExtend.YieldOneFrame(this, () => 
        {
            guiFader.Fade(false, 0.3f, () =>
            {
                if (onFinished != null) onFinished();
            });
        });
        
    }

    /// <summary>
    /// Thin wrappers choosing which prefab list to search; both return false with a null prefab
    /// when no name matches.
    /// </summary>
    private bool GetBuffTokenPrefab(string prefabName, out GameObject prefab)
    {
        return GetGameObjectInList(buffTokenPrefabs, prefabName, out prefab);
    }

    private bool GetBuffFxPrefab(string prefabName, out GameObject prefab)
    {
        return GetGameObjectInList(buffFxPrefabs, prefabName, out prefab);
    }

    /// <summary>
    /// Returns the first entry whose GameObject name equals prefabName exactly; with no match it
    /// returns false and go stays null.
    /// </summary>
    private bool GetGameObjectInList(List<GameObject> list,string prefabName, out GameObject go)
    {
        go = null;
        for (int i = 0, max = list.Count; i < max; i++)
        {
            if (list[i].name == prefabName)
            {
                go = list[i];
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Magic set: a random roll multiplies the hit. r ≤ 0.05 gives ×10 (5%), r ≤ 0.15 gives ×5
    /// (10%), r ≤ 0.35 gives ×2 (20%), and the remaining 65% leaves it unchanged; for example, 12
    /// damage at r = 0.1 becomes 60.
    /// </summary>
    private void MagicEquipCombinationAffect(ref int dmg)
    {
        var r = UnityEngine.Random.value;
        if (r <= 0.05f) dmg *= 10;
        else if (r <= 0.15f) dmg *= 5;
        else if (r <= 0.35f) dmg *= 2;
    }

    /// <summary>
    /// Scales damage for skills 1 and 2 by the input handler's per-type factors; skill 0 and plain
    /// attacks are unchanged.
    /// </summary>
    private void SkillInputDmgAffect(ref int dmg)
    {
        if (applySkillId == 1) dmg = Mathf.RoundToInt(dmg * BattleInputHadler.type2DmgScale);
        else if (applySkillId == 2) dmg = Mathf.RoundToInt(dmg * BattleInputHadler.type3DmgScale);
    }

    /// <summary>
    /// Handles Spine animation events from whichever side is acting. Each "combo" event is one hit,
    /// so an animation with several combo keys deals several hits. "fxSound" events play the sound
    /// named in the event string.
    /// </summary>
    private void HandleSpineEvents(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        switch (e.Data.Name)
        {
            case "combo":

                int dmg = 0;
                // Player hits change only rightProfile; monster hits change only leftProfile. The
                // side is chosen by inTurn, not by which animation raised the event.
                if (inPlayerTurn)
                {
                    // Skill 0 goes to neither branch below; it is the buff skill handled in
                    // ApplySkillEnd and deals no combo damage.
                    if (applySkillId > 0) // is skill
                    {
                        // Skill damage comes from the cloned skill, using the level stored in the
                        // role's skill list at this index and the two stats, then input scaling, a
                        // floor of 1 and the Magic roll.
                        dmg = leftSkill.CalculateDamange(leftProfile.skillList[applySkillId].val, leftProfile.damage, rightProfile.defence);
                        SkillInputDmgAffect(ref dmg);
                        if (dmg <= 0) dmg = 1;
                        switch (equipCombination)
                        {
                            case EquipCombinationTypes.Magic:
                                MagicEquipCombinationAffect(ref dmg);
                                break;
                        }
                        if (dmg <= 0) dmg = 1;
                        rightProfile.health -= dmg;
                        if (rightProfile.health < 0) rightProfile.health = 0;
                        hudTipRight.Add("-" + dmg, Def.hudColorRed, rightHudTextLocation.position);
                        PlayFxSound("beiji_fx");
                        // Golden may repeat the same hit as a bonus; it reads dmg without changing
                        // it, so lastDamage records the single hit.
                        GoldenEquipCombinationAffect(ref dmg);
                        lastDamage = dmg;
                        rightAnim.PunchPosition(false);
                        rightAnim.Wound();
                    }
                    else if (applySkillId < 0) // not skill
                    {
                        // Plain attack: attacker damage minus defender defence, then the color
                        // modifier, a floor of 1 and the Magic roll. For example, damage 30
                        // against defence 12 is 18, and with a yellow color it becomes
                        // RoundToInt(14.4) = 14.
                        dmg = leftProfile.damage - rightProfile.defence;
                        ColorDmgAffect(ref dmg);
                        if (dmg <= 0) dmg = 1;
                        switch (equipCombination)
                        {
                            case EquipCombinationTypes.Magic:
                                MagicEquipCombinationAffect(ref dmg);
                                break;
                        }
                        rightProfile.health -= dmg;
                        if (rightProfile.health < 0) rightProfile.health = 0;
                        hudTipRight.Add("-" + dmg, Def.hudColorRed, rightHudTextLocation.position);
                        PlayFxSound("beiji_fx");
                        GoldenEquipCombinationAffect(ref dmg);
                        lastDamage = dmg;
                        rightAnim.PunchPosition(false);
                        rightAnim.Wound();
                    }
                } // monster attack
                else
                {
                    // Any monster skill id (TargetAction sets 0) uses bossSkillData at level 1;
                    // otherwise damage is the monster's damage minus the role's defence.
                    if (applySkillId >= 0) // is skill
                    {
                        dmg = bossSkillData.CalculateDamange(1, rightProfile.damage, leftProfile.defence);
                        Debug.Log("boss skill dmg = " + dmg);
                    } // not skill
                    else
                    {
                        dmg = rightProfile.damage - leftProfile.defence;
                    }

                    // The first floor keeps the value passed to the shields positive; the second
                    // floor applies after the shields have absorbed part of the hit.
                    if (dmg <= 0) dmg = 1;

                    // Player shields (OffsetDamage buffs) absorb the hit before health is reduced;
                    // health is then clamped at 0 for the loss check.
                    ApplyOffsetDmgAffect(ref dmg);

                    if (dmg <= 0) dmg = 1;
                    leftProfile.health -= dmg;
                    if (leftProfile.health < 0) leftProfile.health = 0;
                    hudTipLeft.Add("-" + dmg, Def.hudColorRed, leftHudTextLocation.position);
                    lastDamage = dmg;
                    leftAnim.PunchPosition(true);
                    leftAnim.Wound();

                    PlayFxSound("beiji_fx");
                }
                break;
            // Lets animations trigger their own sounds; an empty or null string is ignored.
            case "fxSound":
                if (!string.IsNullOrEmpty(e.String)) PlayFxSound(e.String);
                break;
        }
    }

    /// <summary>
    /// Yellow keeps 80% and red 60% of a plain hit. Any other value leaves the hit unchanged, and
    /// color is cleared so the modifier applies to one hit only.
    /// </summary>
    private void ColorDmgAffect(ref int dmg)
    {
        if(color == Def.yellow) dmg = Mathf.RoundToInt(dmg * 0.8f);
        else if (color == Def.red) dmg = Mathf.RoundToInt(dmg * 0.6f);

        color = -1;
    }

    /// <summary>
    /// Golden set: only when the monster survived the hit, a 20% roll deals the same amount again
    /// with its own hud text and sound, clamped at 0.
    /// </summary>
    private void GoldenEquipCombinationAffect(ref int dmg)
    {
        if (rightProfile.health > 0)
        {
            switch (equipCombination)
            {
                case EquipCombinationTypes.Golden:
                    if(UnityEngine.Random.value <= 0.2f)
                    {
                        rightProfile.health -= dmg;
                        if (rightProfile.health < 0) rightProfile.health = 0;
                        hudTipRight.Add("-" + dmg, Def.hudColorRed, rightHudTextLocation.position);
                        PlayFxSound("beiji_fx");
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Runs each player OffsetDamage buff against the incoming hit in list order. A shield that
    /// covers the hit leaves damage 1; a shield that falls short lets the rest through and drops to
    /// 0. Shields that reach 0 are removed after the scan.
    /// </summary>
    private void ApplyOffsetDmgAffect(ref int dmg)
    {
        // Broken shields are collected first and removed after the loop, because removing from
        // leftBuffs inside the loop would shift the indexes being iterated.
        var brokenShields = new List<BuffC>();
        for (int i = 0, max = leftBuffs.Count; i < max; i++)
        {
            BuffC buffC = leftBuffs[i];
            SkillData skillData = buffC.buff;
            List<BattleEventData> skillEndEvents = skillData.skillEndEvents;
            BattleEventData bed = null;

            for (int j = 0, max2 = skillEndEvents.Count; j < max2; j++)
            {
                bed = skillEndEvents[j];

                switch (bed.type)
                {
                    case BattleEventTypes.OffsetDamage:
                        
                        if (dmg < 0) dmg = 0;
                        // The shield covers the hit. For example, shield 50 against 30 leaves
                        // shield 20 and damage 1, and attackTurns is set to 1 so CleanDeadBuff
                        // keeps it. Shield 30 against 30 reaches 0 and is marked broken below.
                        if (bed.intValue >= dmg)
                        {
                            bed.intValue -= dmg;
                            dmg = 1;
                            skillData.attackTurns = 1;
                        }
                        else if (dmg > bed.intValue)
                        {
                            // The shield falls short. For example, shield 20 against 30 lets 10
                            // through, and the shield is emptied and its turns zeroed.
                            dmg = dmg - bed.intValue;
                            bed.intValue = 0;
                            skillData.attackTurns = 0;
                        }

                        // Contains prevents adding the same entry twice when one buff holds more
                        // than one OffsetDamage event.
                        if (bed.intValue <= 0 && !brokenShields.Contains(buffC)) brokenShields.Add(buffC);

                        break;
                }
            }
        }

        // Removes broken shields from the list and calls Delete on each.
        for (int i = 0, max = brokenShields.Count; i < max; i++)
        {
            BuffC buffC = brokenShields[i];
            leftBuffs.Remove(buffC);
            buffC.Delete();
        }
    }

    /// <summary>
    /// Looks up a clip by name in GlobalManager and plays it through NGUI only when one is found.
    /// </summary>
    private void PlayFxSound(string sound)
    {
        var clip = MonoSingleton<GlobalManager>.Instance.GetFxSound(sound);
        if (clip != null) NGUITools.PlaySound(clip);
    }

    /// <summary>
    /// Reapplies the player's buff percentages to leftProfile's damage and defence during the
    /// player's turn. Each step uses the value left by the step before. For example, damage 100
    /// with DamageUp 0.2 becomes 120, and a later DamageDown 0.1 makes it 120 - 12 = 108.
    /// </summary>
    private void RefreshDmgAndDef()
    {
        // Monster-side stat changes are applied directly elsewhere (TargetMoveBackEnd), so this
        // only ever touches the player.
        if (!inPlayerTurn) return;

        var buffs = leftBuffs;
        var attacker = leftProfile;
        // Called first, so the percentages below work on the damage and defence this call leaves
        // in leftProfile.
        MonoSingleton<UserManager>.Instance.UpdateRoleDamageAndDefence();

        SkillData buff = null;
        List<BattleEventData> events = null;
        BattleEventData e = null;

        for (int i = 0, max = buffs.Count; i < max; i++)
        {
            buff = buffs[i].buff;
            // A skill's entries share one clone (one per event): its events count once.
            if (buffs.FindIndex(b => b.buff == buff) < i) continue;
            events = buff.skillEndEvents;

            for (int j = 0, max2 = events.Count; j < max2; j++)
            {
                e = events[j];

                switch (e.type)
                {
                    case BattleEventTypes.DamageUp:
                        attacker.damage += Mathf.RoundToInt(attacker.damage * e.floatValue);
                      
                        break;
                    case BattleEventTypes.DefenceUp:
                        attacker.defence += Mathf.RoundToInt(attacker.defence * e.floatValue);
                        break;
                    case BattleEventTypes.DamageDown:
                        attacker.damage -= Mathf.RoundToInt(attacker.damage * e.floatValue);
                        break;
                    case BattleEventTypes.DefenceDown:
                        attacker.defence -= Mathf.RoundToInt(attacker.defence * e.floatValue);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Removes the current side's buffs whose attackTurns reached 0 or below. All entries sharing
    /// one SkillData share its counter and so leave together. The table is then told to re-lay-out
    /// the remaining tokens.
    /// </summary>
    private void CleanDeadBuff()
    {
        var buffs = inPlayerTurn ? leftBuffs : rightBuffs;
        var table = inPlayerTurn ? leftTable : rightTable;
        // Iterates backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int i = buffs.Count - 1; i >= 0; i--)
        {
            var buffC = buffs[i];
            if (buffC.buff.attackTurns <= 0)
            {
                buffs.RemoveAt(i);
                buffC.Delete();
            }
        }
        table.repositionNow = true;
    }

    /// <summary>
    /// Tweens the attacker to the opponent's move target in 0.3s. iTween then calls
    /// TargetMoveForwardEnd on this object by name, so renaming that method breaks the chain.
    /// </summary>
    private void TargetMoveForward(GameObject target, Vector3 position)
    {
        iTween.MoveTo(target, iTween.Hash("time", 0.3f, "position", position, "easeType", iTween.EaseType.linear, "oncomplete", "TargetMoveForwardEnd", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Starts the acting side's animation once it is in position. It hooks combo events, drops last
    /// action's skill clones and plays either the chosen skill, ending in ApplySkillEnd, or a plain
    /// attack, ending in ApplyAttackEnd.
    /// </summary>
    private void TargetMoveForwardEnd()
    {
        var anim = inPlayerTurn ? leftAnim : rightAnim;
        anim.RemoveEvent(HandleSpineEvents); //防止添加多次
        anim.AddEvent(HandleSpineEvents);
        // Skill clones from the previous action are destroyed here, so only the current action's
        // clone exists.
        if (leftSkill != null) Destroy(leftSkill.gameObject);
        if (rightSkill != null) Destroy(rightSkill.gameObject);
        leftSkill = null;
        rightSkill = null;
        if (applySkillId >= 0)
        {
            anim.onSkillFinished = ApplySkillEnd;
            anim.PlaySkill(applySkillId);
            if (inPlayerTurn)
            {
                // The player's skill clone matches the skill index; any other index leaves
                // leftSkill null.
                if (applySkillId == 0) leftSkill = leftR.firstSkill.Clone();
                else if (applySkillId == 1) leftSkill = leftR.secondSkill.Clone();
                else if (applySkillId == 2) leftSkill = leftR.thirdSkill.Clone();
            }
            else
            {
                // The monster's skill events come from its second skill; with no second skill
                // rightSkill stays null.
                rightSkill = rightR.secondSkill != null ? rightR.secondSkill.Clone() : null;
            }
        }
        else
        {
            anim.onAttackFinished = ApplyAttackEnd;
            anim.PlayAttack();
        }
    }

    /// <summary>
    /// Runs after a plain attack animation. The player side may freeze the monster through the Snow
    /// set; the monster side runs its attack-end events. Either side then moves back or goes
    /// straight to TargetMoveBackEnd.
    /// </summary>
    private void ApplyAttackEnd()
    {
        if (inPlayerTurn)
        {
            switch (equipCombination)
            {
                case EquipCombinationTypes.Snow:
                    // Snow set: 20% chance per plain attack to freeze the monster for one turn,
                    // unless it is already frozen.
                    if (UnityEngine.Random.value <= 0.2f)
                    {
                        if (!IsFreezing(false))
                        {
                            var freezeEvent = new BattleEventData();
                            freezeEvent.type = BattleEventTypes.AttackTimesDown;
                            // The freeze is a runtime SkillData on its own GameObject with one
                            // AttackTimesDown event and attackTurns 1; it has an effect object and
                            // no token.
                            var skillEnd = new GameObject("freezing buff in rightBuffList").AddComponent<SkillData>();
                            skillEnd.attackTurns = 1;
                            skillEnd.skillEndEvents.Add(freezeEvent);
                            GameObject fxPrefab = null;
                            GameObject fx = null;
                            // The effect is placed where the monster's spawn point appears on
                            // screen, converted from UI space into the effect camera's world.
                            if (GetBuffFxPrefab("freezing", out fxPrefab)) fx = Instantiate(fxPrefab, fxCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(rightLocation.position)), Quaternion.identity) as GameObject;
                            rightBuffs.Add(new BuffC(skillEnd, null, fx));
                        }
                    }
                    break;
            }

            battleMenu.healthBar.UpdateMonsterPanel(rightR.key, rightProfile.health);

            if (moveForward) TargetMoveBack(leftGo, leftLocation.position);
        }
        else
        {
            
            // Monster attack-end events: a successful AttackTimesUp grants one extra action, and a
            // successful AttackTimesDown freezes the player for one turn unless the player is
            // already frozen.
            List<BattleEventData> skillEndEvents = rightR.attackEndEvents;
            BattleEventData e = null;
            for (int i = 0, max = skillEndEvents.Count; i < max; i++)
            {
                e = skillEndEvents[i];

                switch (e.type)
                {
                    case BattleEventTypes.AttackTimesUp:
                        if (e.Try()) monsterAttackMoreOnce = true;
                        break;
                    case BattleEventTypes.AttackTimesDown:
                        if (e.Try())
                        {
                            if (!IsFreezing(true))
                            {
                                var freezeEvent = new BattleEventData();
                                freezeEvent.type = BattleEventTypes.AttackTimesDown;
                                var skillEnd = new GameObject("freezing buff in leftBuffList").AddComponent<SkillData>();
                                skillEnd.attackTurns = 1;
                                skillEnd.skillEndEvents.Add(freezeEvent);
                                GameObject fxPrefab = null;
                                GameObject fx = null;
                                if (GetBuffFxPrefab("freezing", out fxPrefab)) fx = Instantiate(fxPrefab, fxCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(leftLocation.position)), Quaternion.identity) as GameObject;
                                leftBuffs.Add(new BuffC(skillEnd, null, fx));
                            }
                        }
                        break;
                }
            }

            battleMenu.healthBar.UpdateRolePanel();

            if (moveForward) TargetMoveBack(rightGo, rightLocation.position);
        }

        // Without a move there is no tween completion callback, so the end step is called
        // directly; with a move, iTween calls it when the move-back finishes.
        if (!moveForward) TargetMoveBackEnd();        
    }

    /// <summary>
    /// Runs after a skill animation. Player skills 1 and 2 trigger the Snow or Dark set effects;
    /// skill 0 adds or refreshes the first skill's buff. Monster skills apply their events as buffs
    /// on the player. Either side then moves back or ends directly.
    /// </summary>
    private void ApplySkillEnd()
    {
        if (inPlayerTurn)
        {
            if (applySkillId >= 0)
            {
                if (applySkillId > 0)
                {
                    switch (equipCombination)
                    {
                        case EquipCombinationTypes.Snow:
                            if (UnityEngine.Random.value <= 0.2f)
                            {
                                if (!IsFreezing(false))
                                {
                                    var freezeEvent = new BattleEventData();
                                    freezeEvent.type = BattleEventTypes.AttackTimesDown;
                                    var skillEnd = new GameObject("freezing buff in rightBuffList").AddComponent<SkillData>();
                                    skillEnd.attackTurns = 1;
                                    skillEnd.skillEndEvents.Add(freezeEvent);
                                    GameObject fxPrefab = null;
                                    GameObject fx = null;
                                    if (GetBuffFxPrefab("freezing", out fxPrefab)) fx = Instantiate(fxPrefab, fxCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(rightLocation.position)), Quaternion.identity) as GameObject;
                                    rightBuffs.Add(new BuffC(skillEnd, null, fx));
                                }
                            }
                            break;
                        // Dark set: every player skill 1 or 2 poisons the monster for 3 turns,
                        // unless it is already poisoned; there is no random roll.
                        case EquipCombinationTypes.Dark:
                            if (!IsDarking(false))
                            {
                                var darkEvent = new BattleEventData();
                                darkEvent.type = BattleEventTypes.HealthDown;
                                darkEvent.floatValue = 0.1f; //固定扣除10%血         
                                var skillEnd = new GameObject("darking buff in rightBuffList").AddComponent<SkillData>();
                                skillEnd.attackTurns = 3;
                                skillEnd.skillEndEvents.Add(darkEvent);
                                GameObject tokenPrefab = null;
                                GameObject token = null;
                                if (GetBuffTokenPrefab("hpDown", out tokenPrefab))
                                {
                                    token = NGUITools.AddChild(rightTable.gameObject, tokenPrefab);
                                    rightTable.repositionNow = true;
                                }
                                rightBuffs.Add(new BuffC(skillEnd, token, null));
                            }
                            break;
                    }
                }
                else
                {                    
                    // If the first skill's buff is already active (matched by sKey), it is
                    // refreshed instead of added again. The last matching entry wins.
                    SkillData existsBuffSkill = null;
                    for(int i =0,max = leftBuffs.Count; i < max; i++)
                    {
                        if(leftBuffs[i].buff.sKey == leftR.firstSkill.sKey)
                        {
                            existsBuffSkill = leftBuffs[i].buff;
                        }
                    }

                    if(existsBuffSkill != null)
                    {
                        //reset turns
                        if (existsBuffSkill.timesOverlay) existsBuffSkill.attackTurns += leftR.firstSkill.attackTurns;
                        else existsBuffSkill.attackTurns = leftR.firstSkill.attackTurns;
                        //reset paras
                        if(existsBuffSkill.affectOverlay)
                        {
                            // Events are paired by index with the first skill's events; the clone
                            // and the template hold them in the same order and count.
                            var existsEvents = existsBuffSkill.skillEndEvents;
                            var firstSkillEvents = leftR.firstSkill.skillEndEvents;
                            for (int i = 0, max = existsEvents.Count; i < max; i++)
                            {
                                var t = firstSkillEvents[i];
                                // Mary's shield is recomputed rather than added: base + (skill
                                // level - 1) × RoundToInt(floatValue). For example, base 40,
                                // floatValue 10 and level 3 give 40 + 2 × 10 = 60.
                                if (t.type == BattleEventTypes.OffsetDamage && MonoSingleton<UserManager>.Instance.profile.currentRole == (int)RoleProfile.RoleName.Mary)
                                    existsEvents[i].intValue = firstSkillEvents[i].intValue + (leftProfile.skillList[0].val - 1) * Mathf.RoundToInt(firstSkillEvents[i].floatValue);
                                else
                                {
                                    existsEvents[i].floatValue += firstSkillEvents[i].floatValue;
                                    existsEvents[i].intValue += firstSkillEvents[i].intValue;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A fresh clone gets one BuffC entry per event, all sharing this clone.
                        // Tokens and effects are created only for Mary's shield and Miller's
                        // attack and defence boosts.
                        var skillEnd = leftR.firstSkill.Clone();
                        var skillEndEvents = skillEnd.skillEndEvents;
                        BattleEventData e = null;
                        for (int i = 0, max = skillEndEvents.Count; i < max; i++)
                        {
                            e = skillEndEvents[i];
                            GameObject tokenPrefab = null;
                            GameObject token = null;
                            GameObject fxPrefab = null;
                            GameObject fx = null;

                            switch (e.type)
                            {
                                case BattleEventTypes.OffsetDamage:
                                    if (MonoSingleton<UserManager>.Instance.profile.currentRole == (int)RoleProfile.RoleName.Mary)
                                    {
                                        skillEndEvents[i].intValue += (leftProfile.skillList[0].val - 1) * Mathf.RoundToInt(skillEndEvents[i].floatValue);
                                        if (GetBuffFxPrefab("offsetDmg", out fxPrefab)) fx = NGUITools.AddChild(leftGo, fxPrefab);
                                    }
                                    break;
                                case BattleEventTypes.DamageUp:
                                    if (MonoSingleton<UserManager>.Instance.profile.currentRole == (int)RoleProfile.RoleName.Miller)
                                    {                                    
                                        if (GetBuffTokenPrefab("dmgUp", out tokenPrefab))
                                        {
                                            token = NGUITools.AddChild(leftTable.gameObject, tokenPrefab);
                                            leftTable.repositionNow = true;
                                        }
                                    }
                                    break;
                                case BattleEventTypes.DefenceUp:
                                    if (MonoSingleton<UserManager>.Instance.profile.currentRole == (int)RoleProfile.RoleName.Miller)
                                    {                                    
                                        if (GetBuffTokenPrefab("defUp", out tokenPrefab))
                                        {
                                            token = NGUITools.AddChild(leftTable.gameObject, tokenPrefab);
                                            leftTable.repositionNow = true;
                                        }
                                    }
                                    break;
                            }

                            leftBuffs.Add(new BuffC(skillEnd, token, fx));

                        }
                    }
                    // Recomputes the player's stats at once so a new or refreshed damage or
                    // defence buff takes effect this turn.
                    RefreshDmgAndDef();
                }
            }

            battleMenu.healthBar.UpdateMonsterPanel(rightR.key, rightProfile.health);

            if (moveForward) TargetMoveBack(leftGo, leftLocation.position);
        }
        else // monster attack
        {
            // Each event on the monster's skill becomes a separate player buff. Damage, defence
            // and health reductions last 2 turns; the health reduction takes 10% of current health
            // per turn.
            if (applySkillId >= 0)
            {
                var skillEndEvents = rightSkill.skillEndEvents;
                BattleEventData e = null;
                for (int i = 0, max = skillEndEvents.Count; i < max; i++)
                {
                    e = skillEndEvents[i];

                    switch (e.type)
                    {
                        case BattleEventTypes.AttackTimesDown:
                            if (e.Try())
                            {
                                if (!IsFreezing(true))
                                {
                                    var freezeEvent = new BattleEventData();
                                    freezeEvent.type = BattleEventTypes.AttackTimesDown;
                                    var skillEnd = new GameObject("freezing buff in leftBuffList").AddComponent<SkillData>();
                                    skillEnd.attackTurns = 1;
                                    skillEnd.skillEndEvents.Add(freezeEvent);
                                    GameObject fxPrefab = null;
                                    GameObject fx = null;
                                    if (GetBuffFxPrefab("freezing", out fxPrefab)) fx = Instantiate(fxPrefab, fxCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(leftLocation.position)), Quaternion.identity) as GameObject;
                                    leftBuffs.Add(new BuffC(skillEnd, null, fx));
                                }
                            }
                            break;
                        case BattleEventTypes.DamageDown:
                            var dmgDownSkillEnd = new GameObject("DamageDown Buff In LeftBuffList").AddComponent<SkillData>();
                            dmgDownSkillEnd.attackTurns = 2;
                            var dmgDownEvent = new BattleEventData();
                            dmgDownEvent.type = BattleEventTypes.DamageDown;
                            dmgDownSkillEnd.skillEndEvents.Add(dmgDownEvent);
                            GameObject tokenPrefab1 = null;
                            GameObject token1 = null;
                            GameObject fx1 = null;
                            if (GetBuffTokenPrefab("dmgDown", out tokenPrefab1))
                            {
                                token1 = NGUITools.AddChild(leftTable.gameObject, tokenPrefab1);
                            }
                            leftTable.repositionNow = true;
                            leftBuffs.Add(new BuffC(dmgDownSkillEnd, token1, fx1));
                            break;
                        case BattleEventTypes.DefenceDown:
                            var defDownSkillEnd = new GameObject("DefenceDown Buff In LeftBuffList").AddComponent<SkillData>();
                            defDownSkillEnd.attackTurns = 2;
                            var defDownEvent = new BattleEventData();
                            defDownEvent.type = BattleEventTypes.DefenceDown;
                            defDownSkillEnd.skillEndEvents.Add(defDownEvent);
                            GameObject tokenPrefab2 = null;
                            GameObject token2 = null;
                            GameObject fx2 = null;
                            if (GetBuffTokenPrefab("defDown", out tokenPrefab2))
                            {
                                token2 = NGUITools.AddChild(leftTable.gameObject, tokenPrefab2);
                            }
                            leftTable.repositionNow = true;
                            leftBuffs.Add(new BuffC(defDownSkillEnd, token2, fx2));
                            break;
                        
                        case BattleEventTypes.HealthDown:
                            var hpDownSkillEnd = new GameObject("healthdown buff in leftBuffList").AddComponent<SkillData>();
                            hpDownSkillEnd.attackTurns = 2;
                            var healthDownEvent = new BattleEventData();
                            healthDownEvent.type = BattleEventTypes.HealthDown;
                            healthDownEvent.floatValue = 0.1f;//固定扣除10%血    
                            hpDownSkillEnd.skillEndEvents.Add(healthDownEvent);
                            GameObject tokenPrefab3 = null;
                            GameObject token3 = null;
                            GameObject fx3 = null;
                            if (GetBuffTokenPrefab("hpDown", out tokenPrefab3))
                            {
                                token3 = NGUITools.AddChild(leftTable.gameObject, tokenPrefab3);
                            }
                            leftTable.repositionNow = true;
                            leftBuffs.Add(new BuffC(hpDownSkillEnd, token3, fx3));
                            break;
                    }
                }
            }

            battleMenu.healthBar.UpdateRolePanel();

            if (moveForward) TargetMoveBack(rightGo, rightLocation.position);
        }

        if (!moveForward) TargetMoveBackEnd();
    }

    /// <summary>
    /// Tweens back to the spawn position in 0.25s; iTween calls TargetMoveBackEnd on this object by
    /// name when done.
    /// </summary>
    private void TargetMoveBack(GameObject target, Vector3 position)
    {
        iTween.MoveTo(target, iTween.Hash("time", 0.25f, "position", position, "easeType", iTween.EaseType.linear, "oncomplete", "TargetMoveBackEnd", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// The player's action ends after 0.3s. The monster first applies its permanent attack-end stat
    /// gains and then, after 0.3s, either acts again (extra attack) or ends its turn.
    /// </summary>
    private void TargetMoveBackEnd()
    {
        if (inPlayerTurn)
        {
            MonoExtend.YieldSeconds(this, 0.3f, TargetActionEnd);
        }
        else
        {
            // These gains add intValue to the monster's profile after every monster action, so
            // they accumulate over the fight; the effects are destroyed after 1s.
            var skillEndEvents = rightR.attackEndEvents;
            BattleEventData e = null;
            for (int i = 0, max = skillEndEvents.Count; i < max; i++)
            {
                e = skillEndEvents[i];

                switch (e.type)
                {
                    case BattleEventTypes.DamageUp:
                        rightProfile.damage += e.intValue;
                        GameObject fxPrefab = null;
                        GameObject fx = null;
                        if (GetBuffFxPrefab("dmgUp", out fxPrefab))
                        {
                            fx = Instantiate(fxPrefab, fxCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(rightHudTextLocation.position)), Quaternion.identity) as GameObject;
                            Destroy(fx, 1f);
                        }
                        hudTipRight.Add("ATK +" + e.intValue, Def.hudColorGreen, rightHudTextLocation.position);
                        break;
                    case BattleEventTypes.DefenceUp:
                        rightProfile.defence += e.intValue;
                        GameObject fxPrefab1 = null;
                        GameObject fx1 = null;
                        if (GetBuffFxPrefab("defUp", out fxPrefab1))
                        {
                            fx1 = Instantiate(fxPrefab1, fxCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(rightHudTextLocation.position)), Quaternion.identity) as GameObject;
                            Destroy(fx1, 1f);
                        }
                        hudTipRight.Add("DEF +" + e.intValue, Def.hudColorYellow, rightHudTextLocation.position);
                        break;
                }
            }            

            MonoExtend.YieldSeconds(this, 0.3f, () =>
            {
                // A repeat calls TargetAction while inTurn is still the monster's, and
                // TargetAction clears monsterAttackMoreOnce, so a repeat only continues if another
                // roll succeeds.
                if (monsterAttackMoreOnce) TargetAction();
                else TargetActionEnd();
            });
        }
    }

    /// <summary>
    /// Decrements attackTurns once per shared SkillData for the acting side. Buffs whose entry
    /// carries an "offsetDmg" effect are skipped; their lifetime is managed by
    /// ApplyOffsetDmgAffect.
    /// </summary>
    private void BuffTurnsCounter()
    {
        var buffs = inPlayerTurn ? leftBuffs : rightBuffs;
        for (int i = 0, max = buffs.Count; i < max; i++)
        {
            if (buffs[i].fx != null && buffs[i].fx.name.Contains("offsetDmg")) continue;
            // The lambda reads buffs[i] during FindIndex itself, so the captured i is still the
            // current index.
            if (buffs.FindIndex(b => b.buff == buffs[i].buff) < i) continue;
            buffs[i].buff.attackTurns -= 1;
        }
    }

    /// <summary>
    /// Applies every HealthDown event on one side: each takes RoundToInt(health × floatValue). For
    /// example, 250 health at 0.1 loses 25. Health never goes below 1 from this, so poison alone
    /// cannot end the battle.
    /// </summary>
    private void ApplyDarkAffect(bool left)
    {
        List<BattleEventData> skillEndEvents = null;
        List<BuffC> buffs = null;
        UITipInBattle tip = null;
        RoleProfile profile = null;
        Transform hudLocation = null;
        if (left)
        {
            buffs = leftBuffs;
            profile = leftProfile;
            hudLocation = leftHudTextLocation;
            tip = hudTipLeft;
        }
        else
        {
            buffs = rightBuffs;
            profile = rightProfile;
            hudLocation = rightHudTextLocation;
            tip = hudTipRight;
        }
        for (int i = 0, max = buffs.Count; i < max; i++)
        {           
            skillEndEvents = buffs[i].buff.skillEndEvents;
            for (int j = 0, max2 = skillEndEvents.Count; j < max2; j++)
            {
                if (skillEndEvents[j].type == BattleEventTypes.HealthDown)
                {
                    int darkDmg = Mathf.RoundToInt(profile.health * skillEndEvents[j].floatValue);
                    profile.health -= darkDmg;
                    tip.Add("-" + darkDmg, Def.hudColorRed, hudLocation.position);
                    if (profile.health <= 0)
                    {
                        profile.health = 1;
                    }
                }
            }
        }        
    }

    /// <summary>
    /// Starts one action for the side in turn. It applies poison and turn counting first, skips the
    /// action when the side is frozen (or the player gave no input), picks the monster's skill or
    /// attack, and then moves forward or starts the animation at once.
    /// </summary>
    private void TargetAction()
    {
        monsterAttackMoreOnce = false;

        RoleAnimInRoom anim = null;
        GameObject target = null;
        Vector3 targetPosition = Vector3.zero;

        if (inPlayerTurn)
        {
            // turns counts player actions only and is incremented before applyBossSkill is next
            // read in the monster turn.
            turns++;                        
            anim = leftAnim;
            target = leftGo;
            targetPosition = rightMoveTargetLocation.position;
            ApplyDarkAffect(true);
            BuffTurnsCounter();
            // A player without input or frozen skips straight to TargetActionEnd, which still
            // cleans buffs and hands the turn over.
            if (noInputs || IsFreezing(true))
            {
                TargetActionEnd();
                return;
            }
        }
        else
        {
            anim = rightAnim;
            target = rightGo;
            targetPosition = leftMoveTargetLocation.position;
            ApplyDarkAffect(false);

            // A one-turn freeze survives the first frozen monster turn (1 → 0 below). At the next
            // monster turn this clean removes the 0-turn freeze before the check, so the monster
            // loses exactly one action.
            if (IsFreezing(false)) CleanDeadBuff();
            BuffTurnsCounter();

            if (IsFreezing(false))
            {
                TargetActionEnd();
                return;
            }
            // The monster uses skill index 0 on boss-skill turns and a plain attack otherwise; any
            // earlier value is overwritten.
            if (applyBossSkill)
            {
                applySkillId = 0;                
            }
            else
            {
                applySkillId = -1;
            }
        }
        
        // Whether the actor walks to the target comes from the animation's plain-attack setting or
        // from the chosen skill's entry in anim.all.
        if (applySkillId < 0) moveForward = anim.moveForward;
        else
        {
            moveForward = anim.all[applySkillId].moveForward;
            if (inPlayerTurn)
            {
                // Each player skill use adds one to the persistent "skillTimes" preference.
                int skillTimes = MonoSingleton<UserManager>.Instance.userPrefs.GetInt("skillTimes");
                MonoSingleton<UserManager>.Instance.userPrefs.SetInt("skillTimes", skillTimes + 1);
            }
        }

        if (moveForward) TargetMoveForward(target, targetPosition);
        else TargetMoveForwardEnd();
    }

    /// <summary>
    /// Saved startingRenderQueue values, one per panel in pnls order.
    /// </summary>
    private List<int> queues = new List<int>();    

    /// <summary>
    /// Stores each panel's queue and lowers it by 2000. ResetPanelRenderQueues restores by index,
    /// so it must follow this call with pnls unchanged.
    /// </summary>
    private void AdjustPanelRenderQueues()
    {
        queues.Clear();
        for (int i = 0, max = pnls.Count; i < max; i++)
        {
            queues.Add(pnls[i].startingRenderQueue);
            pnls[i].startingRenderQueue -= 2000;
        }
    }

    private void ResetPanelRenderQueues()
    {
        for (int i = 0, max = pnls.Count; i < max; i++)
        {
            pnls[i].startingRenderQueue = queues[i];
        }
    }

    /// <summary>
    /// Picks a uniformly random equipment of the set type; Random.Range excludes the upper bound.
    /// The list must not be empty, or indexing throws.
    /// </summary>
    private string RandomGetEquipKey(EquipCombinationTypes type)
    {
        var list = MonoSingleton<UserManager>.Instance.equipMgr.GetEquipmentsInDB(type);
        return list[UnityEngine.Random.Range(0, list.Count)].hashKey;
    }

    /// <summary>
    /// The first win against a boss always grants an item. Later wins grant one only when the roll
    /// lands within odds; for example, odds 0.2 gives a 20% drop, and otherwise getEquip is an
    /// empty string.
    /// </summary>
    private void TryToGetEquip(EquipCombinationTypes type, float odds)
    {
        var outOdds = UnityEngine.Random.value > odds;
        var combatedBoss = MonoSingleton<UserManager>.Instance.userPrefs.HasInt(bossName, true) && MonoSingleton<UserManager>.Instance.userPrefs.GetInt(bossName) > 0;
        BattleResult.getEquip = (combatedBoss && outOdds) ? string.Empty : RandomGetEquipKey(type);
        Debug.Log("boss name : " + bossName + "getEquip:" + BattleResult.getEquip + ", combated before : " + combatedBoss + ", outOdds : " + outOdds);
    }

    /// <summary>
    /// Marks the stage cleared, grants the boss's achievement and rolls its equipment drop. The
    /// boss is then recorded as beaten, so the first win's drop check still sees it unbeaten.
    /// </summary>
    private void WinInBossBattle()
    {
        BattleResult.stageClear = true;
        openStageMenuInMainMenuScene = true;

        switch (bossName)
        {
            case "minbing3":
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.journeyon);
                break;
            case "tulong":
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.mountainsshaking);
                TryToGetEquip(EquipCombinationTypes.Earth, 0.2f);
                break;
            case "huolong":
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.meltdown);
                TryToGetEquip(EquipCombinationTypes.Fire, 0.18f);
                break;
            case "binglong":
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.freezingland);
                TryToGetEquip(EquipCombinationTypes.Snow, 0.16f);
                break;
            case "dulong":
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.ghostwalking);
                TryToGetEquip(EquipCombinationTypes.Dark, 0.14f);
                break;
            case "jinlong":
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.armorcity);
                TryToGetEquip(EquipCombinationTypes.Golden, 0.12f);
                break;
            case "leilong":
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.lordofheavencity);
                TryToGetEquip(EquipCombinationTypes.King, 0.1f);
                break;
            default:
                break;
        }

        MonoSingleton<UserManager>.Instance.userPrefs.SetInt(bossName, 1);        
    }

    /// <summary>
    /// Grants achievements only when the level equals one of these values exactly; a level skipped
    /// during a multi-level gain grants nothing.
    /// </summary>
    public void LevelAchievementCheck(int lv)
    {
        switch (lv)
        {
            case 5:
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.firstgrownup);
                break;
            case 10:
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.asayoungman);
                break;
            case 20:
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.asasoldier);
                break;
            case 50:
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.becomeaworrier);
                break;
            case 70:
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.worriersblade);
                break;
            case 100:
                MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.fightwithgod);
                break;
        }
    }

    /// <summary>
    /// Restores the NGUI shader on both animations and moves the buff tables back to their original
    /// parents, so they are not destroyed with the role objects. It then destroys both role objects
    /// and any skill clones.
    /// </summary>
    private void CleanBattleObjs()
    {
        leftAnim.SetAnimShader(nguiShader);
        rightAnim.SetAnimShader(nguiShader);

        leftTable.transform.parent = leftGo.transform.parent;
        rightTable.transform.parent = rightGo.transform.parent;
        Destroy(leftGo);
        Destroy(rightGo);
        leftAnim = null;
        rightAnim = null;
        leftGo = null;
        rightGo = null;
        if (leftSkill != null) Destroy(leftSkill.gameObject);
        if (rightSkill != null) Destroy(rightSkill.gameObject);
        if (bossSkillData != null) Destroy(bossSkillData.gameObject);
    }

    /// <summary>
    /// Calls Delete on every buff entry on both sides and then empties the lists.
    /// </summary>
    private void CleanBuffObjs()
    {
        for (int i = leftBuffs.Count - 1; i >= 0; i--)
        {
            leftBuffs[i].Delete();
        }
        leftBuffs.Clear();

        for (int i = rightBuffs.Count - 1; i >= 0; i--)
        {
            rightBuffs[i].Delete();
        }
        rightBuffs.Clear();
    }

    /// <summary>
    /// On accept, the tip is closed with Open(false); its onFinished then fades the screen,
    /// restores panel render queues and finishes the battle. onFinished is set before the close and
    /// cleared inside itself, so it runs once.
    /// </summary>
    private void OpenWinerTipPanel()
    {
        MonoSingleton<WinerTip>.Instance.Open(true).onAccept = () =>
        {
            MonoSingleton<WinerTip>.Instance.onFinished = () =>
            {
                guiFader.Fade(true, 0.3f, () =>
                {
                    ResetPanelRenderQueues();
                    FinishedBattleFadeOut();
                });
                MonoSingleton<WinerTip>.Instance.onFinished = null;
            };
            MonoSingleton<WinerTip>.Instance.Open(false);
        };
    }

    /// <summary>
    /// On accept, closes the defeat tip and fades straight into FinishedBattleFadeOut; no render
    /// queues were changed on this path.
    /// </summary>
    private void OpenLoserTipPanel()
    {
        MonoSingleton<LoserTip>.Instance.Open(true).onAccept = () =>
        {
            MonoSingleton<LoserTip>.Instance.Open(false);
            guiFader.Fade(true, 0.3f, FinishedBattleFadeOut);
        };
    }

    /// <summary>
    /// Lowers the panels' render queues and, after 0.5s, grants rewards (none in the tutorial),
    /// records stat gains for the result screen, cleans up and opens the victory tip.
    /// </summary>
    private void BattleEndWithWiner()
    {
        AdjustPanelRenderQueues();

        MonoExtend.YieldSeconds(this, 0.5f, () =>
        {
            if (!inTutorial)
            {
                if (bossBattle)
                {
                    WinInBossBattle();
                }

                // Gold and experience are the monster's base values multiplied by the item
                // manager's award ranks.
                var glodUped = rightProfile.buy * MonoSingleton<UserManager>.Instance.itemMgr.GetGlodAwardRank();
                var expUped = rightProfile.experience * MonoSingleton<UserManager>.Instance.itemMgr.GetExpAwardRank();
                var profileA = MonoSingleton<UserManager>.Instance.GetRoleProfile();
                var profileA_db = MonoSingleton<UserManager>.Instance.GetRoleProfileInDB();
                // The level is captured before UpdateExp, and the DB profile is read on both sides
                // of the update, so the differences show what this win gained.
                var lv = profileA.level;

                MonoSingleton<UserManager>.Instance.UpdateGlod(glodUped);
                MonoSingleton<UserManager>.Instance.UpdateExp(expUped);

                var profileB_db = MonoSingleton<UserManager>.Instance.GetRoleProfileInDB();

                BattleResult.isWiner = true;
                BattleResult.glodUped = glodUped;
                BattleResult.expUped = expUped;
                BattleResult.lvUped = profileA.level - lv;
                BattleResult.hpUped = profileB_db.health - profileA_db.health;
                BattleResult.atkUped = profileB_db.damage - profileA_db.damage;
                BattleResult.defUped = profileB_db.defence - profileA_db.defence;

                // Health is restored only on a level-up.
                if(BattleResult.lvUped > 0)
                {
                    MonoSingleton<UserManager>.Instance.ResetHealth();
                }

                LevelAchievementCheck(profileA.level);

            }
            else
            {
                BattleResult.isWiner = true;
                BattleResult.glodUped = 0;
                BattleResult.expUped = 0;
                BattleResult.lvUped = 0;
                BattleResult.hpUped = 0;
                BattleResult.atkUped = 0;
                BattleResult.defUped = 0;
            }

            // Cleanup runs before the tip opens, so the tip's callbacks never touch the destroyed
            // role objects.
            CleanBattleObjs();
            CleanBuffObjs();
            OpenWinerTipPanel();

            PlayFxSound("shengli_fx");

            SetupTutorialStep();
        });            
    }

    /// <summary>
    /// After 1s, cleans up, opens the defeat tip and plays the defeat sound; no rewards are given.
    /// </summary>
    private void BattleEndWithLoser()
    {
        MonoExtend.YieldSeconds(this, 1f, () =>
        {
            CleanBattleObjs();
            CleanBuffObjs();
            OpenLoserTipPanel();

            PlayFxSound("shibai_fx");

            SetupTutorialStep();            
        });
    }

    /// <summary>
    /// Closes one action. It applies Bonita's heal, clears the skill choice, removes expired buffs
    /// and checks the outcome (victory only after player actions, defeat only after monster
    /// actions). It then flips inTurn and starts the next turn.
    /// </summary>
    private void TargetActionEnd()
    {
        color = -1;

        // Bonita heals from her last hit only when she actually acted, is not frozen and is level
        // 5 or higher.
        if (inPlayerTurn && MonoSingleton<UserManager>.Instance.profile.currentRole == (int)RoleProfile.RoleName.Bonita && !noInputs && !IsFreezing(true) && leftProfile.level >= 5)
        {
            var maxHp = MonoSingleton<UserManager>.Instance.GetMaxHealth();
            // Heal = RoundToInt(lastDamage × (0.1 + 0.01 × (skill level - 1))). For example,
            // lastDamage 80 at level 3 gives RoundToInt(9.6) = 10.
            var recover = Mathf.RoundToInt(lastDamage * (0.1f + 0.01f * (leftProfile.skillList[0].val - 1)));
            var oldHp = leftProfile.health;
            leftProfile.health += recover;
            if (leftProfile.health > maxHp) leftProfile.health = maxHp;
            // After clamping to max health, the shown amount is the health actually gained, and
            // nothing is shown when already at max.
            recover = leftProfile.health - oldHp;
            if (recover > 0)
            {
                hudTipLeft.Add("HP +" + recover, Def.hudColorGreen, leftHudTextLocation.position);
                GameObject fxPrefab = null;
                GameObject fx = null;
                if (GetBuffFxPrefab("hpUp", out fxPrefab))
                {
                    fx = Instantiate(fxPrefab, fxCamera.ScreenToWorldPoint(uiCamera.WorldToScreenPoint(leftHudTextLocation.position)), Quaternion.identity) as GameObject;
                    Destroy(fx, 1f);
                }
            }
            battleMenu.healthBar.UpdateRolePanel();
        }

        // Reset before turn handover so noInputs and the next action start from a plain attack.
        applySkillId = -1;

        if (inPlayerTurn)
        {
            CleanDeadBuff();
            RefreshDmgAndDef();

            if (isWiner)
            {
                BattleEndWithWiner();
                return;
            }
        }
        else
        {
            // While the monster is frozen its expired buffs are kept, so the 0-turn freeze lasts
            // until the next monster turn removes it.
            if (!IsFreezing(false)) CleanDeadBuff();

            if (isLoser)
            {
                BattleEndWithLoser();
                return;
            }
        }
        
        // The outcome checks above return before this point, so the turn only flips while both
        // sides are alive.
        inTurn = inPlayerTurn ? Def.monsterTurn : Def.playerTurn;

        if (inPlayerTurn)
        {
            if (!IsFreezing(true))
            {
                BattleInputHadler.Instance.HandleInput(BattleInputHadler.InputType.Type1);
            }
            else
            {
                // A frozen player gets no input; after 1.8s TargetAction runs the skipped turn,
                // which counts the freeze down and lets the next clean remove it.
                MonoExtend.YieldSeconds(this, 1.8f, TargetAction);
            }
        }
        else
        {
            // The monster acts at once, in the same call chain as the end of the player's action.
            TargetAction();
        }
    }

    

    /// <summary>
    /// Moves the tutorial from the battle step to the role-menu step, at most once per instance and
    /// only while the tutorial is at the battle step.
    /// </summary>
    public void SetupTutorialStep()
    {
        if (setupTutorialStepToOpenRoleMenu) return;
        if (inTutorial) PlayerPrefs.SetInt("MtwyTutorialKey", Def.OpenRoleMenu);
        setupTutorialStepToOpenRoleMenu = true;
    }
}
