/*
 * Builds and redraws the tile map of a level on an NGUI grid. Start connects this scene's managers
 * to the UserManager and GlobalManager singletons and loads MapDataInfo, preferring the saved copy
 * and otherwise loading and saving it. It then indexes the maps by key, builds an xCount by yCount
 * widget table, draws the front map through SwitchToMap and places the player role. Each
 * SwitchToMap clears the per-map dictionaries and panels, adds tile sprites per node, and rebuilds
 * the A* grid, whose SetupNode callback sets penalties and spawns door, item, NPC, monster and
 * DengZhu objects. OnDestroy undoes the singleton links that Start made.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using AStar;

public class MapManager : MonoBehaviour
{
	#region 变量

	#region public

	/// <summary>
	/// Set to true only when neither the saved copy nor the fallback load in Start returns a
	/// MapDataInfo.
	/// </summary>
	[HideInInspector]
	public bool loadMapError = false;
	/// <summary>
	/// Invoked at the end of every SwitchToMap, after SetupNode has run and spawned the node
	/// objects.
	/// </summary>
	public EventDelegate.Callback onSwitchMapFinished = null;
	public float xOffset = 0;//从配置文件生成NGUITable并Reposition之后，下一步是Table整体在Panel里面的偏移，不再由unity自己控制偏移
	public float yOffset = 0;
	public GameObject mapRoot;
	public GameObject roleRoot;
	/// <summary>
	/// Sprites whose spDepth is 100 or more are reparented here, and its children are destroyed on
	/// every map switch.
	/// </summary>
	public GameObject pnlMapAboveRole;
	public GameObject pnlDengzhu;
	/// <summary>
	/// Monster objects are reparented here in SetupNode, and SwitchToMap clears its children
	/// without a null check, so it must be assigned.
	/// </summary>
	public GameObject pnlMonster;
	//进入任意一个关卡，需要设置以下参数
	public EquipmentManager equipmentMgr;
	public RoleManager roleMgr;
	public RolePrefabs roleInRoom;

	[HideInInspector]
	public MapDataInfo mapDataInfo;//每一层地图的数据都预先做好了，存放在Assets/Resources/中
	/// <summary>
	/// These four dictionaries hold the objects spawned for the current map only, keyed by the node
	/// they stand on, and SwitchToMap clears them before each redraw.
	/// </summary>
	public Dictionary<NodeData, GameObject> activeMonsterGo = new Dictionary<NodeData, GameObject>();
	public Dictionary<NodeData, GameObject> doors = new Dictionary<NodeData, GameObject>();
	public Dictionary<NodeData, GameObject> items = new Dictionary<NodeData, GameObject>();
	public Dictionary<NodeData, GameObject> npcs = new Dictionary<NodeData, GameObject>();
	/// <summary>
	/// Maps each grid widget's GameObject to the NodeData drawn in that cell; it is rebuilt on
	/// every switch.
	/// </summary>
	public Dictionary<GameObject, NodeData> nodeDatas = new Dictionary<GameObject, NodeData>();
	[HideInInspector]
	public XiaoGuai xiaoguai;
	[HideInInspector]
	public List<UIEventListener> listeners = new List<UIEventListener>();
	/// <summary>
	/// Filled once in Start from mapDataList; a repeated key logs a warning and quits.
	/// </summary>
	public Dictionary<string, MapData> mapDatas = new Dictionary<string, MapData>();
	[HideInInspector]
	public float sizeScale = 1.0f;
	public string path { get; private set; }
	/// <summary>
	/// Indexed [x, y]; built once in Start and reused by every map switch, which only replaces the
	/// widgets' children.
	/// </summary>
	public UIWidget[,] widgets { get; private set; }
	public string file { get; private set; }
	public int xCount = Def.xCount;//表格这两个参数与MapDataInfo中预先做好的对应
	public int yCount = Def.yCount;
	public int size = Def.defaultSize;
	public int monsterScaleInMap = Def.scaleInMap;
	public ProfileManager doorMgr;
	public ProfileManager npcMgr;
	public GameObject dialogRoot;

	#endregion

	#region private

	/// <summary>
	/// Both prefab sets are copied from GlobalManager in Start; SetupNode uses the boss set for
	/// boss profiles outside ClassicMode.
	/// </summary>
	private RolePrefabs bossPrefabInMap = null;
	private RolePrefabs monsterPrefabInMap = null;
	/// <summary>
	/// Recomputed in Start as sizeScale times Def.offsetYInMap, so monsters sit lower or higher in
	/// proportion to the tile size.
	/// </summary>
	private float monsterYOffset = Def.offsetYInMap;

	#endregion

	#endregion

	#region OnDestroy()

	/// <summary>
	/// Clears the local collections and unsets every singleton field that Start assigned, then
	/// destroys the map role and the loadToPlay object. Each singleton is null-checked first.
	/// </summary>
	void OnDestroy()
	{
		xiaoguai = null;
		activeMonsterGo.Clear ();
		doors.Clear ();
		items.Clear ();
		npcs.Clear ();
		nodeDatas.Clear ();
		listeners.Clear ();
		mapDatas.Clear ();
		//
		doorMgr = null;
		npcMgr = null;
		bossPrefabInMap = null;
		monsterPrefabInMap = null;
		//
		if (MonoSingleton<UserManager>.Instance != null)
		{
			MonoSingleton<UserManager>.Instance.monsterMgr = null;
			MonoSingleton<UserManager>.Instance.equipMgr = null;
			MonoSingleton<UserManager>.Instance.roleMgr = null;
		}
		if (MonoSingleton<GlobalManager>.Instance != null)
		{
			MonoSingleton<GlobalManager>.Instance.monsterInMap = null;
			MonoSingleton<GlobalManager>.Instance.monsterInRoom = null;
			MonoSingleton<GlobalManager>.Instance.bossInMap = null;
			MonoSingleton<GlobalManager>.Instance.doorMgr = null;
			MonoSingleton<GlobalManager>.Instance.npcMgr = null;
			MonoSingleton<GlobalManager>.Instance.dengzhuMgr = null;
			MonoSingleton<GlobalManager>.Instance.rolePrefabsInRoom = null;
			//
			MonoSingleton<GlobalManager>.Instance.RemoveDialogItems ();
			MonoSingleton<GlobalManager>.Instance.fxClips.Clear ();
			//
			if (GlobalManager.roleInMapGo != null)
			{
				UnityEngine.Object.Destroy (GlobalManager.roleInMapGo);
			}
			GlobalManager.roleInMapGo = null;
			UnityEngine.Object.Destroy (GlobalManager.loadToPlay.gameObject);
			GlobalManager.loadToPlay = null;
		}
	}

	#endregion

	/// <summary>
	/// Awake runs before Start, so this environment variable is already set when Start loads the
	/// map data.
	/// </summary>
	private void Awake()
	{
		System.Environment.SetEnvironmentVariable ("MONO_REFLECTION_SERIALIZER", "yes");
	}

	#region Start()

	/// <summary>
	/// Order matters: singletons are wired first, the map data is loaded and the grid is built, the
	/// front map is drawn, and only then is the role placed and the saved floor restored.
	/// </summary>
	private void Start()
	{
		// Without a UserManager nothing is wired and no map is built.
		if (MonoSingleton<UserManager>.Instance == null)
		{
			return;
		}
		// Compares the active scene's name, so storyMode is true only in the scene named
		// StoryMode.
		GameEnd.storyMode = System.String.Equals (Application.loadedLevelName, "StoryMode");
		if (equipmentMgr != null)
		{
			MonoSingleton<UserManager>.Instance.equipMgr = equipmentMgr;
			MonoSingleton<UserManager>.Instance.equipMgr.Hash ();
		}
		if (roleMgr != null)
		{
			MonoSingleton<UserManager>.Instance.roleMgr = roleMgr;
			MonoSingleton<UserManager>.Instance.roleMgr.Hash ();
		}

		if (roleInRoom != null)
		{
			MonoSingleton<GlobalManager>.Instance.rolePrefabsInRoom = roleInRoom;
		}
		//
		MonoSingleton<UserManager>.Instance.monsterMgr = GlobalManager.loadToPlay.monsters;
		MonoSingleton<UserManager>.Instance.monsterMgr.Hash ();
		MonoSingleton<GlobalManager>.Instance.monsterInMap = GlobalManager.loadToPlay.monsterInRoom;
		MonoSingleton<GlobalManager>.Instance.monsterInRoom = GlobalManager.loadToPlay.monsterInRoom;
		MonoSingleton<GlobalManager>.Instance.bossInMap = GlobalManager.loadToPlay.bossInMap;
		MonoSingleton<GlobalManager>.Instance.dengzhuMgr = GlobalManager.loadToPlay.dengzhuMgr;
		MonoSingleton<GlobalManager>.Instance.doorMgr = doorMgr;
		MonoSingleton<GlobalManager>.Instance.npcMgr = npcMgr;

		this.xiaoguai = GlobalManager.loadToPlay.GetComponent<XiaoGuai> ();

		if (MonoSingleton<GlobalManager>.Instance.dengzhuMgr != null)
		{
			MonoSingleton<GlobalManager>.Instance.dengzhuMgr.HashProfiles ();
		}
		MonoSingleton<GlobalManager>.Instance.doorMgr.HashProfiles ();
		MonoSingleton<GlobalManager>.Instance.npcMgr.HashProfiles ();
		//把关于哪些事收集起来，放到global里面
		if (dialogRoot != null)
		{
			MonoSingleton<GlobalManager>.Instance.AddDialogItems (dialogRoot);
		}
		else if (GlobalManager.loadToPlay.dialogRoot != null)
		{
			MonoSingleton<GlobalManager>.Instance.AddDialogItems (GlobalManager.loadToPlay.dialogRoot);
		}

		MonoSingleton<GlobalManager>.Instance.fxClips.Clear ();
		MonoSingleton<GlobalManager>.Instance.fxClips.AddRange (GlobalManager.loadToPlay.battleFxSounds);

		bossPrefabInMap = MonoSingleton<GlobalManager>.Instance.bossInMap;
		monsterPrefabInMap = MonoSingleton<GlobalManager>.Instance.monsterInMap;

		MapPart mp = MonoSingleton<GlobalManager>.Instance.GetMapPart ();
		// In story mode with a stored tutorial state, EnterStage and EnterBattle remove the stage
		// description panel. Any other state fills it, using mapIndex as an index into both
		// eight-entry key arrays, so mapIndex must be 0 to 7; an index of 1 also passes true as
		// the first argument.
		if (GameEnd.storyMode && PlayerPrefs.HasKey ("MtwyTutorialKey"))
		{
			int tutorialState = PlayerPrefs.GetInt ("MtwyTutorialKey");
			switch (tutorialState)
			{
			case Def.EnterStage:
			case Def.EnterBattle:
				if (MonoSingleton<UIStageDesc>.Instance != null)
				{
					GameObject.Destroy (MonoSingleton<UIStageDesc>.Instance.gameObject);
				}
				break;
			default:
				if (MonoSingleton<UIStageDesc>.Instance != null)
				{
					string[] nameKeys = new string[]{ "k1348", "k1349", "k1350", "k1351", "k1352", "k1353", "k1354", "k1419" };
					string[] descKeys = new string[]{ "k1355", "k1356", "k1357", "k1358", "k1359", "k1360", "k1361", "k1" };
					MonoSingleton<UIStageDesc>.Instance.SetupPanel (GlobalManager.mapIndex == 1, GlobalManager.loadToPlay.battleBg, Localization.Get (nameKeys [GlobalManager.mapIndex]), Localization.Get (descKeys [GlobalManager.mapIndex]));
				}
				break;
			}
		}
		ToOtherFloor tof = GameObject.FindObjectOfType<ToOtherFloor> ();
		if (tof != null)
		{
			tof.SetupList ();
		}
		if (MonoSingleton<GameController>.Instance != null)
		{
			MonoSingleton<GameController>.Instance.SetupStageName ();
		}
		// mp was fetched before this reset, so its file name and start cell are still the ones
		// read below.
		MonoSingleton<GlobalManager>.Instance.ResetMapPart ();//只有当马上进入新的地图，MapPart文件影响的内容才会消失
		file = mp.fileName;
		int startX = mp.startX;
		int startY = mp.startY;
		// For a file named A this gives savePath + "Save/A.unity3d".
		path = Paths.savePath + "Save/" + file + ".unity3d";
		// The saved copy is tried first. If it is missing, the file is loaded with the true flag
		// and written to path, so the next Start takes the first branch.
		if (SaveOrLoad.Load (path, false, out mapDataInfo))
		{
		}
		else if (SaveOrLoad.Load (file, true, out mapDataInfo))
		{
			SaveOrLoad.Save (path, mapDataInfo);
		}
		else
		{
			loadMapError = true;
			Application.Quit ();
		}

		MapData md = null;
		// Builds the key index; a duplicate key logs a warning and calls Application.Quit.
		for (int i = 0, imax = mapDataInfo.mapDataList.Count; i < imax; ++i)
		{
			md = mapDataInfo.mapDataList [i];
			if (mapDatas.ContainsKey (md.key))
			{
				UnityEngine.Debug.LogWarning ("地图名字重复," + md.key);
				Application.Quit ();
			}
			else
			{
				mapDatas.Add (md.key, md);
			}
		}

		// front names the map shown first, and it must be one of the listed keys.
		if (mapDataInfo.front == string.Empty || (!mapDatas.ContainsKey (mapDataInfo.front)))
		{
			UnityEngine.Debug.LogWarning ("请确保mapDataList里面包含地图[" + mapDataInfo.front + "]");
			Application.Quit ();
		}
		MapData.current = mapDatas [mapDataInfo.front];
		//进入StoryMode的地图，尺寸93不适合，设置为60比较合适
		this.sizeScale = 1.0f * this.size / Def.defaultSize;
		this.monsterYOffset = sizeScale * Def.offsetYInMap;
		GameObject sampleTile;
		//主角人所能触到的摄像机及其所属NGUI的root
		AStarManager.Instance.rayCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		GameObject curRoot = AStarManager.Instance.rayCamera.gameObject;//UI的root
		widgets = NGUITools2.AddWidgetTable (mapRoot,
			this.xCount,
			this.yCount,
			this.size,
			0,
			out sampleTile);
		// The offsets are applied to the sample tile only after the table is built, as a final
		// shift.
		sampleTile.transform.localPosition = sampleTile.transform.localPosition + new Vector3 (xOffset, yOffset, 0);
		// One listener per cell, collected column by column; SetEventListeners later gives all of
		// them the same click handler.
		for (int x = 0; x < this.xCount; ++x)
		{
			for (int y = 0; y < this.yCount; ++y)
			{
				listeners.Add (UIEventListener.Get (widgets [x, y].gameObject));
			}
		}
		// Draws the front map first; the saved-floor branch below may switch again.
		SwitchToMap (MapData.current);
		if (GlobalManager.roleInMapGo != null)
		{
			Transform tf = GlobalManager.roleInMapGo.transform;
			tf.parent = roleRoot.transform;
			tf.localScale = Vector3.one;
			// Moves the role onto the start cell's widget while keeping the role's own z.
			Vector3 v3 = widgets [startX, startY].transform.position;
			v3.z = tf.position.z;
			tf.position = v3;
			GlobalManager.mover = GetComponent<MoveController>();
			GlobalManager.mover.Init(tf, curRoot.GetComponentInParent<UIRoot>());
			GlobalManager.playerAnim = GlobalManager.mover.moveTarget.GetComponentInChildren<RoleAnimInMap>();
			GlobalManager.mapMgr = this;

			if (MonoSingleton<GameController>.Instance != null)
			{
				SetEventListeners (MonoSingleton<GameController>.Instance.OnClickMap);
				MonoSingleton<GameController>.Instance.enabled = true;
			}

			GameController2 gc2 = MonoSingleton<GameController2>.Instance;
			if (gc2 != null)
			{
				gc2.AttachEvents ();
				// Restores saved progress. For a different floor, it switches to that map and
				// moves the role to the saved cell. On the same floor, a saved cell that differs
				// from the start cell is overwritten with the start cell and the role is moved
				// there. With no saved floor, the start cell and current key are recorded.
				if (!String.IsNullOrEmpty (MonoSingleton<GameController2>.Instance.data.lastFloor))
				{
					if (gc2.data.lastFloor != MapData.current.key)
					{
						MapData toLastMd = null;
						for (int j = 0, jmax = mapDataInfo.mapDataList.Count; j < jmax; ++j)
						{
							toLastMd = mapDataInfo.mapDataList [j];
							if (toLastMd.key == gc2.data.lastFloor)
							{
								MapData.current = toLastMd;
								SwitchToMap (toLastMd);
								GlobalManager.mover.moveTarget.position = widgets [gc2.data.lastX, gc2.data.lastY].transform.position;
							}
						}
					}
					else
					{
						if (gc2.data.lastX != startX || gc2.data.lastY != startY)
						{
							gc2.data.lastX = startX;
							gc2.data.lastY = startY;
							GlobalManager.mover.moveTarget.position = widgets [startX, startY].transform.position;
						}
					}
				}
				else
				{
					gc2.data.lastX = startX;
					gc2.data.lastY = startY;
					gc2.data.lastFloor = MapData.current.key;
				}
			}
		}
		else
		{
			UnityEngine.Debug.LogError ("Please Set Up Role's Prefab");
			Application.Quit ();
		}
		// The fade below runs only in story mode with a stored tutorial state.
		MonoSingleton<GlobalManager>.Instance.guiFader.content = string.Empty;
		if (GameEnd.storyMode && PlayerPrefs.HasKey ("MtwyTutorialKey"))
		{
			int tutorialState = PlayerPrefs.GetInt ("MtwyTutorialKey");
			switch (tutorialState)
			{
			case Def.EnterStage:
				// Advancing the stored state means the next Start goes through the EnterBattle
				// branch.
				PlayerPrefs.SetInt ("MtwyTutorialKey", Def.EnterBattle);
				MonoSingleton<GameController>.Instance.EnterTutorial ();
				MonoSingleton<GlobalManager>.Instance.guiFader.Fade (false, 0.3f);
				
				break;
			case Def.EnterBattle:
				MonoSingleton<GameController>.Instance.EnterTutorial ();
				MonoSingleton<GlobalManager>.Instance.guiFader.Fade (false, 0.3f);
				break;
			default:
				// When this fade completes, the stage description panel is made clickable, and a
				// click starts FadeInGUI.
				MonoSingleton<GlobalManager>.Instance.guiFader.Fade (false, 0.3f,delegate {
					if (MonoSingleton<UIStageDesc>.Instance != null){
						MonoSingleton<UIStageDesc>.Instance.EnableClick (FadeInGUI);
					}
				});
				break;
			}
		}
	}

	/// <summary>
	/// Waits one frame, then runs Fade with true over 0.3 seconds and chains FadeOutGUI when it
	/// completes.
	/// </summary>
	private void FadeInGUI()
	{
		MonoExtend.YieldOneFrame (this, delegate
		{
			MonoSingleton<GlobalManager>.Instance.guiFader.Fade (true, 0.3f, FadeOutGUI);
		});
	}

	/// <summary>
	/// Schedules the closing fade for the next frame, but destroys the stage description panel
	/// right away.
	/// </summary>
	private void FadeOutGUI()
	{
		MonoExtend.YieldOneFrame (this, delegate
		{
			MonoSingleton<GlobalManager>.Instance.guiFader.Fade (false, 0.3f);
		});
		GameObject.Destroy (MonoSingleton<UIStageDesc>.Instance.gameObject);
	}
	#endregion

	#region 实用的外部接口

	/// <summary>
	/// Scans the current map by the node array's own dimensions, not xCount and yCount. It returns
	/// matching nodes column by column and gives an empty list when none match.
	/// </summary>
	public static List<NodeData> GetAllEntity(int typeId)
	{
		List<NodeData> ret = new List<NodeData> ();
		int xMax = MapData.current.nodeDatas.GetLength (0);
		int yMax = MapData.current.nodeDatas.GetLength (1);
		NodeData nd = default(NodeData);
		for (int x = 0; x < xMax; ++x)
		{
			for (int y = 0; y < yMax; ++y)
			{
				nd = MapData.current.nodeDatas [x, y];
				if (nd.typeId == typeId)
				{
					ret.Add (nd);
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Linear search that returns the first map with this key, or null.
	/// </summary>
	public MapData GetMapData(string key)
	{
		MapData md = null;
		for (int i = 0, imax = mapDataInfo.mapDataList.Count; i < imax; ++i)
		{
			md = mapDataInfo.mapDataList [i];
			if (md.key == key)
			{
				return md;
			}
		}
		return null;
	}

	#region 强烈尝试在Assets/Editor里面把这个脚本的内容剪切出来，不可能办到

	/// <summary>
	/// Returns an empty string when no map is current.
	/// </summary>
	public static string GetCurrentMapName()
	{
		return MapData.current != null ? MapData.current.key : string.Empty;
	}

	#endregion
	/// <summary>
	/// Does nothing when no item object is recorded for the node.
	/// </summary>
	public void DestroyItemGo(NodeData stayIn)
	{
		if (items.ContainsKey (stayIn))
		{
			GameObject itemGo = items [stayIn];
			items.Remove (stayIn);
			GameObject.Destroy (itemGo);
		}
	}

	/// <summary>
	/// Replaces, rather than adds to, the click handler of every cell; passing null clears them.
	/// </summary>
	public void SetEventListeners(UIEventListener.VoidDelegate callback)
	{
		for (int i = 0, imax = listeners.Count; i < imax; ++i)
		{
			listeners [i].onClick = callback;
		}
	}

	/// <summary>
	/// Widths and heights are floored, so with sizeScale 0.5 a width of 75 becomes 37. Null entries
	/// are skipped, and calling this twice on the same sprite scales it twice.
	/// </summary>
	public void ApplyScaleSize(params UISprite[] sp)
	{
		UISprite s = null;
		for (int i = 0, imax = sp.Length; i < imax; ++i)
		{
			s = sp [i];
			if (s != null)
			{
				s.width = Mathf.FloorToInt (sizeScale * s.width);
				s.height = Mathf.FloorToInt (sizeScale * s.height);
			}
		}
	}

	/// <summary>
	/// Same scaling as the overload above, but it also sets each sprite's depth; SetupNode passes
	/// 4.
	/// </summary>
	public void ApplyScaleSize(int depth, params UISprite[] sp)
	{
		UISprite s = null;
		for (int i = 0, imax = sp.Length; i < imax; ++i)
		{
			s = sp [i];
			if (s != null)
			{
				s.depth = depth;
				s.width = Mathf.FloorToInt (sizeScale * s.width);
				s.height = Mathf.FloorToInt (sizeScale * s.height);
			}
		}
	}

	/// <summary>
	/// Collects every Entrance node, keyed by the list index of the map it leads to, and picks the
	/// one with the lowest index. For example, entrances to maps at indexes 3 and 1 give the
	/// entrance to map 1. It needs at least one entrance, each leading to a different map, because
	/// Dictionary.Add throws on a repeated key. It then returns the first Way neighbour in the
	/// order y+1, y-1, x-1, x+1, or null.
	/// </summary>
	public NodeData GetBornNode()
	{
		List<int> indexes = new List<int> ();
		Dictionary<int, NodeData> entrances = new Dictionary<int, NodeData> ();
		NodeData trap = null;
		for (int x = 0; x < this.xCount; ++x)
		{
			for (int y = 0; y < this.yCount; ++y)
			{
				trap = MapData.current.nodeDatas [x, y];
				if (trap.typeId == Def.Entrance)
				{
					int index = mapDataInfo.mapDataList.IndexOf (GetToMapByEntrance (trap));
					indexes.Add (index);
					entrances.Add (index, trap);
				}
			}
		}
		trap = entrances[Mathf.Min(indexes.ToArray())];

		NodeData[] neighbours = new NodeData[4];

		if (trap.y + 1 < this.yCount)
		{
			neighbours [0] = MapData.current.nodeDatas [trap.x, trap.y + 1];
		}
		if (trap.y - 1 >= 0)
		{
			neighbours [1] = MapData.current.nodeDatas [trap.x, trap.y - 1];
		}
		if (trap.x - 1 >= 0)
		{
			neighbours [2] = MapData.current.nodeDatas [trap.x - 1, trap.y];
		}
		if (trap.x + 1 < this.xCount)
		{
			neighbours [3] = MapData.current.nodeDatas [trap.x + 1, trap.y];
		}
		for (int i = 0; i < 4; ++i)
		{
			if (neighbours[i] != null && neighbours[i].typeId == Def.Way)
			{
				return neighbours [i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the map named by the entrance's toMap. For a node that is not an Entrance, or a
	/// toMap that is not listed, it logs a warning and returns null.
	/// </summary>
	public MapData GetToMapByEntrance(NodeData nd)
	{
		if (nd.typeId != Def.Entrance)
		{
			UnityEngine.Debug.LogWarning ("233");
		}
		else
		{
			MapData toMd = null;
			for (int i = 0, imax = mapDataInfo.mapDataList.Count; i < imax; ++i)
			{
				toMd = mapDataInfo.mapDataList [i];
				if (toMd.key == nd.toMap)
				{
					return toMd;
				}
			}
			UnityEngine.Debug.LogWarning ("hh");
		}
		return null;
	}

	/// <summary>
	/// Each non-matching pass resets switchTo to null, so after the loop it holds either the match
	/// or null. It returns false for an unknown key or the current map, and true after redrawing.
	/// </summary>
	public bool SwitchToMap(string key)
	{
		MapData switchTo = null;
		for (int i = 0, imax = mapDataInfo.mapDataList.Count; i < imax; ++i)
		{
			switchTo = mapDataInfo.mapDataList [i];
			if (switchTo.key == key)
			{
				break;
			}
			switchTo = null;
		}
		bool ret = switchTo != null && switchTo != MapData.current;
		if (ret)
		{
			SwitchToMap (switchTo);
		}
		return ret;
	}

	/// <summary>
	/// Always redraws, even when md is already current; Start relies on this for the front map.
	/// </summary>
	public void SwitchToMap(MapData md)
	{
		if (MapData.current != md)
		{
			MapData.current = md;
		}
		doors.Clear ();
		activeMonsterGo.Clear ();
		items.Clear ();
		npcs.Clear ();
		//
		nodeDatas.Clear ();
		//
		NodeData[,] aimData = MapData.current.nodeDatas;
		NodeData node = null;
		UIWidget widget = null;
		NodeSpriteData spData = null;
		UISprite sprite = null;
		List<NodeSpriteData> aimDataList = null;
		if (pnlMapAboveRole != null)
		{
			// Children are removed by index from last to first.
			for (int i3 = pnlMapAboveRole.transform.childCount - 1; i3 >= 0; --i3)
			{
				GameObject.Destroy (pnlMapAboveRole.transform.GetChild (i3).gameObject);
			}
		}
		for (int i3 = pnlMonster.transform.childCount - 1; i3 >= 0; --i3)
		{
			GameObject.Destroy (pnlMonster.transform.GetChild (i3).gameObject);
		}
		if (pnlDengzhu != null)
		{
			for (int i3 = pnlDengzhu.transform.childCount - 1; i3 >= 0; --i3)
			{
				GameObject.Destroy (pnlDengzhu.transform.GetChild (i3).gameObject);
			}
		}
		//不再涉及GlobalManager.mover，也就是人物图案，只用到了地图行列的调度和UIWidget的添加
		for (int i = 0; i < this.xCount; ++i)
		{
			// zBase restarts at 0 for each column and drops by 8 per row, so sprite k at row j
			// gets depth k - 8(j+1). Row 0 uses -8 to -1 and row 1 uses -16 to -9, so up to eight
			// layers per node stay separate.
			int zBase = 0;
			for (int j = 0; j < this.yCount; ++j)
			{
				zBase -= 8;
				node = aimData [i, j];
				// Stores the grid position on the node, so later lookups by nd.x and nd.y match
				// this cell.
				node.x = i;
				node.y = j;
				widget = widgets [i, j];
				//在表格的行列唯一确定下，在这个脚本中为MapData的数值。
				nodeDatas.Add (widget.gameObject, node);
				for (int i4 = widget.transform.childCount - 1; i4 >= 0; --i4)
				{
					GameObject.Destroy (widget.transform.GetChild (i4).gameObject);
				}
				aimDataList = node.spriteDataList;
				// Walking backwards lets RemoveAt drop empty-named entries without skipping any;
				// those entries are removed from the map data itself.
				for (int k = aimDataList.Count - 1; k >= 0; --k)
				{
					spData = aimDataList [k];
					if (spData.spName == string.Empty)
					{
						aimDataList.RemoveAt (k);
					}
					else
					{
						sprite = NGUITools2.AddSprite (widget.gameObject,
							GlobalManager.loadToPlay.mapAtlas,
							spData.spName,
							UIBasicSprite.Type.Sliced,
							zBase + k,
							this.size,
							0);
						// Flip codes: 1 is horizontal, 2 is vertical, 3 is both, and any other
						// value is none.
						if (spData.flip == 1)
						{
							sprite.flip = UIBasicSprite.Flip.Horizontally;
						}
						else if (spData.flip == 2)
						{
							sprite.flip = UIBasicSprite.Flip.Vertically;
						}
						else if (spData.flip == 3)
						{
							sprite.flip = UIBasicSprite.Flip.Both;
						}
						else
						{
							sprite.flip = UIBasicSprite.Flip.Nothing;
						}
						//在UIWidget父节点下，让child的UIBasicSprite相对于parent设置轴心，传入的Pivot类型必须为9个轴心
						NGUITools2.Constrain (sprite, UIWidget.Pivot.Bottom, widget);
						NGUITools2.AddPixels (sprite, 1);
						// Reparented after Constrain and AddPixels have already positioned it
						// against the cell.
						if (spData.spDepth >= 100)
						{
							sprite.transform.parent = pnlMapAboveRole.transform;
						}
					}
				}
			}
		}

		// The A* grid is recreated at the table's size. SetupNode is passed to the new map's
		// Handle, and it returns false only for Building nodes.
		AStarManager.Instance.CreateMap (this.xCount, this.yCount);
		AStarManager.Instance.map.Handle (SetupNode);

		if (onSwitchMapFinished != null)
		{
			onSwitchMapFinished ();
		}
		//强制回收无效引用占用的内存
		GC.Collect();
	}

	/// <summary>
	/// The penalty depends on the scene name. In StoryMode: Entrance 100, Monster 200, Events 200
	/// only when hashId is 1, Npc 100, Door 100. Elsewhere: Entrance 150, Monster 100, Npc 100,
	/// Door 150. Other types leave the penalty unchanged.
	/// </summary>
	public static void MakePenalty(Node n, NodeData nd)
	{
		if (Application.loadedLevelName == "StoryMode")
		{
			switch (nd.typeId)
			{
			case Def.Entrance:
				n.penalty = 100;
				break;
			case Def.Monster:
				n.penalty = 200;
				break;
			case Def.Events:
				if (nd.hashId == 1)
				{
					n.penalty = 200;
				}
				break;
			case Def.Npc:
				n.penalty = 100;
				break;
			case Def.Door:
				n.penalty = 100;
				break;
			}
		}
		else
		{
			switch (nd.typeId)
			{
			case Def.Entrance:
				n.penalty = 150;
				break;
			case Def.Monster:
				n.penalty = 100;
				break;
			case Def.Npc:
				n.penalty = 100;
				break;
			case Def.Door:
				n.penalty = 150;
				break;
			}
		}
	}

	/// <summary>
	/// True only when an NPC object was spawned on this node for the current map; a dark-shop NPC
	/// that failed its roll is not recorded.
	/// </summary>
	public bool HashNPC(NodeData nd)
	{
		return npcs.ContainsKey (nd);
	}
	//返回 给定节点是否可以行走 的结果，
	private bool SetupNode(Node n)
	{
		// Reads the node at the A* node's coordinates and applies its penalty. Nodes with hashId
		// above 0 get a profile lookup by type, their prefab is added under the cell's widget, and
		// the new object is recorded in that type's dictionary.
		NodeData nd = MapData.current.nodeDatas [n.x, n.y];
		MakePenalty (n, nd);

		UIWidget widget = widgets [nd.x, nd.y];
		if (nd.hashId > 0)
		{
			GameObject go = null;
			Dictionary<NodeData, GameObject> nodeGo = null;
			//每一种节点类型对应不同的配置文件子类，配置文件里面的hashID由游戏设置对象附值而来，而游戏中的HashID是GlocalManger中以HashID为key用于查找具体的消息
			Profile pro = null;
			switch (nd.typeId)
			{
			case Def.Door:
				//把该节点的hashID传给GLOCAL的doorMgrs,判断里面有没有该INT（Key）如果有，填充数据。

				if (MonoSingleton<GlobalManager>.Instance.doorMgr.GetProfile (nd.hashId, out pro))
				{
					go = pro.prefab;
				}
				nodeGo = doors;
				break;
			case Def.Item:
				if (MonoSingleton<GlobalManager>.Instance.itemMgr.GetProfile (nd.hashId, out pro))
				{
					go = pro.prefab;
				}
				nodeGo = items;
				break;
			case Def.Npc:
				if (MonoSingleton<GlobalManager>.Instance.npcMgr.GetProfile (nd.hashId, out pro))
				{
					NPCProfile npc = pro as NPCProfile;
					// Random.value is between 0 and 1, so a darkShopAppearOdd of 0.3 shows the
					// shop about 30% of the time. The roll repeats on every switch to this map.
					if (npc.tiggerType == NPCTriggerType.OpenDarkShop)
					{
						if (UnityEngine.Random.value <= npc.darkShopAppearOdd)
						{
							go = pro.prefab;
						}
						else
						{
							go = null;
						}
					}
					else
					{
						go = pro.prefab;
					}
				}
				nodeGo = npcs;
				break;
			case Def.Monster:
				if (MonoSingleton<GlobalManager>.Instance.monsterMgr.GetProfile (nd.hashId, out pro))
				{
					MonsterProfile mp = pro as MonsterProfile;
					if (mp != null)
					{
						string monsterKey = mp.monsterKey;
						if (!string.IsNullOrEmpty (monsterKey))
						{
							// ClassicMode always uses the monster set and falls back to xiaoguai's
							// prefab. Other scenes pick the boss or monster set by isBoss and quit
							// if the prefab is missing.
							RolePrefabs rp = mp.isBoss ? bossPrefabInMap : monsterPrefabInMap;
							if (Application.loadedLevelName == "ClassicMode")
							{
								rp = monsterPrefabInMap;
								go = rp.GetGO (monsterKey);
								if (go == null)
								{
									if (xiaoguai != null)
									{
										go = xiaoguai.prefab;
										if (go == null)
										{
											UnityEngine.Debug.LogWarning ("Not Find Prefab " + mp.monsterKey);
											Application.Quit ();
										}
									}
									else
									{
										UnityEngine.Debug.LogWarning ("EEEEEEEEEEEEEEE");
										Application.Quit ();
									}
								}
							}
							else
							{
								if (rp == null)
								{
									UnityEngine.Debug.LogWarning ("HHHHHHHHHH");
									Application.Quit ();
								}
								else
								{
									go = rp.GetGO (monsterKey);
									if (go == null)
									{
										UnityEngine.Debug.LogWarning ("Not Find Prefab " + mp.monsterKey);
										Application.Quit ();
									}
								}
							}
						}
					}
				}
				nodeGo = activeMonsterGo;
				break;
			case Def.DengZhu:
				if (MonoSingleton<GlobalManager>.Instance.dengzhuMgr.GetProfile (nd.hashId, out pro))
				{
					go = pro.prefab;
				}
				// DengZhu nodes are made unwalkable here and are not recorded in any dictionary.
				AStarManager.Instance.map.Get (nd.x, nd.y).walkable = false;
				break;
			}

			if (go != null)
			{
				GameObject assetGo = NGUITools.AddChild (widget.gameObject, go);
				assetGo.name = go.name;
				if (nd.typeId == Def.Monster)
				{
					MonsterProfile mp = null;
					if (MonoSingleton<GlobalManager>.Instance.monsterMgr.GetProfile<MonsterProfile> (nd.hashId, out mp))
					{
						// Sets the monster's scale, its local offset inside the cell, and an
						// optional skin from xiaoguai. In StoryMode bosses skip this and keep
						// their prefab's transform.
						EventDelegate.Callback localFunc = delegate
						{
							assetGo.transform.localScale = new Vector3(this.monsterScaleInMap, this.monsterScaleInMap, 1);
							assetGo.transform.localPosition = new Vector3(0, this.monsterYOffset, Def.offsetZInMap);
							if (xiaoguai != null)
							{
								string skinName = xiaoguai.GetSkin (mp.monsterKey);
								if (!string.IsNullOrEmpty (skinName))
								{
									SkeletonAnimation sa = assetGo.GetComponentInChildren<SkeletonAnimation> ();
									sa.initialSkinName = skinName;
									sa.Reset ();
								}
							}
						};
						if (Application.loadedLevelName == "StoryMode")
						{
							if (!mp.isBoss)
							{
								localFunc ();
							}
						}
						else
						{
							localFunc ();
						}
					}
					else
					{
						UnityEngine.Debug.LogWarning ("LLLLLLLLL");
					}
					// Assigning transform.parent keeps world position, so the offset set inside
					// the cell carries over to the monster panel.
					assetGo.transform.parent = pnlMonster.transform;
				}
				else if (nd.typeId == Def.DengZhu)
				{
					assetGo.transform.localScale = new Vector3(this.monsterScaleInMap, this.monsterScaleInMap, 1);
					assetGo.transform.localPosition = new Vector3(0, this.monsterYOffset, Def.offsetZInMap);
					assetGo.transform.parent = pnlDengzhu.transform;
				}
				else
				{
					// Doors, items and NPCs have their sprites scaled by sizeScale and set to
					// depth 4.
					ApplyScaleSize (4, assetGo.GetComponentsInChildren<UISprite> ());
				}

				if (nodeGo != null)
				{
					nodeGo.Add (nd, assetGo);
				}
			}
		}

		// Only Building nodes report false.
		return nd.typeId != Def.Building;
	}

	/// <summary>
	/// Searches around the destination node at stayIn's toX and toY, using that node's stored x and
	/// y. lastDir 0 to 3 sets the neighbour order: 0 is y+1, y-1, x-1, x+1; 1 is y-1, y+1, x-1,
	/// x+1; 2 is x-1, x+1, y+1, y-1; 3 is x+1, x-1, y+1, y-1. The first Way neighbour is returned
	/// in bronNd. Any other lastDir logs a warning and returns false. With lastDir 2 at (0, 5), x-1
	/// is skipped and (1, 5) is checked first.
	/// </summary>
	public static bool BornPoint(MapData toMd, NodeData stayIn, int lastDir, out NodeData bronNd)
	{
		bronNd = null;
		NodeData neighbour = null;
		NodeData trap = toMd.nodeDatas [stayIn.toX, stayIn.toY];
		int x = trap.x;
		int y = trap.y;

		int xMax = toMd.nodeDatas.GetLength (0);
		int yMax = toMd.nodeDatas.GetLength (1);
		NodeData[] nds = new NodeData[4];
		switch (lastDir)
		{
		case 0:
			if (y + 1 <= yMax - 1)
			{
				nds [0] = toMd.nodeDatas [x, y + 1];
			}
			if (y - 1 >= 0)
			{
				nds [1] = toMd.nodeDatas [x, y - 1];
			}
			if (x - 1 >= 0)
			{
				nds [2] = toMd.nodeDatas [x - 1, y];
			}
			if (x + 1 <= xMax - 1)
			{
				nds [3] = toMd.nodeDatas [x + 1, y];
			}
			break;
		case 1:
			if (y - 1 >= 0)
			{
				nds [0] = toMd.nodeDatas [x, y - 1];
			}
			if (y + 1 <= yMax - 1)
			{
				nds [1] = toMd.nodeDatas [x, y + 1];
			}
			if (x - 1 >= 0)
			{
				nds [2] = toMd.nodeDatas [x - 1, y];
			}
			if (x + 1 <= xMax - 1)
			{
				nds [3] = toMd.nodeDatas [x + 1, y];
			}
			break;
		case 2:
			if (x - 1 >= 0)
			{
				nds [0] = toMd.nodeDatas [x - 1, y];
			}
			if (x + 1 <= xMax - 1)
			{
				nds [1] = toMd.nodeDatas [x + 1, y];
			}
			if (y + 1 <= yMax - 1)
			{
				nds [2] = toMd.nodeDatas [x, y + 1];
			}
			if (y - 1 >= 0)
			{
				nds [3] = toMd.nodeDatas [x, y - 1];
			}
			break;
		case 3:
			if (x + 1 <= xMax - 1)
			{
				nds [0] = toMd.nodeDatas [x + 1, y];
			}
			if (x - 1 >= 0)
			{
				nds [1] = toMd.nodeDatas [x - 1, y];
			}
			if (y + 1 <= yMax - 1)
			{
				nds [2] = toMd.nodeDatas [x, y + 1];
			}
			if (y - 1 >= 0)
			{
				nds [3] = toMd.nodeDatas [x, y - 1];
			}
			break;
		default:
			UnityEngine.Debug.LogWarning ("233");
			return false;
		}

		for (int i = 0; i < 4; ++i)
		{
			neighbour = nds [i] ;
			if (neighbour != null && neighbour.typeId == Def.Way)
			{
				bronNd = neighbour;
				break;
			}
		}

		return bronNd != null;
	}

	#endregion
}
