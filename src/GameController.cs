/*
 * Drives the player's turn on the tile map. A tap on a tile plans an A* path, and the mover calls
 * back into this controller before each step (ToNextAble) and after each arrival (ToNextContinue,
 * MoveFinish) to decide whether walking goes on. Those callbacks resolve what stands on a node
 * (monsters, doors, NPCs, events, items and map entrances) and open dialogs, confirmation tips,
 * battles or map switches. The component's own enabled flag is the input lock: branches that open
 * UI set it false, and their close callbacks set it true and turn the menu buttons back on. Beaten
 * monsters wait in refreshAbleMonster so that SaveDatas, which runs on pause, quit, destroy and
 * each map switch, can write them back into the saved map.
 */
using System;
using System.Collections.Generic;
using AStar;
using UnityEngine;

// global controller when game running

public class GameController : MonoSingleton<GameController>
{
  /// <summary>
  /// Set by SetupStageName and used as the first part of the per-position kill counter key written
  /// after each won battle. Being static, it keeps its value across scene loads while the process
  /// lives.
  /// </summary>
  public static string stageName = string.Empty;

	/// <summary>
	/// Monsters beaten on the current map, keyed by their node, with the monster hashId the node
	/// had before it was cleared to 0. SaveDatas puts these ids back so the saved map keeps its
	/// monsters. Dictionary.Add in the win paths throws if the same node is added twice before the
	/// dictionary is emptied.
	/// </summary>
	public Dictionary<NodeData, int> refreshAbleMonster = new Dictionary<NodeData, int>();

  DarkShop _darkShop;
  /// <summary>
  /// Prefab added under a temporary pivot in place of the stage-clearing boss during its happy-end
  /// dialog. If it is left unset, the monster is only hidden.
  /// </summary>
  public GameObject npcKing;
  BaseMenu _baseMenu;
  /// <summary>
  /// Found with FindObjectOfType on first use and then cached. Unity's overloaded null check makes
  /// it search again once the cached menu object has been destroyed.
  /// </summary>
  BaseMenu baseMenu
  {
    get
    {
      if (_baseMenu == null) {
        _baseMenu = FindObjectOfType<BaseMenu>();
      }
      return _baseMenu;
    }
  }

  /// <summary>
  /// Shown by EnterTutorial. Clicking click0 hides it and starts the tutorial battle.
  /// </summary>
  public GameObject tutorial0;
  public GameObject click0;
  /// <summary>
  /// Lazily found and cached the same way as baseMenu; it is used only by the dark-shop NPC
  /// trigger.
  /// </summary>
  DarkShop darkShop
  {
    get
    {
      if (_darkShop == null)
      {
        _darkShop = FindObjectOfType<DarkShop>();
      }
      return _darkShop;
    }
  }

  /// <summary>
  /// Writes the current map and user data with beaten monsters restored in the saved copy. Each
  /// queued node is first set back to Monster with its stored id. When inSwitchMapOrDestroy is true
  /// the dictionary is emptied, so those nodes stay monsters in memory as well. Otherwise they are
  /// cleared to 0 again after saving. Example: a node beaten with id 7 is saved as Monster/7 either
  /// way, but only a pause or quit resets it to 0/0 afterwards.
  /// </summary>
  public void SaveDatas(bool inSwitchMapOrDestroy)
  {
    foreach (var item in refreshAbleMonster)
    {
      item.Key.typeId = (int)NodeType.Monster;
      item.Key.hashId = item.Value;
    }

    if (inSwitchMapOrDestroy)
    {
      refreshAbleMonster.Clear();
    }

    // Saving is skipped in these cases: the tutorial flag is stored as 1, the global manager or
    // map data are missing, or the user profile failed to load.
    bool inTutorial = PlayerPrefs.HasKey("MtwyTutorialKey") && PlayerPrefs.GetInt("MtwyTutorialKey") == 1;
    if (!inTutorial && MonoSingleton<GlobalManager>.Instance != null && !UserManager.loadProfileError &&
        GlobalManager.mapMgr != null && GlobalManager.mapMgr.mapDataInfo != null)
    {
      // The map is written to the map manager's path before the user data, and both saves see the
      // monster ids restored above.
      SaveOrLoad.Save(GlobalManager.mapMgr.path, GlobalManager.mapMgr.mapDataInfo);
      MonoSingleton<UserManager>.Instance.SaveDatas();
    }

    // Only on pause or quit, where the map stays loaded. The restored nodes are cleared again so
    // beaten monsters stay absent from the running map.
    if (!inSwitchMapOrDestroy)
    {
      foreach (var item in refreshAbleMonster)
      {
        item.Key.typeId = 0;
        item.Key.hashId = 0;
      }
    }
  }

  /// <summary>
  /// Saves with the dictionary emptied, then clears the cached maps and releases and unsets the map
  /// info. The release must come after SaveDatas because the save reads mapDataInfo.
  /// </summary>
  void OnDestroy()
  {
    SaveDatas(true);

    // clear on memory map data
    if (GlobalManager.mapMgr != null)
    {
      GlobalManager.mapMgr.mapDatas.Clear();
      GlobalManager.mapMgr.mapDataInfo.Release();
      GlobalManager.mapMgr.mapDataInfo = null;
    }
  }

  // Save when the application quits.
  void OnApplicationQuit()
  {
    // Passing false keeps beaten monsters cleared on the running map once the save is done.
    SaveDatas(false);
  }

  // Save when the application is paused.
  void OnApplicationPause(bool pause)
  {
    // Only the transition into pause saves; resuming, with pause false, does nothing.
    if (pause)
    {
      SaveDatas(false);
    }
  }

  /// <summary>
  /// Disabling the component also stops Unity's per-frame callbacks for it. OnClickMap checks the
  /// same flag, so taps are ignored until other code enables the controller.
  /// </summary>
  void Awake()
  {
    // Tells the Mono runtime to serialize by reflection rather than generated code. It only takes
    // effect if set before the first serializer is created.
    Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

    // Sleep first
    enabled = false;
  }

  /// <summary>
  /// Entry point for a tap on a map tile widget. go must be a key in mapMgr.nodeDatas, or the
  /// dictionary lookup throws. When A* finds a path from the mover's current node, the mover
  /// callbacks are rewired to this controller and walking starts. The selection marker is shown
  /// either way, and ableToFind tells it whether the target is reachable.
  /// </summary>
  public void OnClickMap(GameObject go)
  {
    // The same flag locks input while dialogs, tips, battles or fades are open.
    if (!enabled)
    {
      return;
    }

    NodeData stepOn = GlobalManager.mapMgr.nodeDatas[go];
    Node target = AStarManager.Instance.map.Get(stepOn.x, stepOn.y);

    // A null current node means the player has no grid position yet, so nothing moves and only a
    // warning is logged.
    Node start = GlobalManager.mover.current;
    // sync player walk path
    if (start != null)
    {
      List<Node> path;
      bool ableToFind = false;

      if (AStarManager.Instance.Find(start, target, out path))
      {
        ableToFind = true;
        // All mover callbacks are reassigned on every tap, replacing those set for the previous
        // path. toNextEnd and checkLimits return bools that let this controller halt the walk.
        GlobalManager.mover.toNextBegin = (from, to) =>
        {
          GlobalManager.playerAnim.SetState(AnimType.Walk, MoveController.GetDirection(from, to));
        };
        // Runs after each arrival; returning false stops the player on that node.
        GlobalManager.mover.toNextEnd = ToNextContinue;
        GlobalManager.mover.directionChange = (newDir) =>
        {
          GlobalManager.playerAnim.SetState(AnimType.Walk, newDir);
        };
        // Runs once the path is used up.
        GlobalManager.mover.moveEnd = MoveFinish;
        GlobalManager.mover.checkFailed = (from, to) =>
        {
        };
        // Runs before each step; returning false refuses the step and leaves the player idle,
        // facing the refused node.
        GlobalManager.mover.checkLimits = ToNextAble;

        GlobalManager.mover.StartMove(path);
      }
      // Indexes widgets by the A* node's grid coordinates, so the widget grid must match the A*
      // map layout.
      UISelectTiper.Instance.Select(GlobalManager.mapMgr.widgets[target.x, target.y].transform.position, ableToFind);
    }
    else
    {
      Debug.LogWarning("Raycast Failed ??!!");
    }
  }

  /// <summary>
  /// Locks map input, shows the tutorial panel and hides the menu buttons; clicking click0 then
  /// starts a scripted battle. Nothing here sets enabled back to true, because the battle's finish
  /// handler returns to the main menu.
  /// </summary>
  public void EnterTutorial()
  {
    enabled = false;

    tutorial0.SetActive(true);

    baseMenu.SetBtnsActive(false);

    UIEventListener.Get(click0).onClick = (go) =>
    {
      tutorial0.SetActive(false);

      // Replaces any earlier finish handler. The tutorial battle always ends in the main menu with
      // BattleResult reset.
      BattleManager.onFinished = delegate
      {
        baseMenu.LoadToMainMenu();
        BattleResult.Reset();
      };

      MonoSingleton<BattleManager>.Instance.TriggerBattle(MonoSingleton<UserManager>.Instance.GetRoleKey(), "minbing1");

      BaseMenu.PlayBattleBGM();
    };
  }

  /// <summary>
  /// Resolves the last node through ToNextContinue and sets idle only when that returns true. A
  /// false result comes from a branch that handles the player itself, such as a switcher event that
  /// sets idle or an entrance that switches maps.
  /// </summary>
  void MoveFinish()
  {
		if (ToNextContinue(GlobalManager.mover.current)) {
			GlobalManager.playerAnim.animType = AnimType.Idle;
		}
  }

  // return false to stop next step
  bool ToNextContinue(Node nodeStayIn)
  {
    // Resolves the node the player has just reached. Item and event nodes pick a profile manager,
    // and any profile found there decides the result through Encounter. Walk nodes with no manager
    // are checked as map entrances. All other node types return true, and the walk goes on.
    NodeData stayInData = MapData.current.nodeDatas[nodeStayIn.x, nodeStayIn.y];
    // A missing node entry stops the walk before anything below could dereference it.
    if (stayInData == null)
    {
      Debug.LogWarning("[Error] no node data in this map ? x = " + nodeStayIn.x + ", y = " + nodeStayIn.y);
      return false;
    }

    ProfileManager profileMgr = null;

    // stay in item node
    switch (stayInData.typeId)
    {
      // Item nodes show a pickup tip first, then still fall through to the profile's Encounter
      // below, which decides whether walking continues.
      case (int)NodeType.Item:
			profileMgr = MonoSingleton<GlobalManager>.Instance.itemMgr;

        if (profileMgr != null)
        {
          ItemProfile item = null;
          if (profileMgr.GetProfile<ItemProfile>(stayInData.hashId, out item))
          {
            ItemDesc itemDesc = item.GetComponent<ItemDesc>();
            if (itemDesc != null)
            {
              string msg = Localization.Get("k645") + " " + Localization.Get(itemDesc.title) + " ";
              // hashId is compared with ItemType values, so only those two item ids get a stat
              // suffix; other items show their title alone.
              if (stayInData.hashId == (int)ItemType.Atk)
              {
                msg += "ATK +3";
              }
              else if (stayInData.hashId == (int)ItemType.Def)
              {
                msg += "DEF +3";
              }
              UITipInPanel.Instance.Add(msg, Color.yellow);
            }
          }
        }
        break;
      // Stay in event node
      case (int)NodeType.Event:
			profileMgr = MonoSingleton<GlobalManager>.Instance.eventMgr;

        if (profileMgr != null)
        {
          EventProfile dataEvent = null;
          if (profileMgr.GetProfile<EventProfile>(stayInData.hashId, out dataEvent))
          {
            switch (dataEvent.eventType)
            {
              // A switcher is spent on first touch: its node is cleared to 0 so it cannot fire
              // again. If it has more than one sprite layer, the top one is removed and the
              // current map is redrawn.
              case EventProfile.EType.Switcher:
                stayInData.typeId = 0;
                stayInData.hashId = 0;
                var layers = stayInData.spriteDataList;
                var layerCount = layers != null ? layers.Count : 0;
                if (layers != null && layerCount > 1)
                {
                  layers.RemoveAt(layerCount - 1);
                  GlobalManager.mapMgr.SwitchToMap(MapData.current);
                }
                switch (dataEvent.switchTargetType)
                {
                  // The building target is switched with no callback, so input is not locked for
                  // it.
                  case SwitchTargetType.Building:
                    Debug.Log("[Info] switch building node to way node");
                    dataEvent.SwitchTarget();
                    break;
                  // Input and the menu root stay hidden until SwitchTarget's callback runs. The
                  // callback gets the door object, restores both and destroys the door.
                  case SwitchTargetType.Door:
                    Debug.Log("[Info] switch door node to way node");
                    enabled = false;
                    baseMenu.rootGo.SetActive(false);
                    dataEvent.SwitchTarget((doorGo) =>
                    {
                      enabled = true;
                      baseMenu.rootGo.SetActive(true);
                      Debug.Log("[Info] destroy the door game object in map");
                      Destroy(doorGo);
                    });
                    break;
                }
                Debug.Log("[Info] set player animation to idle state");
					GlobalManager.playerAnim.animType = AnimType.Idle;
                // Switcher events always stop the walk on this node.
                return false;
              // Other events reach the generic profile Encounter below.
              case EventProfile.EType.Other:
                break;
            }
          }
        }
        break;
    }

    // profileMgr is set only in the item and event cases; every other type takes the walk-node
    // check. If the profile lookup fails, the method falls through to return true.
    if (profileMgr != null)
    {
      Profile p = null;

      if (profileMgr.GetProfile(stayInData.hashId, out p))
      {
        // The profile's Encounter result is returned unchanged; false stops the walk here.
        return p.Encounter(stayInData);
      }
    }
    else if (stayInData.typeId == (int)NodeType.Walk)
		{

    	// A walk node that starts a map switch stops the walk.
    	if (EncounterEntrance(stayInData))
    	{
        return false;
    	}
    }

    return true;
  }

  /// <summary>
  /// The mover target is first placed on the widget at the born coordinates. SaveDatas(true) then
  /// stores the current map with beaten monsters restored and empties the queue. Only after that
  /// does the map manager load toMd, so queued nodes never cross into the new map.
  /// </summary>
  void SwitchMap(MapData toMd, NodeData born, int dir)
  {
    // sync current move target position
    GlobalManager.mover.moveTarget.position = GlobalManager.mapMgr.widgets[born.x, born.y].transform.position;

    SaveDatas(true);
    GlobalManager.mapMgr.SwitchToMap(toMd);
    GlobalManager.playerAnim.SetState(AnimType.Idle, dir);

  }

	// return value means if continue find next node when true
  bool ToNextAble(Node nodeStayIn, Node nodeWantTo)
  {
    // Decides whether the player may step from nodeStayIn into nodeWantTo. Only nodes with a
    // positive hashId are examined. Event battle triggers, monsters, doors and present NPCs can
    // block the step and open a battle, tip, dialog or shop. A blocked step leaves the player
    // idle, facing the refused node.
    NodeData wantTo = MapData.current.nodeDatas[nodeWantTo.x, nodeWantTo.y];
    NodeData stayIn = MapData.current.nodeDatas[nodeStayIn.x, nodeStayIn.y];
    bool continueable = true;

    // A hashId of 0 or below marks an empty or cleared node, which is passed without any check.
    if (wantTo.hashId > 0)
    {
      switch (wantTo.typeId)
      {
        case (int)NodeType.Event:
          var profileMgr = MonoSingleton<GlobalManager>.Instance.eventMgr;
          if (profileMgr != null)
          {
            EventProfile eventProfile = null;
            if (profileMgr.GetProfile<EventProfile>(wantTo.hashId, out eventProfile))
            {
              switch (eventProfile.eventType)
              {
                case EventProfile.EType.Error:
                  break;
                // A battle trigger points at another node through toX/toY. The battle is with the
                // monster standing there, and meeting it from this side can block the step.
                case EventProfile.EType.BattleTrigger:
                  NodeData eventToNode = MapData.current.nodeDatas[wantTo.toX, wantTo.toY];
                  if (eventToNode.typeId == (int)NodeType.Monster)
                  {
                    MonsterProfile eventMonsterProfile = null;
                    if (MonoSingleton<GlobalManager>.Instance.monsterMgr.GetProfile<MonsterProfile>(eventToNode.hashId, out eventMonsterProfile))
                    {
                      // Encounter gets the monster's own node, not the trigger node the player
                      // tried to enter.
                      continueable = eventMonsterProfile.Encounter(stayIn, eventToNode);
                      if (!continueable)
                      {
                        BattleAccepter(eventToNode, eventMonsterProfile);
                      }
                    }
                    Debug.Log("[Info] encounter a battle trigger event node");
                  }
                  break;
                case EventProfile.EType.Other:
                  break;
              }
            }
          }
          break;
        case (int)NodeType.Monster:
          MonsterProfile monsterProfile = null;
          if (MonoSingleton<GlobalManager>.Instance.monsterMgr.GetProfile<MonsterProfile>(wantTo.hashId, out monsterProfile))
          {
            // false means the monster blocks the step. Before the fight, its linked mission may
            // need a dialog first.
            continueable = monsterProfile.Encounter(stayIn, wantTo);

            if (!continueable)
            {
              int missionId = monsterProfile.missionId;
              Mission mission = MissionManager.Instance.GetMission(missionId);
              // Stays true unless a dialog starts; in that case the dialog's finish callback
              // starts the battle instead.
              bool battleNow = true;
              if (mission != null)
              {
                // mission not finished yet
                if (mission.state != 3 && mission.state != 4)
                {
                  // Any unfinished state other than 2 is moved to 2 here. The begin dialog and
                  // pick-up effect then play before the fight.
                  if (mission.state != 2)
                  {
                    // pick up the mission with the begin dialog
                    mission.state = 2;
                    DialogItem dialogItem = MonoSingleton<GlobalManager>.Instance.GetDialog(monsterProfile.beginMission);

                    if (dialogItem != null)
                    {
                      battleNow = false;
                      // Buttons come back when the dialog ends, while the effect plays. The
                      // effect's callback hides them again just before BattleAccepter locks input.
                      MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                      {
                        //when go through the pick up mission experession fx
                        MonoSingleton<PickUpMissionFx>.Instance.PlayIt(
                          () => 
                          {
                            //disable player control
                            baseMenu.SetBtnsActive(false);

                            //finish the dialog
                            dialogItem.OnFinished();
                            BattleAccepter(wantTo, monsterProfile);                        
                          }
                          );
                        baseMenu.SetBtnsActive(true);
                      };

                      MonoSingleton<DialogBox>.Instance.Begin(dialogItem);
                      baseMenu.SetBtnsActive(false);
                    }
                  }
                  else
                  {                  
                    // With the mission already at 2, the begin dialog replays without the pick-up
                    // effect, and then the battle starts.
                    DialogItem dialogItem = MonoSingleton<GlobalManager>.Instance.GetDialog(monsterProfile.beginMission);
                    if (dialogItem != null)
                    {
                      battleNow = false;
                      MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                      {
                        dialogItem.OnFinished();
                        BattleAccepter(wantTo, monsterProfile);
                      };
                      MonoSingleton<DialogBox>.Instance.Begin(dialogItem);
                      baseMenu.SetBtnsActive(false);
                    }
                  }
                }
              }

              // Reached when there is no mission, the mission is at 3 or 4, or no begin dialog
              // exists. The state may already have been moved to 2 above.
              if (battleNow)
              {
                BattleAccepter(wantTo, monsterProfile);
              }
            }
          }
          break;
        case (int)NodeType.Door:
          DoorProfile doorProfile = null;
          if (MonoSingleton<GlobalManager>.Instance.doorMgr.GetProfile<DoorProfile>(wantTo.hashId, out doorProfile))
          {
            // Black doors open nothing here but still block the step below.
            if (doorProfile.blackDoor)
            {
            }
            else if (doorProfile.needItem)
            {
              // With enough items, a confirm opens that spends them; without enough, only a notice
              // is shown.
              if (doorProfile.EnoughItem())
              {
                UseBombAccepter(wantTo, doorProfile);
              }
              else
              {
                NeedMoreBombTiper();
              }
            }
            else
            {
              // Rune doors test the rune condition and other doors the key count. The same
              // confirm/notice pair handles both, with different texts.
              bool enoughKey = doorProfile.runeDoor ? doorProfile.enoughRune : doorProfile.enoughKey;
              if (enoughKey)
              {
                DoorAccepter(wantTo, doorProfile.needKey, doorProfile.runeDoor);
              }
              else
              {
                DoorTiper(doorProfile.runeDoor);
              }
            }
            // Any door with a profile blocks the step, opened or not. An opened door clears its
            // node, so a later tap can walk through.
            continueable = false;
          }
          break;
        case (int)NodeType.NPC:
          // An NPC node without a live NPC in the map manager is walked through. The early return
          // also skips the facing update at the end.
          if (!GlobalManager.mapMgr.HashNPC(wantTo))
          {
            return true;
          }

          NPCProfile npcProfile = null;
          if (MonoSingleton<GlobalManager>.Instance.npcMgr.GetProfile<NPCProfile>(wantTo.hashId, out npcProfile))
          {
            // A found NPC always blocks the step; what follows depends only on its trigger type.
            continueable = false;

            switch (npcProfile.tiggerType)
            {
              // Input and the menu root stay hidden until the shop's onClose runs.
              case NPCTriggerType.OpenDarkShop:
                enabled = false;
                baseMenu.rootGo.SetActive(false);
                darkShop.onClose = () =>
                {
                  enabled = true;
                  baseMenu.rootGo.SetActive(true);
                };
                darkShop.Open(true);
                break;
              case NPCTriggerType.Dialog:
                // The story dialog is loaded first only to read its missionKey. Once the user pref
                // under that key is positive, the NPC's normal dialog is shown instead. Example:
                // key set with pref value 1 selects normalDialogId; if that id is 0, nothing opens
                // and input is left unlocked.
                int dialogId=npcProfile.storyDialogId;
                if (dialogId > 0)
                {
                  DialogItem dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId);
                  if (dialog != null)
                  {
                    bool isFirstStory = true;
                    if(!string.IsNullOrEmpty(dialog.missionKey)&&MonoSingleton<UserManager>.Instance.userPrefs.GetInt(dialog.missionKey)>0)
                    {
                       isFirstStory=false;
                    }
                    if(!isFirstStory)
                    {
                      dialogId=npcProfile.normalDialogId;
                    }
                    if(dialogId > 0 )
                    {
                      dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId);

                      if(dialog!=null)
                      {
                        // DialogBox holds a single onDialogFinished, which each branch reassigns
                        // before Begin. Here it finishes the dialog item and restores buttons and
                        // input.
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          dialog.OnFinished();
                          baseMenu.SetBtnsActive(true);
                          enabled = true;
                        };

                        MonoSingleton<DialogBox>.Instance.Begin(dialog);  
                        baseMenu.SetBtnsActive(false);
                        enabled = false;
                      }
                    }
                  }
                }
                break;
              case NPCTriggerType.Mission:
                // Three paths chosen by flags: pay diamonds to finish, hand in a finished mission,
                // or only hear the get-mission dialog. An NPC not flagged as a mission trigger
                // only logs a warning.
                if (npcProfile.isMissionTrigger)
                {
                  if (npcProfile.costDiamondToFinish)
                  {
                    int dialogId2 = npcProfile.getMissionDialogId;
                    if (dialogId2 > 0)
                    {
                      DialogItem dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                      if (dialog != null)
                      {
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          // The cost is read when the dialog ends. With too few diamonds, input is
                          // restored and no tip appears. Example: cost 50 with 40 diamonds shows
                          // nothing; with 60, the confirm appears, and accepting calls
                          // UpdateDiamond(-50).
                          int needToPay = npcProfile.costDiamondAmount;
                          if(MonoSingleton<UserManager>.Instance.profile.diamond >= needToPay)
                          {
                            MonoSingleton<GenericTip>.Instance.SetType(Localization.Get("k596"), Localization.Get("k584") + " -" + needToPay, GenericTip.TipType.CancelOrAccept);
                            MonoSingleton<GenericTip>.Instance.onAccept = () =>
                            {
                              MonoSingleton<UserManager>.Instance.UpdateDiamond(-needToPay);
                              // The mission ends only after the tip has finished closing.
                              MonoSingleton<GenericTip>.Instance.Open(false).onCloseFinished = () =>
                              {
                                npcProfile.ProcessMissionEnd(wantTo);
                                enabled = true;
                                baseMenu.SetBtnsActive(true);
                              };
                            };
                            MonoSingleton<GenericTip>.Instance.onCancel = () =>
                            {
                              MonoSingleton<GenericTip>.Instance.Open(false).onCloseFinished = () =>
                              {
                                enabled = true;
                                baseMenu.SetBtnsActive(true);
                              };
                            };
                            MonoSingleton<GenericTip>.Instance.Open(true);
                          }
                          else
                          {
                            baseMenu.SetBtnsActive(true);
                            enabled = true;
                          }
                        };
                        MonoSingleton<DialogBox>.Instance.Begin(dialog);
                        baseMenu.SetBtnsActive(false);
                        enabled = false;
                      }
                    }
                  }
                  else if(npcProfile.isFinishedMission)
                  {
                    int dialogId2 = npcProfile.finishMissionDialogId;
                    if (dialogId2 > 0)
                    {
                      DialogItem dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                      if (dialog != null)
                      {
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          npcProfile.ProcessMissionEnd(wantTo);
                          baseMenu.SetBtnsActive(true);
                          enabled = true;
                        };
                        MonoSingleton<DialogBox>.Instance.Begin(dialog);
                        baseMenu.SetBtnsActive(false);
                        enabled = false;
                      }

                    }

                  }
                  else
                  {
                    int dialogId2 = npcProfile.getMissionDialogId;
                    if (dialogId2 > 0)
                    {
                      DialogItem dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                      if (dialog != null)
                      {
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          baseMenu.SetBtnsActive(true);
                          enabled = true;
                        };
                        MonoSingleton<DialogBox>.Instance.Begin(dialog);
                        baseMenu.SetBtnsActive(false);
                        enabled = false;
                      }
                    }
                  }
                }
                else
                {
                  Debug.LogWarning("[Error] Please set up the mission param key, hashId = " + npcProfile.hashId);
                }
                break;
              case NPCTriggerType.Transmission:
                break;
              case NPCTriggerType.Shop:
                break;
              case NPCTriggerType.Other:
                break;
              case NPCTriggerType.AddMissionParamValue:
                // Adds 1 to the user pref named by missionParam; for example, 2 becomes 3.
                EventDelegate.Callback upParamValue = () =>
                {
                  int number = MonoSingleton<UserManager>.Instance.userPrefs.GetInt(npcProfile.missionParam) + 1;
                  MonoSingleton<UserManager>.Instance.userPrefs.SetInt(npcProfile.missionParam, number);
                };
                // With a finish dialog, the increment waits for the dialog to end, and then the
                // NPC's node is cleared and the map redrawn so the NPC disappears. Without one,
                // only the counter changes and the NPC stays.
                if (npcProfile.finishMissionDialogId > 0)
                {
                  /* show finish mission dialog */
                  DialogItem dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(npcProfile.finishMissionDialogId);
                  if (dialog != null)
                  {
                    MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                    {
                      upParamValue();
                      wantTo.typeId = 0;
                      wantTo.hashId = 0;
                      GlobalManager.mapMgr.SwitchToMap(MapData.current);
                      baseMenu.SetBtnsActive(true);
                      enabled = true;
                    };
                    MonoSingleton<DialogBox>.Instance.Begin(dialog);
                    baseMenu.SetBtnsActive(false);
                    enabled = false;
                  }
                }
                else
                {
                  /* just update mission param value */
                  upParamValue();
                }
                break;
              case NPCTriggerType.MissionFindItem:
              case NPCTriggerType.MissionFindItemMultiple:
                int missionId = npcProfile.missionId;
                Mission mission = MissionManager.Instance.GetMission(missionId);
                if (mission != null)
                {
                  // Mission state drives this NPC. State 1 unlocks the mission with a dialog and
                  // moves it to 2. State 2 checks the items and may move it to 3. State 3 gives
                  // the awards and removes the NPC. Other states open nothing, though the step is
                  // still blocked.
                  switch (mission.state)
                  {
                    case 1:
                      int dialogId2 = npcProfile.unlockMissionDialogId;
                      DialogItem dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                      if (dialog != null)
                      {
                        /* start unlock mission dialog and pop-up mission to dialog */
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          mission.state = 2;
                          /* play pop-up UIPot to screen */
                          MonoSingleton<PickUpMissionFx>.Instance.PlayIt(
                            () =>
                          {
                            enabled = true;
                          });
                          // Buttons return when the dialog ends, but enabled only after the
                          // pick-up effect finishes.
                          baseMenu.SetBtnsActive(true);
                        };
                        MonoSingleton<DialogBox>.Instance.Begin(dialog);
                        baseMenu.SetBtnsActive(false);
                        enabled = false;
                      }
                      break;
                    case 2:
                      // Hand-in needs at least itemNeed of itemId. Example: itemNeed 3 with 3 held
                      // sets state 3 and plays the finish dialog; with 2 held, the pick-up dialog
                      // repeats.
                      int itemId = npcProfile.itemId;
                      /* enough items found, hand them over */
                      if (itemId > 0)
                      {
                        ItemManager itemMgr = MonoSingleton<UserManager>.Instance.itemMgr;
                        if (itemMgr != null && itemMgr.HasItem(itemId))
                        {
                          int number = itemMgr.GetItemNumber(itemId);
                          if (number >= npcProfile.itemNeed)
                          {
                            // The state is set before the dialog lookup, so the pick-up dialog
                            // below is skipped even when no finish dialog exists.
                            mission.state = 3;
                            dialogId2 = npcProfile.finishMissionDialogId;
                            dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                            /* play finish mission dialog first */
                            if (dialog != null)
                            {
                              MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                              {
                                /* get mission award */
                                MonoSingleton<UIGetAward>.Instance.PlayIt(mission.GetAwardPartInfo(), () =>
                                {
                                  // Awards are granted only after the award effect. The NPC's node
                                  // is then cleared and the current map redrawn.
                                  mission.GetAwards();

                                  /* clear the node data because we return to origin map again */
                                  wantTo.typeId = 0;
                                  wantTo.hashId = 0;
                                  GlobalManager.mapMgr.SwitchToMap(MapData.current);

                                  /* enabled player again */
                                  baseMenu.SetBtnsActive(true);
                                  enabled = true;
                                });
                              };
                              MonoSingleton<DialogBox>.Instance.Begin(dialog);
                              baseMenu.SetBtnsActive(false);
                              enabled = false;
                            }
                          }
                        }
                      }
                      /* items not found yet, just say the story */
                      if (mission.state != 3)
                      {
                        dialogId2 = npcProfile.pickUpMissionDialogId;
                        dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                        if (dialog != null)
                        {
                          MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                          {
                            /* enable player control */
                            baseMenu.SetBtnsActive(true);
                            enabled = true;
                          };
                          MonoSingleton<DialogBox>.Instance.Begin(dialog);
                          baseMenu.SetBtnsActive(false);
                          enabled = false;
                        }
                      }
                      break;
                    // A mission already at 3 when the NPC is met gets the finish dialog and awards
                    // here, as in the hand-in path.
                    case 3:

                      /* show finish mission dialog */
                      int finishDialogId = npcProfile.finishMissionDialogId;
                      DialogItem fDialog = MonoSingleton<GlobalManager>.Instance.GetDialog(finishDialogId);
                      if (fDialog != null)
                      {
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          MonoSingleton<UIGetAward>.Instance.PlayIt(mission.GetAwardPartInfo(), () =>
                          {
                            mission.GetAwards();

                            /* clear the node data because we return to origin map again */
                            wantTo.typeId = 0;
                            wantTo.hashId = 0;
                            GlobalManager.mapMgr.SwitchToMap(MapData.current);

                            /* enable player control */
                            baseMenu.SetBtnsActive(true);
                            enabled = true;
                          });
                        };
                        MonoSingleton<DialogBox>.Instance.Begin(fDialog);
                        baseMenu.SetBtnsActive(false);
                        enabled = false;
                      }
                      break;
                  }
                }
                break;
              // Same state machine as the item missions, but the hand-in test compares the user
              // pref counter named missionParam with needMissionParam. An empty key never finishes
              // and only repeats the pick-up dialog.
              case NPCTriggerType.MissionFindNPC:
              case NPCTriggerType.MissionBeatMonster:
              case NPCTriggerType.MissionBeatMonsterMultiple:
                int missionId2 = npcProfile.missionId;
                Mission mission2 = MissionManager.Instance.GetMission(missionId2);
                if (mission2 != null)
                {
                  switch (mission2.state)
                  {
                    case 1:
                      int dialogId2 = npcProfile.unlockMissionDialogId;
                      DialogItem unlockDialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                      if (unlockDialog != null)
                      {
                        /* start unlock mission dialog and pop-up mission to dialog */
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          mission2.state = 2;
                          /* play pop-up UIPot to screen */
                          MonoSingleton<PickUpMissionFx>.Instance.PlayIt(
                           () =>
                           {
                            /* enable player control */
                            enabled = true;
                           });
                          baseMenu.SetBtnsActive(true);
                        };
                        MonoSingleton<DialogBox>.Instance.Begin(unlockDialog);
                        baseMenu.SetBtnsActive(false);
                        enabled = false;
                      }
                      break;
                    case 2:
                      string paramKey2 = npcProfile.missionParam;
                      if (!string.IsNullOrEmpty(paramKey2))
                      {
                        int number = MonoSingleton<UserManager>.Instance.userPrefs.GetInt(paramKey2);
                        // Example: needMissionParam 5 with a counter of 5 finishes the mission;
                        // with 4, the pick-up dialog plays again.
                        if (number >= npcProfile.needMissionParam)
                        {
                          mission2.state = 3;
                          int finishDialogId = npcProfile.finishMissionDialogId;
                          DialogItem finishDialog = MonoSingleton<GlobalManager>.Instance.GetDialog(finishDialogId);
                          if (finishDialog != null)
                          {
                            MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                            {
                              MonoSingleton<UIGetAward>.Instance.PlayIt(mission2.GetAwardPartInfo(), () =>
                              {
                                mission2.GetAwards();

                                /* clear the node data because we return to origin map again */
                                wantTo.typeId = 0;
                                wantTo.hashId = 0;
                                GlobalManager.mapMgr.SwitchToMap(MapData.current);

                                /* enable player control */
                                baseMenu.SetBtnsActive(true);
                                enabled = true;
                              });
                            };
                            MonoSingleton<DialogBox>.Instance.Begin(finishDialog);
                            baseMenu.SetBtnsActive(false);
                            enabled = false;
                          }
                        }
                      }
                      if (mission2.state != 3)
                      {
                        dialogId2 = npcProfile.pickUpMissionDialogId;
                        DialogItem dialog2 = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                        if (dialog2 != null)
                        {
                          MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                          {
                            /* enable player control */
                            baseMenu.SetBtnsActive(true);
                            enabled = true;
                          };
                          MonoSingleton<DialogBox>.Instance.Begin(dialog2);
                          baseMenu.SetBtnsActive(false);
                          enabled = false;
                        }
                      }
                      break;
                    case 3:

                      /* show finish mission dialog */
                      int finishDialogId2 = npcProfile.finishMissionDialogId;
                      DialogItem fDialog = MonoSingleton<GlobalManager>.Instance.GetDialog(finishDialogId2);
                      if (fDialog != null)
                      {
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          MonoSingleton<UIGetAward>.Instance.PlayIt(mission2.GetAwardPartInfo(), () =>
                          {
                            mission2.GetAwards();

                            /* clear the node data because we return to origin map again */
                            wantTo.typeId = 0;
                            wantTo.hashId = 0;
                            GlobalManager.mapMgr.SwitchToMap(MapData.current);

                            /* enable player control */
                            baseMenu.SetBtnsActive(true);
                            enabled = true;
                          });
                        };
                        MonoSingleton<DialogBox>.Instance.Begin(fDialog);
                        baseMenu.SetBtnsActive(false);
                        enabled = false;
                      }
                      break;
                  }
                }
                break;
              // Being found writes needMissionParam straight into the counter. A MissionFindNPC
              // check that uses the same key and target therefore passes afterwards.
              case NPCTriggerType.MissionNPCBeFound:
                string paramKey = npcProfile.missionParam;
                if (string.IsNullOrEmpty(paramKey))
                {
                  Debug.LogWarning("[Error] mission param in npc which be found can not be empty");
                  break;
                }
                int mId = npcProfile.missionId;
                Mission m = MissionManager.Instance.GetMission(mId);
                if (m != null)
                {
                  // Works only while the mission is at state 2; otherwise a red tip is shown and
                  // the NPC stays.
                  if (m.state == 2)
                  {
                    int paramValue = npcProfile.needMissionParam;
                    if (paramValue > 0)
                    {
                      // The counter is written before the dialog lookup, so it is set even when
                      // the dialog is missing.
                      MonoSingleton<UserManager>.Instance.userPrefs.SetInt(paramKey, paramValue);
                      int dialogId2 = npcProfile.pickUpMissionDialogId;
                      DialogItem dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                      if (dialog != null)
                      {
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          /* clear the node data because we return to origin map again */
                          wantTo.typeId = 0;
                          wantTo.hashId = 0;
                          GlobalManager.mapMgr.SwitchToMap(MapData.current);

                          /* enable player control */
                          baseMenu.SetBtnsActive(true);
                          enabled = true;
                        };
                        MonoSingleton<DialogBox>.Instance.Begin(dialog);
                        baseMenu.SetBtnsActive(false);
                        enabled = false;
                      }
                      else
                      {
                        Debug.LogWarning("[Error] not find dialog item, dialogId = " + dialogId2);
                      }
                    }
                    else
                    {
                      Debug.LogWarning("[Error] need mission param can not be 0");
                    }
                  }
                  else
                  {
                    MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k35"), Color.red);
                  }
                }
                else
                {
                  Debug.LogWarning("[Error] not find mission, missionId = " + mId);
                } 
                break;
              // Talking finishes a state-2 mission at once: the optional counter is set, the state
              // becomes 3, and the finish dialog leads to awards and removal of the NPC.
              case NPCTriggerType.MissionDialog:
                int missionId3 = npcProfile.missionId;
                Mission mission3 = MissionManager.Instance.GetMission(missionId3);
                if (mission3 != null)
                {
                  if (mission3.state == 2)
                  {
                    string paramKey2 = npcProfile.missionParam;
                    int paramValue2 = npcProfile.needMissionParam;
                    if (paramValue2 > 0 && !string.IsNullOrEmpty(paramKey2))
                    {
                      MonoSingleton<UserManager>.Instance.userPrefs.SetInt(paramKey2, paramValue2);
                    }
                    // Set before the dialog lookup. With no dialog, the mission stays at 3, and a
                    // later visit gets the red tip instead.
                    mission3.state = 3;
                    int dialogId2 = npcProfile.finishMissionDialogId;
                    DialogItem dialog = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId2);
                    if (dialog != null)
                    {
                      MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                      {
                        MonoSingleton<UIGetAward>.Instance.PlayIt(mission3.GetAwardPartInfo(), () =>
                        {
                          mission3.GetAwards();

                          /* clear the node data because we return to origin map again */
                          wantTo.typeId = 0;
                          wantTo.hashId = 0;
                          GlobalManager.mapMgr.SwitchToMap(MapData.current);

                          /* enabled player control */
                          baseMenu.SetBtnsActive(true);
                          enabled = true;
                        });
                      };
                      MonoSingleton<DialogBox>.Instance.Begin(dialog);
                      baseMenu.SetBtnsActive(false);
                      enabled = false;
                    }
                    else
                    {
                      Debug.LogWarning("[Error] not find dialog item, dialogId = " + dialogId2);
                    }
                  }
                  else
                  {
                    MonoSingleton<UITipInPanel>.Instance.Add(Localization.Get("k35"), Color.red);
                  }
                }
                break;
              default:
                Debug.LogWarning(233);
                break;
            }
          }
          break;
        default:
          break;
      }
    }

    //update player anim direction
    if (!continueable)
    {
      // The player turns toward the refused node while idling.
      GlobalManager.playerAnim.SetState(AnimType.Idle, MoveController.GetDirection(nodeStayIn, nodeWantTo));
    }

    return continueable;
  }

  /// <summary>
  /// Asks whether to spend the door's required item. Cancel restores input after the tip closes.
  /// Accept waits for the tip to close, then spends the items, removes the door object from
  /// mapMgr.doors, plays its opening animation, destroys it at the end, and clears the node so the
  /// tile becomes walkable.
  /// </summary>
  void UseBombAccepter(NodeData nodeData, DoorProfile doorProfile)
  {
    // enabled drops at once; the buttons are hidden only after the tip opens at the end.
    enabled = false;
    MonoSingleton<GenericTip>.Instance.SetType(Localization.Get("k596"), Localization.Get("k7"), GenericTip.TipType.CancelOrAccept);
    MonoSingleton<GenericTip>.Instance.onCancel = () =>
    {
      MonoSingleton<GenericTip>.Instance.Open(false).onCloseFinished = () =>
      {
        enabled = true;
        baseMenu.SetBtnsActive(true);
      };
    };
    MonoSingleton<GenericTip>.Instance.onAccept = () =>
    {
      MonoSingleton<GenericTip>.Instance.Open(false).onCloseFinished = () =>
      {
        /* use item */
        doorProfile.UseItemNeed();
        /* destroy door gameobject from map */
        var doorMap = GlobalManager.mapMgr.doors;
        // If the door object is missing from doors, input is restored straight away, but the node
        // is still cleared.
        if (doorMap.ContainsKey(nodeData))
        {
          var doorGo = doorMap[nodeData];
          doorMap.Remove(nodeData);
          var anim = doorGo.GetComponent<UISpriteAnimation>();
          EventDelegate.Callback fn = () =>
          {
            enabled = true;
            baseMenu.SetBtnsActive(true);
            Destroy(doorGo);
          };
          // Without a sprite animation, the same callback destroys the door at once.
          if (anim != null)
          {
            anim.ResetToBeginning();
            anim.enabled = true;
            MonoSingleton<GlobalManager>.Instance.PlayFxSound("kaimen_fx");
            anim.SetOnFinished(fn);
          }
          else
          {
            fn();
          }
        }
        else
        {
          Debug.LogWarning("[Error] not find door go in map");
          enabled = true;
          baseMenu.SetBtnsActive(true);
        }
        /* clear node data in map current */
        nodeData.hashId = 0;
        // The node is cleared right away, even while the opening animation may still be running.
        nodeData.typeId = 0;
      };
    };
    MonoSingleton<GenericTip>.Instance.Open(true);
    baseMenu.SetBtnsActive(false);
  }

  /// <summary>
  /// A cancel-only notice; input stays locked until the tip has fully closed.
  /// </summary>
  void NeedMoreBombTiper()
  {
    enabled = false;
    MonoSingleton<GenericTip>.Instance.SetType(Localization.Get("k596"), Localization.Get("k6"), GenericTip.TipType.Cancel);
    MonoSingleton<GenericTip>.Instance.onCancel = () =>
    {
      MonoSingleton<GenericTip>.Instance.Open(false).onCloseFinished = () =>
      {
        enabled = true;
        baseMenu.SetBtnsActive(true);
      };
    };
    MonoSingleton<GenericTip>.Instance.Open(true);
    baseMenu.SetBtnsActive(false);
  }

  /// <summary>
  /// Rune doors show two text lines joined by a newline; other doors show one.
  /// </summary>
  void DoorTiper(bool runeDoor)
  {
    enabled = false;
    string msg = runeDoor ? Localization.Get("k671") + "\n" + Localization.Get("k672") : Localization.Get("k629");
    MonoSingleton<GenericTip>.Instance.SetType(Localization.Get("k596"), msg, GenericTip.TipType.Cancel);
    MonoSingleton<GenericTip>.Instance.onCancel = () =>
    {
      MonoSingleton<GenericTip>.Instance.Open(false).onCloseFinished = () =>
      {
        enabled = true;
        baseMenu.SetBtnsActive(true);
      };
    };
    MonoSingleton<GenericTip>.Instance.Open(true);
    baseMenu.SetBtnsActive(false);
  }

  /// <summary>
  /// Same flow as UseBombAccepter, for key and rune doors. Only key doors spend items: needKey is
  /// subtracted from the item whose id is the door node's hashId, and the role panel is refreshed.
  /// Example: needKey 1 on a node with hashId 12 calls UpdateItemNumber(12, -1). Rune doors open
  /// here without spending anything.
  /// </summary>
  void DoorAccepter(NodeData nodeData, int needKey, bool runeDoor)
  {
    enabled = false;
    string msg = runeDoor ? Localization.Get("k673") : Localization.Get("k631");
    MonoSingleton<GenericTip>.Instance.SetType(Localization.Get("k596"), msg, GenericTip.TipType.CancelOrAccept);
    MonoSingleton<GenericTip>.Instance.onCancel = () =>
    {
      MonoSingleton<GenericTip>.Instance.Open(false).onCloseFinished = () =>
      {
        enabled = true;
        baseMenu.SetBtnsActive(true);
      };
    };
    MonoSingleton<GenericTip>.Instance.onAccept = () =>
    {
      MonoSingleton<GenericTip>.Instance.Open(false).onCloseFinished = () =>
      {
        if (!runeDoor)
        {
          MonoSingleton<UserManager>.Instance.itemMgr.UpdateItemNumber(nodeData.hashId, -needKey);
          baseMenu.UpdateRolePanel();
        }
        var doorMap = GlobalManager.mapMgr.doors;
        if (doorMap.ContainsKey(nodeData))
        {
          var doorGo = doorMap[nodeData];
          doorMap.Remove(nodeData);
          var anim = doorGo.GetComponent<UISpriteAnimation>();
          EventDelegate.Callback fn = () =>
          {
            enabled = true;
            baseMenu.SetBtnsActive(true);
            Destroy(doorGo);
          };
          if (anim != null)
          {
            anim.ResetToBeginning();
            anim.enabled = true;
            MonoSingleton<GlobalManager>.Instance.PlayFxSound("kaimen_fx");
            anim.SetOnFinished(fn);
          }
          else
          {
            fn();
          }
        }
        else
        {
          Debug.LogWarning("[Error] not find door go in map");
          enabled = true;
          baseMenu.SetBtnsActive(true);
        }
        // hashId was read above as the key item id, so it is cleared only after the deduction.
        nodeData.hashId = 0;
        nodeData.typeId = 0;
      };
    };
    MonoSingleton<GenericTip>.Instance.Open(true);
    baseMenu.SetBtnsActive(false);
  }

  /// <summary>
  /// Starts a map switch when the reached walk node names a loaded map in toMap and BornPoint finds
  /// where the player can appear there. It returns true once the fade starts, which stops the walk.
  /// With an unknown map key or no born point, it returns false and walking goes on.
  /// </summary>
  bool EncounterEntrance(NodeData nodeStayIn)
  {
    bool ret = false;

    string connectMapKey = nodeStayIn.toMap;
		
    // is there any connect node with this node data
    if (GlobalManager.mapMgr.mapDatas.ContainsKey(connectMapKey))
    {
      MapData connectMap = GlobalManager.mapMgr.mapDatas[connectMapKey];
      NodeData bornNd = null;

      // check if map can born a player around this entrance node
      if (MapManager.BornPoint(connectMap, nodeStayIn, GlobalManager.mover.lastDirection, out bornNd))
      {
        // entranceNd is the linked node in the target map. The direction from it to the born node
        // becomes the player's facing after the switch.
        NodeData entranceNd = connectMap.nodeDatas[nodeStayIn.toX, nodeStayIn.toY];

        GUITexture2D guiFader = MonoSingleton<GlobalManager>.Instance.guiFader;

        guiFader.content =  "Saving...";

        // The switch runs only when the 0.2 s fade-out completes. Input is locked as soon as this
        // call returns, before the fade ends.
        guiFader.Fade(true, 0.2f, () =>
          {
            Node entranceNode = AStarManager.Instance.map.Get(entranceNd.x, entranceNd.y);
            Node bornNode = AStarManager.Instance.map.Get(bornNd.x, bornNd.y);

            // SwitchMap also saves the map being left, with its beaten monsters restored.
            SwitchMap(connectMap, bornNd, MoveController.GetDirection(entranceNode, bornNode));

            // wait one frame before fading back in
            this.YieldOneFrame(() =>
              {
                /* clear text */
                guiFader.content = string.Empty;

                // Fades back in one frame after the switch, and input returns when this second
                // fade completes.
                guiFader.Fade(false, 0.2f, () =>
                  {
                    enabled = true;
                    baseMenu.SetBtnsActive(true);
                  });

              });
          });

        baseMenu.SetBtnsActive(false);

        enabled = false;

        ret = true;
      }
      else
      {
        Debug.LogWarning(233);
      }
    }

    return ret;
  }

  public void SetupStageName()
  {
    // stageName is chosen by GlobalManager.mapIndex. A negative index keeps the previous name, and
    // an index of 8 or more throws IndexOutOfRangeException.
    string[] stageNames = {"xuzhang", "dilao", "huoshan", "xuedi", "shenlin", "chengbao", "tiankong", "jingdianban"};
    if (GlobalManager.mapIndex >= 0)
    {
      stageName = stageNames[GlobalManager.mapIndex];	
    }
  }

  /// <summary>
  /// Opens the pre-battle prompt for a monster. With no health left, only a notice is shown.
  /// Otherwise BattleTip gets the monster's info and four callbacks: fight, cancel, a win without
  /// running a battle, and a shop prompt. A win by either path records kill counters, removes the
  /// monster, queues it in refreshAbleMonster and clears its node. A loss offers a rebirth item or
  /// returns to the main menu.
  /// </summary>
  void BattleAccepter(NodeData monsterNd, MonsterProfile monsterProfile)
  {
    enabled = false;

    RoleProfile roleProfile = MonoSingleton<UserManager>.Instance.GetRoleProfile();

    // Health of 0 or below refuses the battle.
    if (roleProfile.health <= 0)
    {
      MonoSingleton<GenericTip>.Instance.SetType(Localization.Get("k596"), Localization.Get("k632"), GenericTip.TipType.Cancel);
      baseMenu.SetBtnsActive(false);
      MonoSingleton<GenericTip>.Instance.onCancel = () =>
      {
        MonoSingleton<GenericTip>.Instance.Open(false).onCloseFinished = () =>
        {
          enabled = true;
          baseMenu.SetBtnsActive(true);
        };
      };
      MonoSingleton<GenericTip>.Instance.Open(true);
    }
    else
    {
      RoleProfile monsterRP = MonoSingleton<UserManager>.Instance.GetMonsterProfileInDB(monsterProfile.monsterKey);

      if (monsterRP == null)
      {
        Debug.LogWarning("[Error] not find monster role profile in database, key = " + monsterProfile.monsterKey);
      }
      else
      {
        string monsterInfo = monsterRP.GetMonsterInfo();

        BattleTip.State state = BattleTip.State.AcceptOrCancel;

        bool preAtkChance = false;
        // preAtkChance estimates whether the player outlasts the monster. The turns needed
        // (monster health / damage per hit, integer division) times the monster's hit (at least 1)
        // must be below the player's health. Example: damage 10 vs defence 4 gives 6; monster
        // health 20 gives 3 turns; monster damage 8 vs defence 5 gives 3; 3 × 3 = 9 < health 10,
        // so true. With damage equal to defence, it stays false.
        int damageCross = roleProfile.damage - monsterRP.defence;

        if (damageCross > 0)
        {
          int monsterDamage = monsterRP.damage - roleProfile.defence;
          if (monsterDamage <= 0) monsterDamage = 1;
          if (roleProfile.health > monsterDamage * (monsterRP.health / damageCross))
          {
            preAtkChance = true;
          }
        }

        // The second option is offered only for a monster id already killed at least once, that is
        // not a boss and not the current boss, and only when preAtkChance holds.
        if (MonoSingleton<UserManager>.Instance.userPrefs.GetInt(string.Format("[kill][{0}]", monsterNd.hashId)) > 0 && !monsterProfile.isBoss && BattleManager.bossName != monsterProfile.monsterKey && preAtkChance)
        {
          state = BattleTip.State.AcceptOrUseCM;
        }

        Role monsterRole = MonoSingleton<UserManager>.Instance.GetMonsterInDB(monsterProfile.monsterKey);

        // The real battle: closes the prompt, installs the finish handler, counts the battle and
        // starts it.
        EventDelegate.Callback battleAcceptFn = () =>
        {
          MonoSingleton<BattleTip>.Instance.Open(false);

          BattleManager.onFinished = () =>
          {
            BaseMenu.PlayBGMInMap();

            if (BattleResult.isWiner)
            {
              // If the monster's map object is gone, nothing is recorded and only a warning is
              // logged.
              if (GlobalManager.mapMgr.activeMonsterGo.ContainsKey(monsterNd))
              {
                string mapKey = MapData.current.key;
                string mId = monsterNd.hashId.ToString();
                string mX = monsterNd.x.ToString();
                string mY = monsterNd.y.ToString();

                // Per-position counter key: stage, map key, monster id, x and y, each in brackets.
                // killFlag counts kills per monster id across maps and feeds the second-option
                // test above.
                string flag = string.Format("[{0}][{1}][{2}][{3}][{4}]", stageName, mapKey, mId, mX, mY);

                string killFlag= string.Format("[kill][{0}]", mId);
                Action<string> sumFn = (k) =>
                {
                  int times = MonoSingleton<UserManager>.Instance.userPrefs.GetInt(k) + 1;
                  MonoSingleton<UserManager>.Instance.userPrefs.SetInt(k, times);
                };
                sumFn(flag);
                sumFn(killFlag);

                /* cross a battle */
                EventDelegate.Callback afterWinStoryProc = () =>
                {
                  /* destroy monster and clear node data */
                  GameObject monsterGo = GlobalManager.mapMgr.activeMonsterGo[monsterNd];
                  // Runs after any boss dialog and award. It removes the monster object, queues
                  // the node for SaveDatas to restore, and adds to the total kill count.
                  GlobalManager.mapMgr.activeMonsterGo.Remove(monsterNd);
                  Destroy(monsterGo);
                  // monsterNd.hashId is still the monster id here and is cleared a few lines
                  // later, so the dictionary holds the only copy. Add throws if the node is
                  // already a key.
                  refreshAbleMonster.Add(monsterNd, monsterNd.hashId);
                  {
						int monsterCrossTimes = MonoSingleton<UserManager>.Instance.userPrefs.GetInt("monster");
						monsterCrossTimes++;
						MonoSingleton<UserManager>.Instance.userPrefs.SetInt("monster", monsterCrossTimes);

  						// Achievements fire only on exact totals of 10, 20, 50, 80, 100 and 150,
  						// so each is requested once as the counter rises by one.
  						switch(monsterCrossTimes)
    					{
      						case 10:
        						MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.firstfight);
        						break;
      						case 20:
        						MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.slayingjoy);
        						break;
      						case 50:
        						MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.becomeanadept);
        						break;	
      						case 80:
        						MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.keepslaying);
        						break;
      						case 100:
        						MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.crazyslaughter);
        						break;	
      						case 150:
        						MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.firstslaughter);
        						break;
    					}
                  }
                  // With the node cleared and the A* penalty set to zero, the tile becomes plain
                  // walkable ground.
                  monsterNd.hashId = 0;
                  monsterNd.typeId = 0;

                  //movepenalty
                  AStarManager.Instance.map.Get(monsterNd.x, monsterNd.y).penalty = 0;


                  // Without a stage clear, play resumes on the map. With one, counters are updated
                  // and the scene leaves the map.
                  if(!BattleResult.stageClear)
                  {
                    baseMenu.SetBtnsActive(true);                
                    enabled = true;
                  }
                  else
                  {
                    /* load to main menu normal */
                    if(!PlayerPrefs.HasKey("DontShowAgain"))
                    {
                      // Seeds the flag with 0 only when it is absent, keeping any stored value.
                      PlayerPrefs.SetInt("DontShowAgain",0);
                    }

                    int times=MonoSingleton<UserManager>.Instance.userPrefs.GetInt("stageClearTimes");
					MonoSingleton<UserManager>.Instance.userPrefs.SetInt("stageClearTimes",times+1);

                    // One named boss loads the game-end scene; any other stage-clearing boss leads
                    // to the main menu.
                    if (BattleManager.bossName != "leilong")
                    {
                      baseMenu.LoadToMainMenu();
                    }
                    else
                    {
                      /* king to stage end */
                      UILoading.LoadLevel(SceneType.GameEnd);
                    }

                  }
                  BattleResult.Reset();
                };
                // Set false when a happy-end dialog takes over; that dialog's callback then calls
                // afterWinStoryProc itself.
                bool isFinishBossStory = true;

                /* finish boss story */
                if (monsterProfile.missionId > 0)
                {
                  int missionId = monsterProfile.missionId;
                  Mission bossMission = MissionManager.Instance.GetMission(missionId);
                  if (bossMission != null)
                  {
                    // Missions at 2 or 3 are set to 3 and get the happy-end dialog; other states
                    // go straight to afterWinStoryProc.
                    if (bossMission.state == 2 || bossMission.state == 3)
                    {
                      bossMission.state = 3;
                      int dialogId = monsterProfile.happyEnd;
                      DialogItem dialogItem = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId);
                      if (dialogItem != null)
                      {
                        /* show the king in place of the final boss */
                        GameObject holdInPivot = null;
                        // For the named boss at a stage clear, npcKing is shown where the monster
                        // stands while the monster is hidden.
                        if (BattleResult.stageClear && BattleManager.bossName == "leilong")
                        {
                          /* hide monster and show king in same position */
                          GameObject monsterGo = GlobalManager.mapMgr.activeMonsterGo[monsterNd];
                          /* clear monster same hierachy with origin position and active go */
                          holdInPivot = new GameObject("pivot");
                          // Parenting to the monster and zeroing the local position and scale puts
                          // the pivot on the monster. Reparenting keeps that world position and
                          // makes the pivot a sibling, so hiding the monster leaves it visible.
                          holdInPivot.transform.parent = monsterGo.transform;
                          holdInPivot.layer = monsterGo.layer;
                          holdInPivot.transform.localPosition = Vector3.zero;
                          holdInPivot.transform.localScale = Vector3.one;
                          holdInPivot.transform.parent = monsterGo.transform.parent;
                          if (npcKing != null)
                          {
                            NGUITools.AddChild(holdInPivot, npcKing);
                          }
                          monsterGo.SetActive(false);
                        }

                        // From here the dialog's finish callback runs the awards and
                        // afterWinStoryProc, so the direct call at the end is skipped.
                        isFinishBossStory = false;
                        MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                        {
                          /* reward and return to map */
                          MonoSingleton<UIGetAward>.Instance.PlayIt(bossMission.GetAwardPartInfo(), () =>
                          {
                            bossMission.GetAwards();

                            /* complete the mission */
                            dialogItem.OnFinished();

                            if (holdInPivot != null)
                            {
                              // The pivot and the king under it are removed before
                              // afterWinStoryProc destroys the hidden monster.
                              Destroy(holdInPivot);
                            }

                            /* do the afterWinStory or load to main menu */
                            afterWinStoryProc();
                          });

                        };

                        MonoSingleton<DialogBox>.Instance.Begin(dialogItem);
                      }
                    }
                  }
                }

                /* proc nornal after win story */
                if (isFinishBossStory)
                {
                  afterWinStoryProc();
                }
              }
              else
              {
                Debug.LogWarning("[Error] not find monster active obj in map");
              }
            }
            else
            {
              // With a rebirth item, accepting uses one and resumes play on the map, while
              // cancelling goes to the main menu. Without one, the game returns to the main menu
              // at once.
              EventDelegate.Callback UseRebirthCrossAccepter = () =>
              {
                /* jump to main menu, or use rebirth stone */
                int rebirthStoneNumber = MonoSingleton<UserManager>.Instance.itemMgr.GetItemNumber(Def.RebirthCross);
                if (rebirthStoneNumber > 0)
                {
                  MonoSingleton<GenericTip>.Instance.SetType(Localization.Get("k596"), Localization.Get("k633"), GenericTip.TipType.CancelOrAccept);
                  MonoSingleton<GenericTip>.Instance.onAccept = () =>
                  {
                    MonoSingleton<UserManager>.Instance.itemMgr.UseItem("ChongShengShiZiJia");
                    MonoSingleton<UserManager>.Instance.itemMgr.UpdateItemNumber(Def.RebirthCross, -1);
                    MonoSingleton<GenericTip>.Instance.onCloseFinished = () =>
                    {
                      enabled = true;
                      baseMenu.SetBtnsActive(true);
                    };
                    MonoSingleton<GenericTip>.Instance.Open(false);
                    baseMenu.UpdateRolePanel();
                  };

                  MonoSingleton<GenericTip>.Instance.onCancel = () =>
                  {
                    MonoSingleton<GenericTip>.Instance.onCloseFinished = () =>
                    {
                      baseMenu.LoadToMainMenu();
                    };
                    MonoSingleton<GenericTip>.Instance.Open(false);
                  };

                  MonoSingleton<GenericTip>.Instance.Open(true);
                }
                else
                {
                  baseMenu.LoadToMainMenu();
                }
              };

              /* if can trigger next boss, load to boss-cross first then jump to main menu */
              bool isBossCrossDone = true;
              // Only a boss whose mission is at state 2 plays its bad-end dialog before the
              // rebirth prompt.
              if (monsterProfile.isBoss)
              {
                Mission bossMission = MissionManager.Instance.GetMission(monsterProfile.missionId);
                if (bossMission != null && bossMission.state == 2)
                {
                  int dialogId = monsterProfile.badEnd;
                  DialogItem dialogItem = MonoSingleton<GlobalManager>.Instance.GetDialog(dialogId);
                  if (dialogItem != null)
                  {
                    isBossCrossDone = false;
                    MonoSingleton<DialogBox>.Instance.onDialogFinished = () =>
                    {
                      dialogItem.OnFinished();
                      UseRebirthCrossAccepter();
                    };

                    MonoSingleton<DialogBox>.Instance.Begin(dialogItem);
                  }
                }
              }

              if (isBossCrossDone)
              {
                UseRebirthCrossAccepter();
              }
            }      
          };
		
          /* refresh battle times */
          {
            // Counted each time a battle actually starts, just before TriggerBattle.
            int times=MonoSingleton<UserManager>.Instance.userPrefs.GetInt("battleTimes") + 1;
			MonoSingleton<UserManager>.Instance.userPrefs.SetInt("battleTimes",times);
          }
          MonoSingleton<BattleManager>.Instance.TriggerBattle(MonoSingleton<UserManager>.Instance.GetRoleKey(), monsterProfile.monsterKey);
          BaseMenu.PlayBattleBGM();
        };

        // Closes the prompt and gives control back to the map with no battle.
        EventDelegate.Callback battleCancelFn = () =>
        {
          MonoSingleton<BattleTip>.Instance.Open(false);
          enabled = true;
          baseMenu.SetBtnsActive(true);
        };

        // Grants a win without a battle. Rewards, kill counters, monster removal and node clearing
        // happen here, but there is no boss story or stage-clear handling.
        EventDelegate.Callback battleWinFn = () =>
        {
          CombatMachine.SubTimes();

          MonoSingleton<BattleTip>.Instance.Open(false);

          // Example: buy 5 with a gold rank of 2 gives 10 gold; exp is scaled the same way by the
          // exp rank.
          int glod = monsterRP.buy * MonoSingleton<UserManager>.Instance.itemMgr.GetGlodAwardRank();
          int exp = monsterRP.experience * MonoSingleton<UserManager>.Instance.itemMgr.GetExpAwardRank(); ;

          RoleProfile roleProfileInCity = MonoSingleton<UserManager>.Instance.GetRoleProfile();
          // The DB snapshots before and after UpdateExp give the stat gains from level-ups; for
          // example, health 100 before and 120 after sets hpUped to 20. oldLv is read before any
          // update.
          RoleProfile roleProfInDB = MonoSingleton<UserManager>.Instance.GetRoleProfileInDB();
          int oldLv = roleProfileInCity.level;
          MonoSingleton<UserManager>.Instance.UpdateGlod(glod);
          MonoSingleton<UserManager>.Instance.UpdateExp(exp);

          RoleProfile roleProfInDBend = MonoSingleton<UserManager>.Instance.GetRoleProfileInDB();

          BattleResult.isWiner = true;
          BattleResult.glodUped = glod;
          BattleResult.expUped = exp;
          BattleResult.lvUped = roleProfileInCity.level - oldLv;
          BattleResult.hpUped = roleProfInDBend.health - roleProfInDB.health;
          BattleResult.atkUped = roleProfInDBend.damage - roleProfInDB.damage;
          BattleResult.defUped = roleProfInDBend.defence - roleProfInDB.defence;

          // Health is refilled only when at least one level was gained.
          if(BattleResult.lvUped>0)
          {
            MonoSingleton<UserManager>.Instance.ResetHealth();
          }

          MonoSingleton<BattleManager>.Instance.LevelAchievementCheck(roleProfileInCity.level);

          // Input returns only when the winner tip is accepted; the bookkeeping below runs
          // immediately without waiting for it.
          MonoSingleton<WinerTip>.Instance.Open(true).onAccept =()=>
          {
            enabled = true;
            baseMenu.SetBtnsActive(true);
            MonoSingleton<WinerTip>.Instance.Open(false);
            baseMenu.UpdateRolePanel(); 
          };

          // Same recording as the battle path: per-position and per-id counters, monster removal,
          // the respawn queue and the kill total.
          if (GlobalManager.mapMgr.activeMonsterGo.ContainsKey(monsterNd))
          {
            string mapKey = MapData.current.key;
            string mId = monsterNd.hashId.ToString();
            string mX = monsterNd.x.ToString();
            string mY = monsterNd.y.ToString();

            string flag = string.Format("[{0}][{1}][{2}][{3}][{4}]", stageName, mapKey, mId, mX, mY);

            string killFlag= string.Format("[kill][{0}]", mId);
            Action<string> sumFn = (k) =>
            {
              int times = MonoSingleton<UserManager>.Instance.userPrefs.GetInt(k) + 1;
              MonoSingleton<UserManager>.Instance.userPrefs.SetInt(k, times);
            };
            sumFn(flag);
            sumFn(killFlag);

            GameObject monsterGo = GlobalManager.mapMgr.activeMonsterGo[monsterNd];
            GlobalManager.mapMgr.activeMonsterGo.Remove(monsterNd);
            Destroy(monsterGo);
            // Add throws if this node is already queued.
            refreshAbleMonster.Add(monsterNd, monsterNd.hashId);
            {
				int monsterCrossTimes = MonoSingleton<UserManager>.Instance.userPrefs.GetInt("monster");
				monsterCrossTimes++;
				MonoSingleton<UserManager>.Instance.userPrefs.SetInt("monster", monsterCrossTimes);

  				switch(monsterCrossTimes)
    			{
      				case 10:
        				MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.firstfight);
        				break;
      				case 20:
        				MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.slayingjoy);
        				break;
      				case 50:
        				MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.becomeanadept);
        				break;	
      				case 80:
        				MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.keepslaying);
        				break;
      				case 100:
        				MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.crazyslaughter);
        				break;	
      				case 150:
        				MonoSingleton<UserManager>.Instance.GetAchievement(AchievementType.firstslaughter);
        				break;
    			}
            }
            monsterNd.hashId = 0;
            monsterNd.typeId = 0;

            //movepenalty
            AStarManager.Instance.map.Get(monsterNd.x, monsterNd.y).penalty = 0;

            // Reset here because this path never goes through BattleManager.onFinished.
            BattleResult.Reset();
          }
          else
          {
            Debug.LogWarning("[Error] not find monster active obj in map");
          }
        };

        baseMenu.SetBtnsActive(false);
        // The fourth callback closes the prompt and offers a window to cancel or jump to the item
        // shop. Both choices restore input and close the window.
        MonoSingleton<BattleTip>.Instance.UpdatePanel(state, monsterInfo, monsterRole, battleAcceptFn, battleCancelFn, battleWinFn, () =>
          {
            MonoSingleton<BattleTip>.Instance.Open(false);

            UIEventListener.VoidDelegate cancelFn = go =>
            {
              enabled = true;
              baseMenu.SetBtnsActive(true);
              MonoSingleton<UITipInWindow>.Instance.Open(false,string.Empty,null,null);
            };

            UIEventListener.VoidDelegate gotoShopFn = go =>
            {
              enabled = true;
              baseMenu.SetBtnsActive(true);
              baseMenu.ForceToItemShopMenu(null);
              MonoSingleton<UITipInWindow>.Instance.Open(false,string.Empty,null,null);
            };

            MonoSingleton<UITipInWindow>.Instance.Open(true,Localization.Get("k1409"),cancelFn,gotoShopFn);

          });
        // The buttons were hidden before the prompt opened, and each callback restores them.
        MonoSingleton<BattleTip>.Instance.Open(true);
      }
    }
  }
}
