/*
 * Game-wide singleton that owns the player's save data and the operations that read and change it.
 * Awake loads the profile, owned items and user preferences from files under Paths.savePath,
 * writing defaults when a load fails. It then loads missions and seals gold and diamond into
 * encrypted copies. SaveDatas writes the data back on pause and quit. Role methods come in pairs:
 * the parameterless form uses profile.currentRole, while the int form indexes profile.roleList.
 * The InDB forms read per-level base stats from roleMgr, and derived stats add equipment read from
 * equipMgr.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UserManager : MonoSingleton<UserManager>
{
    /// <summary>
    /// Set to true by Awake when no profile file could be loaded.
    /// </summary>
    public static bool firstRun = false;
    /// <summary>
    /// While true, OnApplicationQuit and OnApplicationPause skip SaveDatas.
    /// </summary>
    public static bool loadProfileError = false;
    
    /// <summary>
    /// Invoked after gold, diamond and health values change respectively; each may be null and is
    /// checked before the call.
    /// </summary>
    public EventDelegate.Callback onUpdateGlod;
    public EventDelegate.Callback onUpdateDiamond;
    public EventDelegate.Callback onUpdateHelath;
    
    [HideInInspector] public bool loadedDatas;
    
    public RoleManager roleMgr;
    [HideInInspector] public RoleManager monsterMgr;
    [HideInInspector] public EquipmentManager equipMgr;
    public MissionManager missionMgr;
    public ItemManager itemMgr;
    
    /// <summary>
    /// Encrypted text of the last gold and diamond values written through Awake, UpdateGlod or
    /// UpdateDiamond, under md5HashKey. The key is generated in every Awake and not saved, so these
    /// copies only hold within one session.
    /// </summary>
    string glodMD5Hash         = string.Empty;
    string diamondMD5Hash      = string.Empty;
    string md5HashKey          = string.Empty;
    
    public UserProfile profile = new UserProfile();
    public UserPrefs userPrefs = new UserPrefs();
    /// <summary>
    /// Maps each achievement type to its Play Games id and is filled in Awake; the id also serves
    /// as the PlayerPrefs key marking that achievement as reported.
    /// </summary>
    Dictionary<AchievementType, string> achievements = new Dictionary<AchievementType, string>();
    
    public EquipCombinationTypes GetEquipCombinationType()
    {
        return GetEquipCombinationType(profile.currentRole);
    }
    
    /// <summary>
    /// Returns a set type only when head, weapon and cuirass are all equipped, all found in
    /// equipMgr and all share one combination; any empty slot, missing item or mismatch gives None.
    /// </summary>
    public EquipCombinationTypes GetEquipCombinationType(int index)
    {        
        RoleProfile rp = profile.roleList[index];
            
        if (!StringPairInt.IsNullOrEmpty(rp.head) && !StringPairInt.IsNullOrEmpty(rp.weapon) && !StringPairInt.IsNullOrEmpty(rp.cuirass)) {
            Equipment head = equipMgr.GetEquipmentInDB(rp.head.key);
            Equipment weapon = equipMgr.GetEquipmentInDB(rp.weapon.key);
            Equipment cuirass = equipMgr.GetEquipmentInDB(rp.cuirass.key);
            if (head != null && weapon != null && cuirass != null) {
                EquipCombinationTypes combination = head.combination;
                if (weapon.combination == combination && cuirass.combination == combination)
                    return combination;
            }
        }
        
        return EquipCombinationTypes.None;
    }
    
    /// <summary>
    /// Reports an achievement at most once per device: unknown types are ignored and an id already
    /// present in PlayerPrefs returns early. The key is set even when the report cannot go out
    /// because the user is signed out; PlayGameHandler resends such ids after sign-in.
    /// </summary>
    public void GetAchievement(AchievementType type)
    {
        if (!achievements.ContainsKey(type)) return;

        if (PlayerPrefs.HasKey(achievements[type])) return;

        PlayGameHandler.GetInstance.ReportProgress(achievements[type], 100);

        PlayerPrefs.SetInt(achievements[type], 1);
    }
    
    public void LevelUpEquipment(int index)
    {
        // val is the value fed to Equipment.CalculateStat once the entry is equipped.
        profile.equipmentsInBag[index].val ++;
    }
    
    public void PutInBag(StringPairInt spi)
    {
        profile.equipmentsInBag.Add(spi);
    }
    
    /// <summary>
    /// Returns spi itself when the bag contains it, otherwise logs an error and returns null; only
    /// the first matching entry is removed.
    /// </summary>
    public StringPairInt RemoveFromBag(StringPairInt spi)
    {
        StringPairInt removed = null;
        if (profile.equipmentsInBag.Contains(spi)) {
            removed = spi;
            profile.equipmentsInBag.Remove(spi);         
        } else {
            Debug.LogError(233);
        }
        return removed;
    }
    
    public StringPairInt RemoveFromBag(int index)
    {
        StringPairInt removed = profile.equipmentsInBag[index];
        profile.equipmentsInBag.RemoveAt(index);
        return removed;        
    }
    
    public Equipment GetEquipmentInDB(string key)
    {
        return equipMgr.GetEquipmentInDB(key);
    }
    
    /// <summary>
    /// Decrypts the sealed copy first; if profile.diamond was changed by any path other than this
    /// method, it is put back to the sealed value before diamondUp is applied. The sum is clamped
    /// to 0..999999, so 50 with -80 gives 0 and 999990 with 20 gives 999999. Listeners are then
    /// told and the new value is sealed again.
    /// </summary>
    public int UpdateDiamond(int diamondUp)
    {   
        // check data valid:
        int diamondVal = int.Parse(MD5Hash.MD5Decrypt(diamondMD5Hash, md5HashKey));
        if (profile.diamond != diamondVal) {
            Debug.LogWarning("adjust diamond from " + profile.diamond + " to " + diamondVal);
            profile.diamond = diamondVal;
        }
        
        profile.diamond = Mathf.Clamp(profile.diamond + diamondUp, 0, 999999);
        // Listeners reading profile.diamond here already see the clamped value.
        if (onUpdateDiamond != null) onUpdateDiamond();
        
        // encrypt:
        diamondMD5Hash = MD5Hash.MD5Encrypt(profile.diamond.ToString(), md5HashKey);
        return profile.diamond;
    }
    
    /// <summary>
    /// Same steps as UpdateDiamond, for gold: restore from the sealed copy, add, clamp to
    /// 0..999999, notify, reseal.
    /// </summary>
    public int UpdateGlod(int glodUp)
    {        
        // check data valid:
        int glodVal = int.Parse(MD5Hash.MD5Decrypt(glodMD5Hash, md5HashKey));
        if (profile.glod != glodVal) {
            Debug.LogWarning("adjust glod from " + profile.glod + " to " + glodVal);
            profile.glod = glodVal;
        }
        
        profile.glod = Mathf.Clamp(profile.glod + glodUp, 0, 999999);
        if (onUpdateGlod != null) onUpdateGlod();
        
        // encrypt:
        glodMD5Hash = MD5Hash.MD5Encrypt(profile.glod.ToString(), md5HashKey);
        return profile.glod;
    }
    
    /// <summary>
    /// Starts at 1, so an empty skill list gives 1; skills at levels 2, 5 and 3 give 5.
    /// </summary>
    public int GetSkillMaxLv()
    {
        RoleProfile rp = GetRoleProfile();
        List<StringPairInt> sl = rp.skillList;
        int maxLv = 1;
        for (int i=0, l=sl.Count; i<l; i++) {
            if (sl[i].val > maxLv) {
                maxLv = sl[i].val;
            }
        }
        return maxLv;
    }
    
    public Role GetMonsterInDB(string key)
    {
        return monsterMgr.GetRole(key);
    }
    
    /// <summary>
    /// Both monster lookups use only entry 0 of profileList and return null for an unknown key.
    /// This one hands back the stored object, while CloneMonsterProfileInDB returns the result of
    /// its Clone.
    /// </summary>
    public RoleProfile GetMonsterProfileInDB(string key)
    {
        Role role = monsterMgr.GetRole(key);
        if (role != null) {
            return role.profileList[0];
        }
        return null;
    }
    
    public RoleProfile CloneMonsterProfileInDB(string key)
    {
        Role role = monsterMgr.GetRole(key);
        if (role != null) {
            return role.profileList[0].Clone();
        }
        return null;
    }
    
    /// <summary>
    /// Role 0 is always counted, and roles 1 and 2 count when their lockingStates entry is above
    /// zero, so the result is 1 to 3.
    /// </summary>
    public int GetRoleOwnNumber()
    {
        int n = 1;
        if (profile.lockingStates[1] > 0) n ++;
        if (profile.lockingStates[2] > 0) n ++;
        return n;
    }
    
    public void SetCurrentRole(int index)
    {
        profile.currentRole = index;
    }
    
    public int GetCurrentRole()
    {
        return profile.currentRole;
    }
    
    public float GetHealthAmount()
    {
        return GetHealthAmount(profile.currentRole);
    }
    
    /// <summary>
    /// Multiplying by 1f makes the division floating-point, so 30 of 120 health gives 0.25 instead
    /// of integer 0.
    /// </summary>
    public float GetHealthAmount(int index)
    {
        return (1f * GetHealth(index)) / GetMaxHealth(index);
    }
    
    /// <summary>
    /// Clears the slot and returns what was in it, or null if it was empty; the returned entry is
    /// not added to the bag here.
    /// </summary>
    public StringPairInt UnEquipHead(int index)
    {
        RoleProfile rp = GetRoleProfile(index);
        StringPairInt head = rp.head;
        rp.head = null;
        return head;
    }
    
    public StringPairInt UnEquipWeapon(int index)
    {
        RoleProfile rp = GetRoleProfile(index);
        StringPairInt weapon = rp.weapon;
        rp.weapon = null;
        return weapon;
    }
    
    public StringPairInt UnEquipCuirass(int index)
    {
        RoleProfile rp = GetRoleProfile(index);
        StringPairInt cuirass = rp.cuirass;
        rp.cuirass = null;
        return cuirass;
    }
    
    /// <summary>
    /// Equip methods only set the slot. Damage and defence stay as they were until
    /// UpdateRoleDamageAndDefence runs, while GetMaxHealth reads the head slot on each call.
    /// </summary>
    public void EquipHead(int index, StringPairInt head)
    {
        GetRoleProfile(index).head = head;
    }
    
    public void EquipWeapon(int index, StringPairInt weapon)
    {
        GetRoleProfile(index).weapon = weapon;
    }
    
    public void EquipCuirass(int index, StringPairInt cuirass)
    {
        GetRoleProfile(index).cuirass = cuirass;
    }
    
    public StringPairInt GetHead(int index)
    {
        return GetRoleProfile(index).head;
    }
    
    public StringPairInt GetWeapon(int index)
    {
        return GetRoleProfile(index).weapon;
    }
    
    public StringPairInt GetCuirass(int index)
    {
        return GetRoleProfile(index).cuirass;
    }
    
    public int GetLv()
    {
        return GetRoleProfile().level;
    }
    
    public int GetLv(int index)
    {
        return GetRoleProfile(index).level;
    }
    
    /// <summary>
    /// Returns the stored value last written by UpdateRoleDamageAndDefence, not a fresh
    /// calculation.
    /// </summary>
    public int GetDamage()
    {
        return GetRoleProfile().damage;
    }
    
    public int GetDamage(int index)
    {
        return GetRoleProfile(index).damage;
    }
    
    public int GetDefence()
    {
        return GetRoleProfile().defence;
    }
    
    public int GetDefence(int index)
    {
        return GetRoleProfile(index).defence;
    }
    
    public Role GetRoleInDB(string key)
    {
        return roleMgr.GetRole(key);
    }
    
    public Role GetRoleInDB()
    {
        return roleMgr.GetRole(GetRoleKey());
    }
    
    public RoleProfile UpdateRoleDamageAndDefence()
    {
        return UpdateRoleDamageAndDefence(profile.currentRole);
    }
    
    /// <summary>
    /// Rebuilds damage and defence from scratch on each call, so repeated calls do not stack
    /// bonuses. Each is the level's database base, plus the weapon (damage) or cuirass (defence)
    /// stat, plus 3 per red or blue point, plus the set bonus. For example, base damage 40, weapon
    /// stat 20 and red 5 give 40 + 20 + 15 = 75, or 1075 with a full Fire set.
    /// </summary>
    public RoleProfile UpdateRoleDamageAndDefence(int index)
    {
        RoleProfile rp = GetRoleProfile(index);
        RoleProfile rpInDB = GetRoleProfileInDB(index);

        int sum = rpInDB.damage;
        StringPairInt spi = rp.weapon;
        if (!StringPairInt.IsNullOrEmpty(spi)) {
            Equipment e = equipMgr.GetEquipmentInDB(spi.key);
            if (e != null) {
                sum += Equipment.CalculateStat(spi.val, e.damage);
            } else {
                Debug.LogWarning("[Error] not find cuirass weapon in database, role id = " + index + ", equip key = " + spi.key);
            }
        }
        rp.damage = sum;

        
        sum = rpInDB.defence;
        spi = rp.cuirass;
        if (!StringPairInt.IsNullOrEmpty(spi)) {
            Equipment e = equipMgr.GetEquipmentInDB(spi.key);
            if (e != null) {
                sum += Equipment.CalculateStat(spi.val, e.defence);
            } else {
                Debug.LogWarning("[Error] not find cuirass equip in database, role id = " + index + ", equip key = " + spi.key);
            }
        }
        rp.defence = sum;
        
        rp.damage += rp.red * 3;
        rp.defence += rp.blue * 3;
        
        // add combination...
        switch (GetEquipCombinationType(index)) {
            case EquipCombinationTypes.Earth:
                rp.defence += 500;
                break;

            case EquipCombinationTypes.Fire:
                rp.damage += 1000;
                break;
        }
        
        return rp;
    }
    
    public string GetRoleName(int index)
    {
        return Localization.Get(GetRoleInDB(GetRoleKey(index)).nameKey);
    }
    
    public RoleProfile GetRoleProfile()
    {        
        return GetRoleProfile(profile.currentRole);      
    }
    
    public string GetRoleKey()
    {
        return profile.roleKeys[profile.currentRole];
    }
    
    public string GetRoleKey(int index)
    {
        return profile.roleKeys[index];
    }
    
    /// <summary>
    /// The checks only log; the list is indexed regardless, so a bad index still throws from the
    /// List indexer.
    /// </summary>
    public RoleProfile GetRoleProfile(int index)
    {                        
        int max = profile.roleList.Count;
        if (max == 0) {
            Debug.LogError("No Role Datas In Database ?");
        } else if (index < 0 || index >= max) {
            Debug.LogError(string.Format("Out Of Range[{0}]", index));
        }
        return profile.roleList[index];        
    }
    
    public RoleProfile GetRoleProfileInDB()
    {
        return GetRoleProfileInDB(profile.currentRole);
    }
    
    public RoleProfile GetRoleProfileInDB(int index)
    {
        return GetRoleProfileInDB(GetRoleKey(index), GetRoleProfile(index).level);
    }
    
    /// <summary>
    /// Level lv maps to entry lv - 1 of the role's profileList, so level 3 reads entry 2. An index
    /// outside the list is clamped into 0..99, and an unknown key returns null.
    /// </summary>
    public RoleProfile GetRoleProfileInDB(string key, int lv)
    {
        RoleProfile rp = null;
        int i = lv - 1;
        Role r = roleMgr.GetRole(key);
        if (r != null) {
            List<RoleProfile> rpList = r.profileList;
            int max = rpList.Count;
            if (i < 0 || i >= max) {
                i = Mathf.Clamp(i, 0, 99);
            }    
            rp = rpList[i];
        }
        return rp;        
    }
    
    public int GetExpInDB()
    {
        return GetRoleProfileInDB().experience;
    }
    
    public int GetExpInDB(int index)
    {
        return GetRoleProfileInDB(index).experience;
    }
    
    public int GetExp()
    {
        return GetRoleProfile().experience;
    }
    
    public int GetExp(int index)
    {
        return GetRoleProfile(index).experience;
    }
        
    public int UpdateExp(int expUp)
    {
        return UpdateExp(profile.currentRole, expUp);
    }

    /// <summary>
    /// Each level's database entry gives the experience needed to leave that level. When the total
    /// reaches it, the requirement is subtracted and the level rises, capped at
    /// Def.MaxRoleLevelInStoryMode; the zero-gain recursive call then checks again against the new
    /// level's entry. For example, with needs of 100 then 150, experience 80 and a gain of 200, the
    /// total of 280 becomes 180 at level 2, then 30 at level 3.
    /// </summary>
    public int UpdateExp(int index, int expUp)
    {            
        RoleProfile rp = GetRoleProfile(index);           
        RoleProfile rpInDB = GetRoleProfileInDB(index);
        
        rp.experience += expUp;
        if (rp.experience >= rpInDB.experience) {
            rp.experience -= rpInDB.experience;
            rp.level += 1;
            
            if (rp.level > Def.MaxRoleLevelInStoryMode) {
                rp.level = Def.MaxRoleLevelInStoryMode;
            }
            UpdateExp(index, 0);
        }
            
        return rp.experience;            
    }

    public int SetHealth(int health)
    {
        return SetHealth(profile.currentRole, health);
    }

    /// <summary>
    /// Clamps to 0..GetMaxHealth(index), so 150 with a maximum of 120 stores 120 and -5 stores 0;
    /// listeners are notified for any role index, not only the current one.
    /// </summary>
    public int SetHealth(int index, int health)
    {     
        int healthVal = 0;
        healthVal = Mathf.Clamp(health, 0, GetMaxHealth(index));
        GetRoleProfile(index).health = healthVal;
        
        if (onUpdateHelath != null) {
            onUpdateHelath();
        }
        
        return healthVal;            
    }
    
    public int UpdateHealth(int healthUp)
    {
        return UpdateHealth(profile.currentRole, healthUp);
    }

    /// <summary>
    /// Goes through SetHealth, so the result is clamped and listeners are notified.
    /// </summary>
    public int UpdateHealth(int index, int healthUp)
    {         
        return SetHealth(index, GetHealth(index) + healthUp);
    }

    public int GetHealth()
    {
        return GetRoleProfile().health;
    }
    
    public int GetHealth(int index)
    {
        return GetRoleProfile(index).health;
    }
    
    public int ResetHealth()
    {
        return ResetHealth(profile.currentRole);
    }
    
    /// <summary>
    /// Unlike SetHealth, this does not invoke onUpdateHelath.
    /// </summary>
    public int ResetHealth(int index)
    {
        int healthVal = GetMaxHealth(index);
        GetRoleProfile(index).health = healthVal;
        return healthVal;
    }
    
    public int GetHealthInDB()
    {
        return GetRoleProfileInDB().health;
    }
    
    public int GetHealthInDB(int index)
    {
        return GetRoleProfileInDB(index).health;
    }
    
    public int GetMaxHealth()
    {
        return GetMaxHealth(profile.currentRole);
    }
    
    /// <summary>
    /// Max health is the level's database health plus the head item's health stat at the entry's
    /// val. Only the head slot adds health, and an item missing from equipMgr is logged and adds
    /// nothing.
    /// </summary>
    public int GetMaxHealth(int index)
    {
        RoleProfile rp = GetRoleProfile(index);
        int health = GetRoleProfileInDB(index).health;
        StringPairInt spi = rp.head;
        if (!StringPairInt.IsNullOrEmpty(spi)) {
            Equipment e = equipMgr.GetEquipmentInDB(spi.key);
            if (e != null) {
                health += Equipment.CalculateStat(spi.val, e.health);
            } else {
                Debug.LogWarning("[Error] not find equip, spi.key = " + spi.key);
            }
        }
        return health;
    }
    
    /// <summary>
    /// Acts only when the tutorial key is absent. A profile with role 0 above level 1, or with role
    /// 1 or 2 unlocked, is set to Def.TutorialEnd; any other profile is set to Def.EnterStage.
    /// </summary>
    void AdjustTutorialState()
    {
        if (!PlayerPrefs.HasKey("MtwyTutorialKey")) {
            if (profile.roleList[0].level > 1 || profile.lockingStates[1] > 0 || profile.lockingStates[2] > 0) {
                PlayerPrefs.SetInt("MtwyTutorialKey", Def.TutorialEnd);
            } else {
                PlayerPrefs.SetInt("MtwyTutorialKey", Def.EnterStage);
            }
        }
    }
    
    void Awake()
    {        
        // GooglePlay Achievements:
        achievements.Add(AchievementType.journeyon                  , "ACHIEVEMENT_ID_01");
        achievements.Add(AchievementType.mountainsshaking           , "ACHIEVEMENT_ID_02");
        achievements.Add(AchievementType.meltdown                   , "ACHIEVEMENT_ID_03");
        achievements.Add(AchievementType.freezingland               , "ACHIEVEMENT_ID_04");
        achievements.Add(AchievementType.ghostwalking               , "ACHIEVEMENT_ID_05");
        achievements.Add(AchievementType.armorcity                  , "ACHIEVEMENT_ID_06");
        achievements.Add(AchievementType.lordofheavencity           , "ACHIEVEMENT_ID_07");
        achievements.Add(AchievementType.firstfight                 , "ACHIEVEMENT_ID_08");
        achievements.Add(AchievementType.slayingjoy                 , "ACHIEVEMENT_ID_09");
        achievements.Add(AchievementType.becomeanadept              , "ACHIEVEMENT_ID_10");
        achievements.Add(AchievementType.keepslaying                , "ACHIEVEMENT_ID_11");
        achievements.Add(AchievementType.crazyslaughter             , "ACHIEVEMENT_ID_12");
        achievements.Add(AchievementType.firstslaughter             , "ACHIEVEMENT_ID_13");
        achievements.Add(AchievementType.firstgrownup               , "ACHIEVEMENT_ID_14");
        achievements.Add(AchievementType.asayoungman                , "ACHIEVEMENT_ID_15");
        achievements.Add(AchievementType.asasoldier                 , "ACHIEVEMENT_ID_16");
        achievements.Add(AchievementType.becomeaworrier             , "ACHIEVEMENT_ID_17");
        achievements.Add(AchievementType.worriersblade              , "ACHIEVEMENT_ID_18");
        achievements.Add(AchievementType.fightwithgod               , "ACHIEVEMENT_ID_19");
        achievements.Add(AchievementType.nomorealone                , "ACHIEVEMENT_ID_20");
        achievements.Add(AchievementType.fighttogether              , "ACHIEVEMENT_ID_21");
        achievements.Add(AchievementType.skilleduse                 , "ACHIEVEMENT_ID_22");
        achievements.Add(AchievementType.massiveinjury             , "ACHIEVEMENT_ID_23");
        achievements.Add(AchievementType.armageddon                 , "ACHIEVEMENT_ID_24");
                                                               
        // Set before the first SaveOrLoad call below.
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        // init profile:
        string path = string.Empty;
        UserProfile up = null;
        
        path = Paths.savePath + "Save/User/profile.unity3d";
        // When loading fails, the default profile created with the instance stays in place and is
        // written out, so the next start finds a file.
        if (SaveOrLoad.Load<UserProfile>(path, false, out up)) {
            profile = up;
            
            AdjustTutorialState();
        } else {
            Debug.Log("[Info] First Run");            
            
            firstRun = true;
            
            // mark new version state:
            PlayerPrefs.SetInt("VersionKey13", 1);
            
            // create:
            SaveOrLoad.Save(path, profile);

            AdjustTutorialState();
        }
        
        // init own items:
        path = Paths.savePath + "Save/Items/own.unity3d";
        List<ItemData> items = null;
        // Items and preferences follow the same pattern: use the file when it loads, otherwise
        // save the current defaults.
        if (SaveOrLoad.Load<List<ItemData>>(path, false, out items)) {
            itemMgr.itemOwn = items;
        } else {
            // create:
            SaveOrLoad.Save(path, itemMgr.itemOwn);
        }

        // init user preferences:
        path = Paths.savePath + "Save/Preferences/user.unity3d";
        UserPrefsData upd = null;
        if (SaveOrLoad.Load<UserPrefsData>(path, false, out upd)) {
            userPrefs.HashData(upd);
        } else {
            // create:
            SaveOrLoad.Save(path, userPrefs.GetData("user"));
        }
        
        // load mission datas...
        missionMgr.LoadData();
                        
        // setup protect fields:
        md5HashKey = MD5Hash.GenerateKey();        
        // Sealing happens last, after the profile is loaded, so the encrypted copies match the
        // loaded gold and diamond. UpdateGlod and UpdateDiamond decrypt these strings and so
        // depend on Awake having run.
        glodMD5Hash = MD5Hash.MD5Encrypt(profile.glod.ToString(), md5HashKey);
        diamondMD5Hash = MD5Hash.MD5Encrypt(profile.diamond.ToString(), md5HashKey);
    }
    
    void OnApplicationQuit()
    {
        if (!loadProfileError) {
            // avoid map scene to call events...
            onUpdateGlod = null;
            onUpdateDiamond = null;
            
            SaveDatas();
        }
    }
    
    void OnApplicationPause(bool pause)
    {
        // Saves only when the app goes to the background, not when it resumes.
        if (pause && !loadProfileError) {            
            SaveDatas();
        }
    }
    
    /// <summary>
    /// Profile and owned items are always written, while missions and user preferences are skipped
    /// when SettingMenu.DoNotSaveMissionsAndUserPrefs is set. The paths match the ones Awake loads
    /// from.
    /// </summary>
    public void SaveDatas()
    {
        if (!SettingMenu.DoNotSaveMissionsAndUserPrefs) {
            missionMgr.SaveData();
            SaveOrLoad.Save(Paths.savePath + "Save/Preferences/user.unity3d", userPrefs.GetData("user"));
        }
        SaveOrLoad.Save(Paths.savePath + "Save/Items/own.unity3d", itemMgr.itemOwn);
        SaveOrLoad.Save(Paths.savePath + "Save/User/profile.unity3d", profile);
    }
}
