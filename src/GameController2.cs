/*
 * Runs classic-mode play: it loads and saves the player's stats in ClassicModeData, turns taps on
 * map tiles into A* path moves, and reacts to what each tile holds. Each of the eleven stats has a
 * keyed MD5Hash-encoded copy, and UpdateProperty restores the field in data from that copy before
 * applying any change. AttachEvents wires the mover so that ToNextAble checks each step before it
 * is taken and ToNextContinue handles items and map transfers after it. Tips, dialogs, shops,
 * battles and fades set enabled to false, and the tap handler ignores input until their callbacks
 * set it back. Awake must finish before any stat is read, because it creates the key and the
 * encoded copies from the loaded data.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AStar;
using ClassicMode;
/// <summary>
/// Classic mode game controller.
/// 
/// 是古典模式独立的游戏逻辑控制类。
/// </summary>
public class GameController2 : MonoSingleton<GameController2>
{
    /// <summary>
    /// Loaded from and saved to Save/Classic/data.unity3d under Paths.savePath. Between
    /// UpdateProperty calls, its eleven stat fields may be overwritten from the encoded copies.
    /// When the current value matters, read a stat through UpdateProperty with amount 0, as CanWin
    /// and the door checks do.
    /// </summary>
    public ClassicModeData data = new ClassicModeData();

    /// <summary>
    /// Keyed encoded copies of each stat, made by MD5Hash.MD5Encrypt with md5Key from the decimal
    /// text of the value. UpdateProperty treats these copies, not the fields of data, as the true
    /// values. It relies on MD5Decrypt giving back text that int.Parse accepts.
    /// </summary>
    private string md5LV = string.Empty;
    private string md5HP = string.Empty;
    private string md5ATK = string.Empty;
    private string md5DEF = string.Empty;
    private string md5EXP = string.Empty;
    private string md5GOLD = string.Empty;
    private string md5RED = string.Empty;
    private string md5BLUE = string.Empty;
    private string md5YELLOW = string.Empty;
    private string md5SHOE = string.Empty;
    private string md5BOOK = string.Empty;
    /// <summary>
    /// Created in Awake by MD5Hash.GenerateKey. Every encoded copy depends on it, so changing it
    /// without re-encoding every stat breaks the next decode of each stat.
    /// </summary>
    private string md5Key = string.Empty;

    /// <summary>
    /// Sibling components fetched in Awake with GetComponent, so they must sit on the same
    /// GameObject. Only Start checks sMenu for null; the tip, battle, shop and dialog flows call
    /// these components directly.
    /// </summary>
    UIRoleStatus sMenu = null;
    GenericTip gTiper = null;
    BattleController2 b2 = null;
    ShopMenu2 s2 = null;
    DialogBox2 d2 = null;

    /// <summary>
    /// 增加属性的方法。
    /// </summary>
    /// <returns>属性的值。</returns>
    /// <param name="type">请使用枚举值。</param>
    /// <param name="amount">Amount.</param>
    public int UpdateProperty(ClassicModeProperties type, int amount)
    {
        // Every case runs the same steps in order: decode the stored copy, overwrite the field of
        // data if it differs, add amount, clamp, re-encode and return. Passing 0 therefore reads a
        // stat and resyncs data with its copy. An unlisted type changes nothing and returns 0.
        switch (type)
        {
            case ClassicModeProperties.LV:

                // Restoring from the encoded copy first means any direct change to data.lv since
                // the last call is discarded.
                int tempLv = int.Parse(MD5Hash.MD5Decrypt(md5LV, md5Key));
                if (data.lv != tempLv)
                {
                    data.lv = tempLv;
                }

                // Level has a ceiling as well as a floor: 99 plus 3 clamps to 100, and 2 minus 5
                // clamps to 0.
                data.lv = Mathf.Clamp(data.lv + amount, 0, 100);

                md5LV = MD5Hash.MD5Encrypt(data.lv.ToString(), md5Key);
                return data.lv;
            case ClassicModeProperties.HP:

                int tempHp = int.Parse(MD5Hash.MD5Decrypt(md5HP, md5Key));
                if (data.hp != tempHp)
                {
                    data.hp = tempHp;
                }

                // The counters below get a floor of zero and no ceiling. For example, HP 150 with
                // amount -200 ends at 0, not -150.
                data.hp += amount;
				if(data.hp < 0){
					data.hp = 0;
				}
                md5HP = MD5Hash.MD5Encrypt(data.hp.ToString(), md5Key);
                return data.hp;
            case ClassicModeProperties.ATK:

                int tempAtk = int.Parse(MD5Hash.MD5Decrypt(md5ATK, md5Key));
                if (data.atk != tempAtk)
                {
                    data.atk = tempAtk;
                }

                data.atk += amount;
				if(data.atk < 0){
					data.atk = 0;
				}
                md5ATK = MD5Hash.MD5Encrypt(data.atk.ToString(), md5Key);
                return data.atk;
            case ClassicModeProperties.DEF:

                int tempDef = int.Parse(MD5Hash.MD5Decrypt(md5DEF, md5Key));
                if (data.def != tempDef)
                {
                    data.def = tempDef;
                }

                data.def += amount;
				if(data.def < 0){
					data.def = 0;
				}                
				md5DEF = MD5Hash.MD5Encrypt(data.def.ToString(), md5Key);
                return data.def;
            case ClassicModeProperties.EXP:

                int tempExp = int.Parse(MD5Hash.MD5Decrypt(md5EXP, md5Key));
                if (data.exp != tempExp)
                {
                    data.exp = tempExp;
                }

                data.exp += amount;
				if(data.exp < 0){
					data.exp = 0;
				}
                md5EXP = MD5Hash.MD5Encrypt(data.exp.ToString(), md5Key);
                return data.exp;
            case ClassicModeProperties.GOLD:

                int tempGlod = int.Parse(MD5Hash.MD5Decrypt(md5GOLD, md5Key));
                if (data.glod != tempGlod)
                {
                    data.glod = tempGlod;
                }

                data.glod += amount;
				if(data.glod < 0){
					data.glod = 0;
				}
                md5GOLD = MD5Hash.MD5Encrypt(data.glod.ToString(), md5Key);
                return data.glod;
            case ClassicModeProperties.RED:

                int tempRed = int.Parse(MD5Hash.MD5Decrypt(md5RED, md5Key));
                if (data.red != tempRed)
                {
                    data.red = tempRed;
                }

                data.red += amount;
				if(data.red < 0){
					data.red = 0;
				}
                md5RED = MD5Hash.MD5Encrypt(data.red.ToString(), md5Key);
                return data.red;
            case ClassicModeProperties.BLUE:

                int tempBlue = int.Parse(MD5Hash.MD5Decrypt(md5BLUE, md5Key));
                if (data.blue != tempBlue)
                {
                    data.blue = tempBlue;
                }

                data.blue += amount;
				if(data.blue < 0){
					data.blue = 0;
				}
                md5BLUE = MD5Hash.MD5Encrypt(data.blue.ToString(), md5Key);
                return data.blue;
            case ClassicModeProperties.YELLOW:

                int tempYellow = int.Parse(MD5Hash.MD5Decrypt(md5YELLOW, md5Key));
                if (data.yellow != tempYellow)
                {
                    data.yellow = tempYellow;
                }

                data.yellow += amount;
				if(data.yellow < 0){
					data.yellow = 0;
				}
                md5YELLOW = MD5Hash.MD5Encrypt(data.yellow.ToString(), md5Key);

                return data.yellow;
            case ClassicModeProperties.SHOE:

                int tempShoe = int.Parse(MD5Hash.MD5Decrypt(md5SHOE, md5Key));
                if (data.shoe != tempShoe)
                {
                    data.shoe = tempShoe;
                }

                // Shoe and book are clamped to 0 or 1, so picking up a second one still leaves 1.
                data.shoe = Mathf.Clamp(data.shoe + amount, 0, 1);
                md5SHOE = MD5Hash.MD5Encrypt(data.shoe.ToString(), md5Key);

                return data.shoe;
            case ClassicModeProperties.BOOK:

                int tempBook = int.Parse(MD5Hash.MD5Decrypt(md5BOOK, md5Key));
                if (data.book != tempBook)
                {
                    data.book = tempBook;
                }

                data.book = Mathf.Clamp(data.book + amount, 0, 1);
                md5BOOK = MD5Hash.MD5Encrypt(data.book.ToString(), md5Key);

                return data.book;
            default:
                break;
        }
        return 0;
    }

    /// <summary>
    /// Calls UpdateProperty with 0 on the stats so the fields of data match their encoded copies
    /// before data is serialized. Map progress in mapDataInfo is written only when both managers
    /// exist, the profile loaded without error and map data is present.
    /// </summary>
    public void SaveDatas()
    {
        //存储数据
        UpdateProperty(ClassicModeProperties.LV, 0);
        UpdateProperty(ClassicModeProperties.HP, 0);
        UpdateProperty(ClassicModeProperties.ATK, 0);
        UpdateProperty(ClassicModeProperties.DEF, 0);
        UpdateProperty(ClassicModeProperties.EXP, 0);
        UpdateProperty(ClassicModeProperties.GOLD, 0);
        UpdateProperty(ClassicModeProperties.RED, 0);
        UpdateProperty(ClassicModeProperties.YELLOW, 0);
        UpdateProperty(ClassicModeProperties.RED, 0);
        UpdateProperty(ClassicModeProperties.BLUE, 0);
        UpdateProperty(ClassicModeProperties.BOOK, 0);
        UpdateProperty(ClassicModeProperties.SHOE, 0);

        // This is the path LoadClassicModeData reads, so the saved file is picked up on the next
        // Awake.
        SaveOrLoad.Save(Paths.savePath + "Save/Classic/data.unity3d", data);

        if (GlobalManager.Instance != null && UserManager.Instance != null && !UserManager.loadProfileError
            && GlobalManager.mapMgr != null && GlobalManager.mapMgr.mapDataInfo != null)
        {
            SaveOrLoad.Save(GlobalManager.mapMgr.path, GlobalManager.mapMgr.mapDataInfo);
        }
		
    }

    /// <summary>
    /// Saves first, while data and the encoded copies are still readable, and only then clears the
    /// inherited _instance.
    /// </summary>
    void OnDestroy()
    {
        SaveDatas();
        _instance = null;
    }

    void OnApplicationQuit()
    {
        SaveDatas();
    }

    /// <summary>
    /// Saves only when the app is being paused; resuming (pause false) does nothing.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveDatas();
        }
    }

    /// <summary>
    /// Returns early when GlobalManager is missing. That leaves the cached components null and the
    /// key and encoded copies unset.
    /// </summary>
    void Awake()
    {

        if (GlobalManager.Instance == null)
        {
            return;
        }

        //optimise
        System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

        sMenu = GetComponent<UIRoleStatus>();
        gTiper = GetComponent<GenericTip>();
        b2 = GetComponent<BattleController2>();
        s2 = GetComponent<ShopMenu2>();
        d2 = GetComponent<DialogBox2>();

        // Loading must come before the encoding below. If the copies were made from default data,
        // the next UpdateProperty would restore the defaults over the loaded values.
        LoadClassicModeData();

        // Reports the loaded HP, ATK and DEF to PlayGameHandler; ToNextContinue repeats this after
        // each item pickup.
        PlayGameHandler.GetInstance.UpdateMaxValueToScoreLoaded(data.hp, data.atk, data.def);

        // A new key is made on every Awake, so the encoded copies only have meaning within this
        // run. The file stores the plain fields of data.
        md5Key = MD5Hash.GenerateKey();
        md5LV = MD5Hash.MD5Encrypt(data.lv.ToString(), md5Key);
        md5HP = MD5Hash.MD5Encrypt(data.hp.ToString(), md5Key);
        md5ATK = MD5Hash.MD5Encrypt(data.atk.ToString(), md5Key);
        md5DEF = MD5Hash.MD5Encrypt(data.def.ToString(), md5Key);
        md5EXP = MD5Hash.MD5Encrypt(data.exp.ToString(), md5Key);
        md5GOLD = MD5Hash.MD5Encrypt(data.glod.ToString(), md5Key);
        md5RED = MD5Hash.MD5Encrypt(data.red.ToString(), md5Key);
        md5BLUE = MD5Hash.MD5Encrypt(data.blue.ToString(), md5Key);
        md5YELLOW = MD5Hash.MD5Encrypt(data.yellow.ToString(), md5Key);
        md5SHOE = MD5Hash.MD5Encrypt(data.shoe.ToString(), md5Key);
        md5BOOK = MD5Hash.MD5Encrypt(data.book.ToString(), md5Key);

    }


    IEnumerator Start()
    {
        // Unity treats a yielded int like null and resumes on the next frame. The panel refresh
        // therefore runs one frame after Start, not five frames or seconds later.
        yield return 5;
        if (sMenu != null)
        {
            sMenu.UpdatePanel();
        }
    }


    /// <summary>
    /// The local data hides the field, and only a successful load replaces this.data. If loading
    /// fails, the current default data is written out so the file exists for later loads.
    /// </summary>
    private void LoadClassicModeData()
    {
        ClassicModeData data = null;

        string path = Paths.savePath + "Save/Classic/data.unity3d";

        if (SaveOrLoad.Load(path, false, out data))
        {
            this.data = data;
        }
        else
        {
            SaveOrLoad.Save(path, this.data);
        }

    }
	
    /// <summary>
    /// Registers one tap handler for map tiles. Each tap plans an A* path from the mover's current
    /// node to the tapped node. If a path exists, every mover callback is reassigned before the
    /// move starts, so the latest tap's wiring replaces the earlier one.
    /// </summary>
    public void AttachEvents()
    {
        GlobalManager.mapMgr.SetEventListeners(delegate(GameObject go)
        {
            // Tips, dialogs, shops, battles and map fades set enabled to false, which blocks new
            // moves until their callbacks set it back.
            if (!enabled)
                return;
            
            NodeData nodeData = GlobalManager.mapMgr.nodeDatas[go];
            AStar.Node tar = AStarManager.Instance.map.Get(nodeData.x, nodeData.y);
            // A null current node means the mover has nothing to plan from. Only a warning is
            // logged and no marker is shown.
            AStar.Node cur = GlobalManager.mover.current;
			
            if (cur != null)
            {
                List<AStar.Node> path;
                bool needMove = false;
                // With no path found, the mover keeps its old callbacks and is not started; only
                // the marker is placed.
                if (AStarManager.Instance.Find(cur, tar, out path))
                {
                    needMove = true;
                    
                    GlobalManager.mover.toNextBegin = (f,t)=>{
                        GlobalManager.playerAnim.SetState(AnimType.Walk, MoveController.GetDirection(f,t));
                    };

                    // Runs after each step into a node. Returning false stops the walk, as
                    // ToNextContinue does on a map transfer.
                    GlobalManager.mover.toNextEnd = ToNextContinue;

                    GlobalManager.mover.directionChange = (newDir) =>
                    {
                        // Negative directions are ignored. The walk animation is reset only when
                        // the facing or the animation state actually changes.
                        if (newDir < 0)
                            return;
                        if (newDir != GlobalManager.playerAnim.direction || GlobalManager.playerAnim.animType != AnimType.Walk)
                        {
                            GlobalManager.playerAnim.SetState(AnimType.Walk, newDir);
                        }
                    };

                    GlobalManager.mover.moveEnd = MoveFinish;
                    
                    GlobalManager.mover.checkFailed = (f, t) => {
                    };
                    
                    // Checked before each step; a false result from ToNextAble keeps the player on
                    // the current node.
                    GlobalManager.mover.checkLimits = ToNextAble;
                    
                    GlobalManager.mover.StartMove(path);
                }
                // The marker goes on the tapped tile whether or not a path was found; needMove
                // tells UISelectTiper which case it is.
                UISelectTiper.Instance.Select(GlobalManager.mapMgr.widgets[tar.x, tar.y].transform.position, needMove);
            }
            else
            {
                Debug.LogWarning("Raycast Failed ??!!");
            }

        });
    }

    /// <summary>
    /// Decides whether the player may step from nStayIn into nWantTo, going by the typeId of the
    /// target's NodeData. Doors, monsters and NPCs always refuse entry and open a tip, dialog or
    /// shop instead. Items and transfer tiles allow entry so ToNextContinue can handle them on
    /// arrival. Event nodes refuse only for the shop event.
    /// </summary>
    bool ToNextAble(AStar.Node nStayIn,AStar.Node nWantTo){

        NodeData wantTo = MapData.current.nodeDatas[nWantTo.x, nWantTo.y];
        bool mayEnter = true;
		
        switch (wantTo.typeId)
        {
            case 0:
                //Base Node
                break;
            // Type 1 tiles are expected to be unwalkable in the A* map. Finding one walkable is
            // treated as broken data and quits the application.
            case 1:
                if (nWantTo.walkable)
                {
                    Debug.LogWarning(string.Format("Forget To Set The Node's Walkable ? {0}", nWantTo.ToString()));
                    Application.Quit();
                }
                break;
            case (int)NodeType.Door:
                switch (wantTo.hashId)
                {
                    case (int)DoorColor.Blue:
                        // Reading the key count with amount 0 also resyncs data.blue. One or more
                        // keys opens the confirm tip, and the key is spent only if the player
                        // accepts.
                        if (UpdateProperty(ClassicModeProperties.BLUE, 0) > 0)
                        {
                            OpenTipAskForOpenDoor((int)DoorColor.Blue, wantTo);
                        }
                        else
                        {
                            OpenTipWhenNoEnoughKey();
                        }
                        break;
                    case (int)DoorColor.Red:
                        if (UpdateProperty(ClassicModeProperties.RED, 0) > 0)
                        {
                            OpenTipAskForOpenDoor((int)DoorColor.Red, wantTo);
                        }
                        else
                        {
                            OpenTipWhenNoEnoughKey();
                        }
                        break;
                    case (int)DoorColor.Yellow:
                        if (UpdateProperty(ClassicModeProperties.YELLOW, 0) > 0)
                        {
                            OpenTipAskForOpenDoor((int)DoorColor.Yellow, wantTo);
                        }
                        else
                        {
                            OpenTipWhenNoEnoughKey();
                        }
                        break;
                    default:
                        Debug.LogWarning("Door Type Node But Unexpect HashId " + wantTo.hashId);
                        Application.Quit();
                        break;
                }
                // Entry is refused even when a key is held. OpenTipAskForOpenDoor clears the node
                // to type 0 so a later path can pass.
                mayEnter = false;
                break;
            case (int)NodeType.Item:
                
                break;
            case (int)NodeType.Monster:
                MonsterProfile mp = null;
                // If no profile is found, nothing is shown, but entry is still refused below.
                if (GlobalManager.Instance.monsterMgr.GetProfile<MonsterProfile>(wantTo.hashId, out mp))
                {
                    //Have Found The Monster Profile
                    Role monster = UserManager.Instance.GetMonsterInDB(mp.monsterKey);//DB
                    if (monster != null)
                    {
                        // Only the first RoleProfile of the monster from the database is used,
                        // both for the win check and for the battle.
                        RoleProfile fight = monster.profileList[0];
                        if (CanWin(fight))
                        {
                            OpenTipAskForBattle(fight, wantTo);
                        }
                        else
                        {
                            OpenTipWhenCanNotWin();
                        }
						
                    }
                    else
                    {
                        Debug.LogWarning("Not Find Monster's Key In DB key = " + mp.monsterKey);
                        Application.Quit();
                    }
                }
                mayEnter = false;
                break;
            case (int)NodeType.Walk:

                break;
            case (int)NodeType.NPC:
                NPCProfile np = null; 
                // Each dialog trigger disables this controller while the dialog is open and
                // re-enables it in onAccept. When the dialog text is empty, only a warning is
                // logged and the controller stays enabled.
                if (GlobalManager.Instance.npcMgr.GetProfile<NPCProfile>(wantTo.hashId, out np))
                {
                    switch (np.tiggerType)
                    {
                        case NPCTriggerType.Dialog:
                            if (!string.IsNullOrEmpty(np.dialog))
                            {
                                enabled = false;
                                d2.SetText(Localization.Get(np.dialog));
                                d2.onAccept = delegate()
                                {
                                    d2.Open(false);
                                    enabled = true;
                                };
                                d2.Open(true);
                            }
                            else
                            {
                                Debug.LogWarning("Forget To Set Up Dialog ?");
                            }
                            break;
                        case NPCTriggerType.Mission:
                            break;
                        case NPCTriggerType.Battle:
                            break;
                        case NPCTriggerType.Transmission:
                            break;
                        case NPCTriggerType.Shop:
                            // Opens the shop for np.shopId; onBack closes it and restores input.
                            // Mission, Battle, Transmission and Other do nothing here, but entry
                            // is still refused.
                            enabled = false;
                            s2.SetType(np.shopId);
                            s2.onBack = delegate()
                            {
                                s2.Open(false);
                                enabled = true;
                            };
                            s2.Open(true);
                            break;
                        case NPCTriggerType.Other:
                            break;
                        case NPCTriggerType.SetAsWay:
                            // Runs the NPC's sbaw action at the target coordinates, then
                            // re-enables input. It runs after the dialog is accepted, or at once
                            // when there is no dialog text.
                            EventDelegate.Callback event2do = delegate()
                            {
                                np.sbaw.Excute(nWantTo.x,nWantTo.y);

                                enabled = true;
                            };
                            if (!string.IsNullOrEmpty(np.dialog))
                            {
                                enabled = false;
                                d2.SetText(Localization.Get(np.dialog));
                                d2.onAccept = delegate()
                                {
                                    d2.Open(false);
                                    event2do();
                                };
                                d2.Open(true);
                            }
                            else
                            {
                                event2do();
                            }
                            break;
                        case NPCTriggerType.UpAtk30:

                            if (!string.IsNullOrEmpty(np.dialog))
                            {
                                enabled = false;
                                d2.SetText(Localization.Get(np.dialog));
                                d2.onAccept = delegate()
                                {
                                    d2.Open(false);
                                    
                                    UpdateProperty(ClassicModeProperties.ATK, 30);
                                    
                                    // After the reward, the NPC object is removed from mapMgr.npcs
                                    // and destroyed, and the node is reset to type 0 and hashId 0.
                                    // The tile is then a plain node that ToNextAble lets the
                                    // player enter.
                                    GameObject npcObj = GlobalManager.mapMgr.npcs[wantTo];
                                    GlobalManager.mapMgr.npcs.Remove(wantTo);
                                    GameObject.Destroy(npcObj);
                                    
                                    wantTo.typeId = 0;
                                    wantTo.hashId = 0;
                                    
                                    sMenu.UpdatePanel();
                                    enabled = true;
                                };
                                d2.Open(true);
                            }
                            else
                            {
                                Debug.LogWarning("Forget To Set Up Dialog ?");
                            }
                            break;
                        case NPCTriggerType.UpDef30:
                            if (!string.IsNullOrEmpty(np.dialog))
                            {
                                enabled = false;
                                d2.SetText(Localization.Get(np.dialog));
                                d2.onAccept = delegate()
                                {
                                    d2.Open(false);
                                    
                                    
                                    UpdateProperty(ClassicModeProperties.DEF, 30);
                                    
                                    GameObject npcObj = GlobalManager.mapMgr.npcs[wantTo];
                                    GlobalManager.mapMgr.npcs.Remove(wantTo);
                                    GameObject.Destroy(npcObj);
                                    
                                    wantTo.typeId = 0;
                                    wantTo.hashId = 0;
                                    
                                    sMenu.UpdatePanel();
                                    enabled = true;
                                };
                                d2.Open(true);
                            }
                            else
                            {
                                Debug.LogWarning("Forget To Set Up Dialog ?");
                            }
                            break;
                        case NPCTriggerType.Exp500ToAtk120:
                            if (!string.IsNullOrEmpty(np.dialog))
                            {
                                enabled = false;
                                d2.SetText(Localization.Get(np.dialog));
                                d2.onAccept = delegate()
                                {
                                    d2.Open(false);

                                    // The trade happens only with enough experience: for example,
                                    // 620 EXP becomes 120 and ATK rises by 120. With less than
                                    // 500, nothing changes and the NPC stays for another try.
                                    if (UpdateProperty(ClassicModeProperties.EXP, 0) >= 500)
                                    {
                                        UpdateProperty(ClassicModeProperties.EXP, -500);
                                        UpdateProperty(ClassicModeProperties.ATK, 120);
                                        
                                        GameObject npcObj = GlobalManager.mapMgr.npcs[wantTo];
                                        GlobalManager.mapMgr.npcs.Remove(wantTo);
                                        GameObject.Destroy(npcObj);
                                        
                                        wantTo.typeId = 0;
                                        wantTo.hashId = 0;
                                    }
                                    
                                    sMenu.UpdatePanel();
                                    enabled = true;
                                };
                                d2.Open(true);
                            }
                            else
                            {
                                Debug.LogWarning("Forget To Set Up Dialog ?");
                            }
                            break;
                        case NPCTriggerType.Glod500ToDef120:
                            if (!string.IsNullOrEmpty(np.dialog))
                            {
                                enabled = false;
                                d2.SetText(Localization.Get(np.dialog));
                                d2.onAccept = delegate()
                                {
                                    d2.Open(false);

                                    if (UpdateProperty(ClassicModeProperties.GOLD, 0) >= 500)
                                    {
                                        UpdateProperty(ClassicModeProperties.GOLD, -500);
                                        UpdateProperty(ClassicModeProperties.DEF, 120);
                                        
                                        GameObject npcObj = GlobalManager.mapMgr.npcs[wantTo];
                                        GlobalManager.mapMgr.npcs.Remove(wantTo);
                                        GameObject.Destroy(npcObj);
                                        
                                        wantTo.typeId = 0;
                                        wantTo.hashId = 0;
                                    }
                                    
                                    sMenu.UpdatePanel();
                                    enabled = true;
                                };
                                d2.Open(true);
                            }
                            else
                            {
                                Debug.LogWarning("Forget To Set Up Dialog ?");
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    Debug.LogWarning("Node Type Is NPC But Not Find The NPC Data IN DB");
                    Application.Quit();
                }
                mayEnter = false;
                break;
            // Only the shop event refuses entry. Every other event type, and an event whose
            // profile is not found, lets the player walk in.
            case (int)NodeType.Event:
                EventProfile ep = null; 
                if (GlobalManager.Instance.eventMgr.GetProfile<EventProfile>(wantTo.hashId, out ep))
                {
                    switch (ep.eventType)
                    {
                        default:
                            break;
                        case EventProfile.EType.Error:
                            break;
                        case EventProfile.EType.Dialog:
                            break;
                        case EventProfile.EType.BattleTrigger:
                            break;
                        case EventProfile.EType.Other:
                            break;
                        case EventProfile.EType.Shop:
                            enabled = false;
                            s2.SetType(ep.shopId);
                            s2.onBack = delegate()
                            {
                                s2.Open(false);
                                enabled = true;
                            };
                            s2.Open(true);
                            mayEnter = false;
                            break;
                    }
                }
                
                break;
            default:
                break;
        }
		
        // A refused step leaves the player idle but turned toward the blocked tile. The panel is
        // refreshed on every check, whatever the outcome.
        if(!mayEnter){
            GlobalManager.playerAnim.SetState(AnimType.Idle, MoveController.GetDirection(nStayIn, nWantTo));
        }
        sMenu.UpdatePanel();
        return mayEnter;
    }

    /// <summary>
    /// Places the mover's target at the arrival tile, switches the map, and records the floor and
    /// position in data so the next save holds where the player arrived. The floor key is added to
    /// unlockFloors only once.
    /// </summary>
    void SwitchMap(MapData toMd, NodeData born, int dir)
    {
        // This position is read from mapMgr.widgets at the arrival coordinates before SwitchToMap
        // runs.
        GlobalManager.mover.moveTarget.position = GlobalManager.mapMgr.widgets[born.x, born.y].transform.position;
        GlobalManager.mapMgr.SwitchToMap(toMd);

        data.lastFloor = toMd.key;
        data.lastX = born.x;
        data.lastY = born.y;

        if (!data.unlockFloors.Contains(toMd.key))
        {
            data.unlockFloors.Add(toMd.key);
        }

        sMenu.UpdatePanel();

        GlobalManager.playerAnim.SetState(AnimType.Idle, dir);
    }

    //Tip Types
    void OpenTipAskForBattle(RoleProfile rp, NodeData n)
    {
        // Input stays disabled until the player cancels (after the tip has closed) or a started
        // battle calls b2.onFinished.
        enabled = false;
        gTiper.onCancel = delegate()
        {
            gTiper.Open(false).onCloseFinished = delegate()
            {
                enabled = true;
            };
        };
		
        gTiper.onAccept = delegate()
        {
			
            gTiper.Open(false).onCloseFinished = delegate()
            {
				
                // onFinished is assigned before BeginBattleInMap so it is in place when the battle
                // ends. It re-enables input and refreshes the stats panel.
                b2.onFinished = delegate()
                {
                    enabled = true;
				sMenu.UpdatePanel();
                };
                b2.BeginBattleInMap(rp,n);
            };
			
			
        };
        gTiper.SetType(Localization.Get("k596"), Localization.Get("k250"), GenericTip.TipType.CancelOrAccept);
        gTiper.Open(true);
    }
	
    /// <summary>
    /// Accept-only notice; input returns only when the tip's close animation finishes.
    /// </summary>
    void OpenTipWhenCanNotWin()
    {
        enabled = false;
        gTiper.onAccept = delegate()
        {
            gTiper.Open(false).onCloseFinished = delegate()
            {
                enabled = true;
            };
        };
        gTiper.SetType(Localization.Get("k596"), Localization.Get("k644"), GenericTip.TipType.Accept);
        gTiper.Open(true);
    }

    /// <summary>
    /// Tests the fight against the monster profile using current ATK, DEF and HP. Each is read
    /// through UpdateProperty so it matches its encoded copy.
    /// </summary>
    bool CanWin(RoleProfile rp)
    {
        int selfAtk = UpdateProperty(ClassicModeProperties.ATK, 0);
        int selfDef = UpdateProperty(ClassicModeProperties.DEF, 0);
        int selfHp = UpdateProperty(ClassicModeProperties.HP, 0);
        
        // ATK must exceed the monster's defence, and the && keeps the division from running with a
        // zero or negative divisor. The turns needed are health / (ATK - defence) in integer
        // division, and HP must exceed (damage - DEF) times that. Example: ATK 100, DEF 50, HP
        // 1000 against defence 60, damage 80, health 200 gives 200/40 = 5, then (80-50)*5 = 150,
        // and 1000 > 150 is true. With damage below DEF the product is negative and the HP test
        // always passes.
        return selfAtk > rp.defence && selfHp > (rp.damage - selfDef) * (rp.health / (selfAtk - rp.defence));
    }

    /// <summary>
    /// Same pattern as OpenTipWhenCanNotWin, with a different message key.
    /// </summary>
    void OpenTipWhenNoEnoughKey()
    {
        enabled = false;
        gTiper.onAccept = delegate()
        {
            gTiper.Open(false).onCloseFinished = delegate()
            {
                enabled = true;
            };
        };
        gTiper.SetType(Localization.Get("k596"), Localization.Get("k629"), GenericTip.TipType.Accept);
        gTiper.Open(true);
    }

    /// <summary>
    /// Asks before spending a key. Accept deducts one key of the given color and, once the tip has
    /// closed, opens and removes the door; cancel only re-enables input.
    /// </summary>
    void OpenTipAskForOpenDoor(int color /*1B 2Y 3R*/, NodeData n)
    {
        enabled = false;
        gTiper.onCancel = delegate()
        {
            gTiper.Open(false).onCloseFinished = delegate()
            {
                enabled = true;
            };
        };
        // The deduction goes through UpdateProperty, which clamps at zero. An unknown color logs a
        // warning and quits.
        gTiper.onAccept = delegate()
        {
            if (color == (int)DoorColor.Blue)
            {
                UpdateProperty(ClassicModeProperties.BLUE, -1);
            }
            else if (color == (int)DoorColor.Red)
            {
                UpdateProperty(ClassicModeProperties.RED, -1);
            }
            else if (color == (int)DoorColor.Yellow)
            {
                UpdateProperty(ClassicModeProperties.YELLOW, -1);
            }
            else
            {
                Debug.LogWarning("Unexpect key color " + color);
                Application.Quit();
            }
            sMenu.UpdatePanel();

            // The door work waits for the tip's close animation. The door is removed from
            // mapMgr.doors at once. Input returns only when the door object is destroyed, after
            // its sprite animation if it has one.
            gTiper.Open(false).onCloseFinished = delegate()
            {
                Dictionary<NodeData,GameObject> doors = GlobalManager.mapMgr.doors;
                if (doors.ContainsKey(n))
                {
                    GameObject doorGo = doors[n];
                    doors.Remove(n);

                    UISpriteAnimation anim = doorGo.GetComponent<UISpriteAnimation>();

                    EventDelegate.Callback event2do = delegate()
                    {
                        enabled = true;
                        GameObject.Destroy(doorGo);
                    };

                    if (anim != null)
                    {
                        anim.ResetToBeginning();
                        anim.enabled = true;
                        GlobalManager.Instance.PlayFxSound("kaimen_fx");
                        anim.SetOnFinished(event2do);
                    }
                    else
                    {
                        event2do.Invoke();
                    }

                }
                else
                {
                    Debug.LogWarning(string.Format("[Error] Not Find Door Go In MapMgr's Door Dic x={0} y={1}", n.x, n.y));
                    enabled = true;
                }

                // Runs whether or not the door object was found, so the node always becomes a
                // plain node once the player accepts.
                n.typeId = 0;
                n.hashId = 0;
            };
        };
        gTiper.SetType(Localization.Get("k596"), Localization.Get("k631"), GenericTip.TipType.CancelOrAccept);
        gTiper.Open(true);
    }

    /// <summary>
    /// Handles the node the mover has just entered and tells the mover whether to keep going. Items
    /// are applied and cleared, and the walk continues. A transfer tile starts a faded map switch
    /// and returns false, so the walk on the old map stops. Other node types pass through.
    /// </summary>
    bool ToNextContinue(AStar.Node nStayIn)
    {
        NodeData nd = MapData.current.nodeDatas[nStayIn.x, nStayIn.y];
        
        if (nd == null)
        {
            Debug.LogError(233);
            return false;
        }
        
        string tipString = string.Empty;
        switch (nd.typeId)
        {
            case (int)NodeType.Item:
                //Item 

                ItemProfile ip = null;
                // The profile name is the fallback tip text. The cases below replace it; a hashId
                // with no matching case keeps the name.
                if (GlobalManager.Instance.itemMgr.GetProfile<ItemProfile>(nd.hashId, out ip))
                {
                    tipString = ip.name;
                }
                else
                {
                    Debug.LogWarning("Not Find Item Profile " + nd.hashId);
                    Application.Quit();
                }

                // Items are told apart by hashId. Gains are fixed numbers except for Diamond,
                // RandAbility and UpLv, which depend on current stats or the floor.
                switch (nd.hashId)
                {
                    case (int)ItemType.KeyBlue:
                        UpdateProperty(ClassicModeProperties.BLUE, 1);
                        tipString = Localization.Get("k516") + "+1";
                        break;
                    case (int)ItemType.KeyYellow:
                        UpdateProperty(ClassicModeProperties.YELLOW, 1);
                        tipString = Localization.Get("k517") + "+1";
                        break;
                    case (int)ItemType.KeyRed:
                        UpdateProperty(ClassicModeProperties.RED, 1);
                        tipString = Localization.Get("k518") + "+1";
                        break;
                        
                    case (int)ItemType.BigBlue:
                        UpdateProperty(ClassicModeProperties.ATK, 3);
                        tipString = Localization.Get("k521") + "+1 ATK +3";
                        break;
                    case (int)ItemType.BigRed:
                        UpdateProperty(ClassicModeProperties.DEF, 3);
                        tipString = Localization.Get("k522") + "+1 DEF +3";
                        break;
                    case (int)ItemType.SmallPortionRed:
                        UpdateProperty(ClassicModeProperties.HP, 200);
                        tipString = Localization.Get("k645") + Localization.Get("k520") + " HP +200";
                        break;
                    case (int)ItemType.BigPortionRed:
                        UpdateProperty(ClassicModeProperties.HP, 500);
                        tipString = Localization.Get("k645") + Localization.Get("k523") + " HP +500";
                        break;
                    case (int)ItemType.Book:
                        UpdateProperty(ClassicModeProperties.BOOK, 1);
                        tipString = Localization.Get("k645") + Localization.Get("k538");
                        break;
                    case (int)ItemType.Shoe:
                        UpdateProperty(ClassicModeProperties.SHOE, 1);
                        tipString = Localization.Get("k645") + Localization.Get("k531");
                        break;
                    case (int)ItemType.Gem1:
                        UpdateProperty(ClassicModeProperties.ATK, 10);
                        tipString = Localization.Get("k645") + Localization.Get("k526") + " ATK +10";
                        break;
                    case (int)ItemType.Gem2:
                        UpdateProperty(ClassicModeProperties.DEF, 10);
                        tipString = Localization.Get("k645") + Localization.Get("k527") + " DEF +10";
                        break;
                    case (int)ItemType.Gem3:
                        UpdateProperty(ClassicModeProperties.ATK, 70);
                        tipString = Localization.Get("k645") + Localization.Get("k534") + " ATK +70";
                        break;
                    case (int)ItemType.Gem4:
                        UpdateProperty(ClassicModeProperties.DEF, 85);
                        tipString = Localization.Get("k645") + Localization.Get("k535") + " DEF +85";
                        break;
                    case (int)ItemType.Gem5:
                        UpdateProperty(ClassicModeProperties.ATK, 150);
                        tipString = Localization.Get("k645") + Localization.Get("k536") + " ATK +150";
                        break;
                    case (int)ItemType.Gem6:
                        UpdateProperty(ClassicModeProperties.DEF, 190);
                        tipString = Localization.Get("k645") + Localization.Get("k537") + " DEF +190";
                        break;
                    case (int)ItemType.Diamond:
                        // data.hp is read before UpdateProperty restores it, so this assumes
                        // data.hp matches its copy. HP then doubles: 1000 becomes 2000.
                        UpdateProperty(ClassicModeProperties.HP, data.hp);
                        tipString = Localization.Get("k645") + Localization.Get("k533") + " HP *2";
                        break;
                    case (int)ItemType.Coin:
                        UpdateProperty(ClassicModeProperties.GOLD, 300);
                        tipString = Localization.Get("k529") + " +300";
                        break;
                    // Each stat grows by about a third of itself, rounded. HP 900 adds
                    // RoundToInt(299.997) = 300, giving 1200.
                    case (int)ItemType.RandAbility:
                        UpdateProperty(ClassicModeProperties.HP, Mathf.RoundToInt(data.hp * 0.33333f));
                        UpdateProperty(ClassicModeProperties.ATK, Mathf.RoundToInt(data.atk * 0.33333f));
                        UpdateProperty(ClassicModeProperties.DEF, Mathf.RoundToInt(data.def * 0.33333f));
                        tipString = "HP +1/3 ATK +1/3 DEF +1/3";
                        break;
                    case (int)ItemType.None:

                        break;
                    case (int)ItemType.UpLv:

                        // Floors at index 9 or later in mapDataList triple the gain. Factor 3
                        // gives HP +3000, ATK +21, DEF +21 and LV +3, with LV still capped at 100.
                        int mapIndex = GlobalManager.mapMgr.mapDataInfo.mapDataList.IndexOf(MapData.current);

                        int factor = 1;
                        if (mapIndex >= 9)
                        {
                            factor = 3;
                        }

                        UpdateProperty(ClassicModeProperties.HP, 1000 * factor);
                        UpdateProperty(ClassicModeProperties.ATK, 7 * factor);
                        UpdateProperty(ClassicModeProperties.DEF, 7 * factor);
                        UpdateProperty(ClassicModeProperties.LV, factor);
                        
                        tipString = Localization.Get("k645") + Localization.Get("k528") + "LV +" + factor;
                        break;
                    default:
                        break;
                }

                // After any item, known or not, the item object is destroyed and the new HP, ATK
                // and DEF are reported. The node is then cleared to type 0 so it cannot be picked
                // up twice.
                GlobalManager.mapMgr.DestroyItemGo(nd);
                PlayGameHandler.GetInstance.UpdateMaxValueToScoreLoaded(data.hp, data.atk, data.def);
				
                nd.typeId = 0;
                nd.hashId = 0;
                sMenu.UpdatePanel();
                break;
            case (int)NodeType.Walk:
                //Transmission Entrance

                string mapName = nd.toMap;
                // A missing or unknown target map name is treated as broken data and quits.
                if (string.IsNullOrEmpty(mapName) || !GlobalManager.mapMgr.mapDatas.ContainsKey(mapName))
                {
                    Debug.LogWarning("Map Name Error : " + mapName);
                    Application.Quit();
                }
                else
                {
                    MapData connectMap = GlobalManager.mapMgr.mapDatas[mapName];
					
                    NodeData bornNd = null;
                    // BornPoint picks the arrival node in the connected map from this entrance and
                    // the mover's last direction. The entrance and arrival nodes then set the
                    // player's facing after the switch.
                    if (MapManager.BornPoint(connectMap, nd, GlobalManager.mover.lastDirection, out bornNd))
                    {
                        NodeData entranceNd = connectMap.nodeDatas[nd.toX, nd.toY];
						
                        GUITexture2D guiFader = GlobalManager.Instance.guiFader;
                        guiFader.content = "Saving...";
						
                        // The fade-in runs first and the map switch happens in its callback. One
                        // frame later the fade-out starts, and input is re-enabled only when the
                        // fade-out ends.
                        guiFader.Fade(true, 0.2f, delegate()
                        {
                            AStar.Node entrace = AStarManager.Instance.map.Get(entranceNd.x, entranceNd.y);
                            AStar.Node born = AStarManager.Instance.map.Get(bornNd.x, bornNd.y);

                            SwitchMap(connectMap, bornNd, MoveController.GetDirection(entrace, born));
							
                            this.YieldOneFrame(delegate()
                             {
                                 guiFader.content = string.Empty;
                                 guiFader.Fade(false, 0.2f, delegate()
                                 {
                                     enabled = true;
                                 });
                             });
                        });

                        // Disabling right after starting the fade blocks taps for the whole
                        // transfer.
                        enabled = false;
                    }
                    else
                    {
                        Debug.LogWarning("Not Find The Born Node Near The Connect Entrance");
                        Application.Quit();
                    }
                }

                // Returned in both branches, so the mover also stops when the transfer data is
                // broken.
                return false;
            default:
                break;
        }
        // Only non-empty tips are shown, so pass-through nodes add nothing to the panel.
        if (!string.IsNullOrEmpty(tipString))
        {
            UITipInPanel.Instance.Add(tipString, Color.yellow);
        }
		
        return true;
    }

    /// <summary>
    /// Runs arrival handling for the node where the path ended. After a map transfer it returns
    /// false, so the idle state is set only for ordinary arrivals.
    /// </summary>
    void MoveFinish()
    {

        if (ToNextContinue(GlobalManager.mover.current))
        {
            GlobalManager.playerAnim.animType = AnimType.Idle;
        }
    }
}
