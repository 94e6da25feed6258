/*
 * Builds the StoryMode scene and the seven stage prefabs from JSON data. StoryMode builds the
 * in-map menu, the map manager and the game controller, then calls Battle, then adds the tips, the
 * dark shop and the award panel. Fields named in a skip list are not filled by Build.Add and are
 * set by hand afterwards. Several steps read fields by name through reflection, so those names
 * must match public fields. Stage turns one row of LoadToPlay.json into a LoadToPlay prefab,
 * picking the row from the last digit of the prefab name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using AStar;

namespace Player
{
	/// <summary>
	/// The StoryMode scene: the map floor with its HUD, tips and menus, the battle built in the same
	/// scene behind the fader; and the per-stage content prefabs LoadToPlay0..6. Inspector data:
	/// StoryMode.json (doors, NPCs, dark shop, battle numbers) and LoadToPlay.json (per stage:
	/// monster stats, dialogs, map-boss keys).
	/// </summary>
	public static class StoryModeScene
	{
		[Scene("StoryMode")]
		static void StoryMode()
		{
			JToken data = Build.Data("StoryMode");
			GameObject root = Common.UiRoot();
			Camera cam = root.GetComponentInChildren<Camera>();
			Build.Go("HUDRoot", root).AddComponent<HUDRoot>();
			// The layer mask has only the ResumeLayer bit set.
			Build.Go("AStar").AddComponent<AStarManager>().rayLayer = 1 << UIBehaviour.ResumeLayer;

			// The in-map menu: its rootGo hides under other menus, goInMap (map and HUD) in battle.
			// Wire puts the plain fields (labels, panels) under goInMap, rootGo until it is set.
			GameObject menuGo = Build.Go("BaseMenu", root);
			BaseMenu menu = menuGo.AddComponent<BaseMenu>();
			GameObject menuRoot = Build.Go("rootGo", menuGo);
			menu.rootGo = menu.goInMap = Build.Go("goInMap", menuRoot);
			GameObject mapRoot = Build.Go("mapRoot", menu.goInMap);
			menu.btnRoot = Build.Go("btnRoot", menu.goInMap);
			foreach (string b in new[] { "btnShop", "btnMission", "btnBag", "btnHuiCheng", "btnToOtherFloor" })
			{
				// Each string must be the exact name of a public BaseMenu field; otherwise
				// GetField returns null and SetValue throws.
				typeof(BaseMenu).GetField(b).SetValue(menu, RoleMenuGroup.Caption(Build.Button(b, menu.btnRoot), b));
			}
			menu.uiCamera = cam;
			menu.panelMissionRoot = Build.Go("panelMissionRoot", root);
			Build.Wire(menu, "btnBack");
			// This must come after Wire. Setting it earlier would put the wired labels and panels
			// under rootGo instead of goInMap.
			menu.rootGo = menuRoot;
			menu.cloud = menu.pnlYun.AddComponent<CloudInPlay>();
			menu.battleBGM = new AudioClip("battle_bgm");

			GameObject mapGo = Build.Go("Map", root);
			MapManager map = mapGo.AddComponent<MapManager>();
			mapGo.AddComponent<MoveController>();
			map.mapRoot = mapRoot;
			map.roleRoot = menu.pnlRole;
			map.pnlMonster = menu.pnlMonster;
			map.pnlDengzhu = menu.pnlDengzhu;
			map.pnlMapAboveRole = menu.pnlAboveMapRole.gameObject;
			map.size = 60;
			map.equipmentMgr = Tables.Equipment(mapGo);
			map.roleMgr = Tables.Heroes(mapGo);
			map.roleInRoom = Tables.HeroesInRoom(mapGo);
			map.doorMgr = Common.Profiles(mapGo, "doorMgr");
			Build.Rows(map.doorMgr.gameObject, data["doors"]);
			map.npcMgr = Common.Profiles(mapGo, "npcMgr");
			Build.Rows(map.npcMgr.gameObject, data["npcs"]);
			menu.mapMgr = map;

			// npcKing and click0 are skipped here and set on the next two lines. click0 is built
			// under tutorial0 before tutorial0 is hidden.
			GameController gc = Build.Add<GameController>(Build.Go("GameController", root), "npcKing", "click0");
			gc.npcKing = Blank("npcKing");
			gc.click0 = RoleMenuGroup.Caption(Build.Button("click0", gc.tutorial0), "click0");
			gc.tutorial0.SetActive(false);
			menu.gCtrl = gc;
			menu.rMenu = RoleMenuGroup.Create(root);

			// itemPrefab is skipped and replaced by an asset: a "floor" button with a "lab" label
			// child.
			ToOtherFloor floors = RoleMenuGroup.Captions(Build.Add<ToOtherFloor>(Build.Go("ToOtherFloor", root), "itemPrefab"));
			floors.itemPrefab = Engine.BuildAsset(() => {
				GameObject row = Build.Button("floor", null);
				Build.Label("lab", row);
				return row;
			});

			Battle(root, cam, data);

			// Reuses a GenericTip already under root if there is one; otherwise it creates and
			// captions a new one.
			GenericTip generic = root.GetComponentInChildren<GenericTip>() ?? RoleMenuGroup.Captions(Common.GenericTip(root));
			Common.TipInWindow(root);
			Common.TipInPanel(root);
			Add<DialogBox>(root, "DialogBox", true);
			DarkShop shop = Build.Add<DarkShop>(Build.Go("DarkShop", root), "tip");
			shop.tip = generic;
			Build.Fill(shop, data["darkShop"]);
			// Builds one buy button per key, captioned with that key and the price at the same
			// index. For example, index 1 becomes "btnBuy1" with the caption keys[1] + " " +
			// pays[1]. pays must be at least as long as keys.
			shop.btns = shop.keys.Select((k, i) => RoleMenuGroup.Caption(Build.Button("btnBuy" + i, shop.rootGo), k + " " + shop.pays[i])).ToArray();
			// Hidden only after the buttons are built under it.
			shop.rootGo.SetActive(false);
			Common.SelectTiper(root);
			UIStageDesc desc = RoleMenuGroup.Captions(Build.Add<UIStageDesc>(Build.Go("UIStageDesc", root)));
			// The next button cannot be clicked at first because its collider is off.
			desc.btnNext.collider.enabled = false;
			Build.Label("lab", Add<PickUpMissionFx>(root, "PickUpMissionFx", false).rootGo, "mission accepted");
			UIGetAward award = Add<UIGetAward>(root, "UIGetAward", false);
			// Adds three award slots, each a UITexture with its own "lab" label.
			for (int i = 0; i < 3; i++)
			{
				award.slots.Add(Build.Go("slot" + i, award.rootGo).AddComponent<UITexture>());
				Build.Label("lab", award.slots[i].gameObject);
			}
		}

		/// <summary>The battle HUD, the fighters' places, the input handlers and the result tips.</summary>
		static void Battle(GameObject root, Camera cam, JToken data)
		{
			BattleManager bm = Build.Add<BattleManager>(Build.Go("BattleManager", root), "fxCamera", "uiCamera");
			// Effects and UI both render through the one UI camera.
			bm.fxCamera = bm.uiCamera = cam;
			// The sides mirror each other at x = ±250. The boss spot sits 50 units higher on the
			// right.
			bm.leftLocation.localPosition = new Vector3(-250, 0, 0);
			bm.rightLocation.localPosition = new Vector3(250, 0, 0);
			bm.rightLocationBoss.localPosition = new Vector3(250, 50, 0);
			bm.hudTipLeft = TipInBattle(bm.leftLocation.gameObject);
			bm.hudTipRight = TipInBattle(bm.rightLocation.gameObject);
			bm.buffTokenPrefabs = new[] { "dmgUp", "defUp", "dmgDown", "defDown", "hpDown" }.Select(Blank).ToList();
			bm.buffFxPrefabs = new[] { "freezing", "offsetDmg", "dmgUp", "defUp", "hpUp" }.Select(Blank).ToList();

			BattleMenu menu = Build.Add<BattleMenu>(Build.Go("BattleMenu", root), "healthBar", "powerBar");
			menu.rootGo.SetActive(false);
			menu.healthBar = Build.Add<UIHealthBar>(Build.Go("healthBar", menu.rootGo));
			menu.powerBar = Build.Add<UIPowerBar>(Build.Go("powerBar", menu.rootGo));
			Build.Fill(menu, data["battleMenu"]);
			for (int r = 0; r < 3; r++)
			{
				// Gives the field-name suffix for each row: row 0 gets "", row 1 gets "2", row 2
				// gets "3". This selects offsets, offsets2 and offsets3, and so on.
				string n = r == 0 ? "" : (r + 1).ToString();
				menu.skRoot[r] = Build.Go("skRoot" + r, menu.rootGo, false);
				for (int i = 0; i < 3; i++)
				{
					GameObject off = Build.Go("offset" + i, menu.skRoot[r]);
					GameObject btn = Build.Button("btnSkill" + i, off);
					Build.Label("lab", btn, "skill " + i);
					// Field returns the array itself, and SetValue writes element i. Each array
					// must already exist with at least three slots.
					Field(menu, "offsets" + n).SetValue(off, i);
					Field(menu, "skillBtns" + n).SetValue(btn, i);
					Field(menu, "spSkillBtns" + n).SetValue(btn.AddComponent<UISprite>(), i);
					Field(menu, "spSkillTips" + n).SetValue(Build.Go("tip", btn).AddComponent<UISprite>(), i);
				}
			}

			BattleInputHadler input = Build.Add<BattleInputHadler>(Build.Go("BattleInput", menu.rootGo), "btnPrefab", "setPosition1", "setPosition2");
			Build.Fill(input, data["input"]);
			for (int i = 0; i < 7; i++)
			{
				Transform area = Build.Go("area" + i, input.gameObject).transform;
				// Spreads seven areas 100 units apart in x, with y stepping through three heights.
				// For example, i = 4 gives x = -300 + 400 = 100 and y = -200 + 60·1 = -140.
				area.localPosition = new Vector3(-300 + 100 * i, -200 + 60 * (i % 3), 0);
				input.area.Add(area);
			}
			for (int i = 1; i <= 6; i++)
			{
				// Reads tutorial1..tutorial6 and click1..click6 by name. Each click is moved under
				// its own tutorial, keeping its local transform, and gets a collider.
				GameObject tutorial = (GameObject)typeof(BattleInputHadler).GetField("tutorial" + i).GetValue(input);
				tutorial.SetActive(false);
				GameObject click = (GameObject)typeof(BattleInputHadler).GetField("click" + i).GetValue(input);
				click.transform.SetParent(tutorial.transform, false);
				RoleMenuGroup.Caption(click, "click" + i).AddComponent<BoxCollider>();
			}
			input.setPosition1 = Build.Go("setPosition1", input.tutorial3).AddComponent<SetPosition>();
			input.setPosition2 = Build.Go("setPosition2", input.tutorial5).AddComponent<SetPosition>();
			// The power button asset starts with its collider off. It scales up from zero over 0.3
			// s and shows a full bar with three colour sprite names.
			input.btnPrefab = Engine.BuildAsset(() => {
				GameObject go = new GameObject("PowerBtn");
				go.AddComponent<BoxCollider>().enabled = false;
				TweenScale intro = go.AddComponent<TweenScale>();
				intro.from = Vector3.zero;
				intro.duration = 0.3f;
				PowerBtn pb = Build.Add<PowerBtn>(go, "clickFx", "trailFx");
				pb.spBar.fillAmount = 1;
				pb.spNames = new[] { "bar_green", "bar_yellow", "bar_red" };
				pb.clickFx = Blank("clickFx");
				pb.trailFx = Blank("trailFx");
				Build.Label("lab", go, "tap");
				return go;
			});

			SkillSwipeHandler swipe = Build.Add<SkillSwipeHandler>(Build.Go("SkillSwipeHandler", root), "trailPrefab", "fxPrefab", "adClip");
			swipe.trailPrefab = Blank("trail");
			swipe.fxPrefab = (ParticleSystem)Build.Placeholder(typeof(ParticleSystem), "slash");
			swipe.fruit.SetActive(false);
			// The fruit's layer must match the receiver's raycast mask set below; otherwise swipes
			// never hit it.
			swipe.fruit.layer = Host.FruitLayer;
			swipe.fruit.transform.localPosition = new Vector3(200, 0, 0);
			// The collider is 120×120 with no depth.
			swipe.fruit.AddComponent<BoxCollider>().size = new Vector3(120, 120, 0);
			Build.Label("lab", swipe.fruit, "swipe me");
			swipe.fingerTip.SetActive(false);
			Build.Go("trailCam", swipe.gameObject).AddComponent<Camera>();
			swipe.gameObject.AddComponent<FingerGesturesReceiver>().raycastMask = 1 << Host.FruitLayer;
			SkillGesturesHandler gesture = Build.Add<SkillGesturesHandler>(Build.Go("SkillGesturesHandler", root), "trailPrefab");
			gesture.trailPrefab = Blank("trail");
			gesture.gesturesName = new[] { "Circle", "Triangle", "Square" };
			// Adds one effect per gesture, in the same order as gesturesName.
			gesture.fx = gesture.gesturesName.Select(Blank).ToArray();
			Build.Go("trailCam", gesture.gameObject).AddComponent<Camera>();
			gesture.gameObject.AddComponent<FingerGesturesReceiver>();
			Add<TimeBar>(root, "TimeBar", false);

			BattleTip tip = Add<BattleTip>(root, "BattleTip", false);
			// Each accept button is placed under the state panel it belongs to.
			tip.btnAccept0.transform.SetParent(tip.state0.transform, false);
			tip.btnAccept1.transform.SetParent(tip.state1.transform, false);
			tip.btnUseCombatMachine.transform.SetParent(tip.state1.transform, false);
			WinerTip win = Add<WinerTip>(root, "WinerTip", false, "texWin", "texLvUp");
			win.texWin = new Texture { name = "win" };
			win.texLvUp = new Texture { name = "lvUp" };
			foreach (Component c in new Component[] { win.labLvUp, win.labHpUp, win.labAtkUp, win.labDefUp })
			{
				c.transform.SetParent(win.goLvUpInfo.transform, false);
			}
			// goLvUpInfo, already holding the four level-up labels, goes under resultGo0 along
			// with the exp and gold labels. Both equipment widgets go under resultGo1.
			foreach (Component c in new Component[] { win.labExpUp, win.labGlodUp, win.goLvUpInfo.transform })
			{
				c.transform.SetParent(win.resultGo0.transform, false);
			}
			win.spEquipIcon.transform.SetParent(win.resultGo1.transform, false);
			win.labEquipName.transform.SetParent(win.resultGo1.transform, false);
			Add<LoserTip>(root, "LoserTip", false);
		}

		/// <summary>A panel T whose rootGo starts shown or hidden; its buttons are captioned.</summary>
		static T Add<T>(GameObject parent, string name, bool rootActive, params string[] skip) where T : Component
		{
			// skip is passed to Build.Add unchanged. T must have a public GameObject field named
			// rootGo, or the cast on the next line fails.
			T c = RoleMenuGroup.Captions(Build.Add<T>(Build.Go(name, parent), skip));
			((GameObject)typeof(T).GetField("rootGo").GetValue(c)).SetActive(rootActive);
			return c;
		}

		static Array Field(object o, string name)
		{
			// Callers write into the returned array with Array.SetValue(value, index).
			return (Array)o.GetType().GetField(name).GetValue(o);
		}

		static UITipInBattle TipInBattle(GameObject pivot)
		{
			// The tip component sits on its own pivot object and anchors to that object's
			// transform.
			UITipInBattle tip = pivot.AddComponent<UITipInBattle>();
			tip.pivot = pivot.transform;
			tip.prefab = Common.HudText();
			return tip;
		}

		/// <summary>A blank prefab (art or an effect) of that name.</summary>
		static GameObject Blank(string name)
		{
			// Returns the placeholder cast to GameObject.
			return (GameObject)Build.Placeholder(typeof(GameObject), name);
		}

		/// <summary>
		/// A stage's content: its monsters (stats; battle-room fighters, which the map shows too;
		/// blank map bosses), dialogs, fx clips, art and music placeholders, and the minion skins.
		/// </summary>
		[Prefab("LoadToPlay0", "LoadToPlay1", "LoadToPlay2", "LoadToPlay3", "LoadToPlay4", "LoadToPlay5", "LoadToPlay6")]
		static GameObject Stage(string name)
		{
			// The last character of the name picks the row. For example, "LoadToPlay3" gives '3' -
			// '0' = 3. This works only for single-digit names, which covers 0 to 6.
			JToken data = Build.Data("LoadToPlay")[name[name.Length - 1] - '0'];
			GameObject go = new GameObject(name);
			LoadToPlay stage = go.AddComponent<LoadToPlay>();
			XiaoGuai minion = go.AddComponent<XiaoGuai>();
			minion.prefab = Blank("xiaoguai");
			GameObject monsters = Build.Go("monsters", go);
			List<GameObject> rows = Build.Rows(monsters, data["monsters"]);
			// As in Tables.Heroes, the monster rows are created under this object before the
			// RoleManager is added.
			stage.monsters = monsters.AddComponent<RoleManager>();
			stage.monsterInRoom = Build.Go("monsterInRoom", go).AddComponent<RolePrefabs>();
			// Makes one battle-room fighter per monster row, named after that row. Each has one
			// skill with two combos, so the skill animation lasts 0.2·2 + 0.3 = 0.7 s, with combo
			// events at 0.1 s and 0.3 s.
			stage.monsterInRoom.prefabs = rows.Select(r => Tables.Fighter(r.name, true, 2)).ToList();
			stage.bossInMap = Build.Go("bossInMap", go).AddComponent<RolePrefabs>();
			// Turns each boss key into a blank prefab of that name.
			stage.bossInMap.prefabs = data["bosses"].Select(k => Blank((string)k)).ToList();
			stage.dialogRoot = Build.Go("dialogs", go);
			Build.Rows(stage.dialogRoot, data["dialogs"]);
			foreach (string clip in new[] { "beiji_fx", "shengli_fx", "shibai_fx", "kaimen_fx" })
			{
				stage.battleFxSounds.Add(new AudioClip(clip));
			}
			// The atlas and the music take their names from the stage name, for example
			// "mapLoadToPlay3" and "bgmLoadToPlay3".
			stage.mapAtlas = (UIAtlas)Build.Placeholder(typeof(UIAtlas), "map" + name);
			stage.battleBg = new Texture { name = "battleBg" };
			stage.battleAcceptBg = new Texture { name = "battleAcceptBg" };
			stage.mapBGM = new AudioClip("bgm" + name);
			return go;
		}
	}
}
