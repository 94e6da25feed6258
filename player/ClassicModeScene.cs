using System;
using ClassicMode;
using Newtonsoft.Json.Linq;
using UnityEngine;
using AStar;

namespace Player
{
	/// <summary>
	/// The ClassicMode scene: the map, and one object holding the classic controller with its
	/// status panel, tips, auto battle, shops, dialog, transmit menu, monster book and tips screen
	/// (they find each other with GetComponent); and the classic content prefab LoadToPlay7.
	/// Inspector data: Classic.json (start stats, NPCs, floors, monster stats, minion skins).
	/// </summary>
	public static class ClassicModeScene
	{
		[Scene("ClassicMode")]
		static void ClassicMode()
		{
			JToken data = Build.Data("Classic");
			GameObject root = Common.UiRoot();
			Build.Go("AStar").AddComponent<AStarManager>().rayLayer = 1 << UIBehaviour.ResumeLayer;

			GameObject mapGo = Build.Go("Map", root);
			MapManager map = Build.Add<MapManager>(mapGo, "dialogRoot");
			mapGo.AddComponent<MoveController>();
			map.doorMgr = Common.Profiles(mapGo, "doorMgr");
			foreach (DoorColor c in Enum.GetValues(typeof(DoorColor)))
			{
				DoorProfile door = Build.Go("door" + c, map.doorMgr.gameObject).AddComponent<DoorProfile>();
				door.hashId = (int)c;
				door.prefab = Door("door" + c);
			}
			map.npcMgr = Common.Profiles(mapGo, "npcMgr");
			Build.Rows(map.npcMgr.gameObject, data["npcs"]);

			GameObject go = Build.Go("Classic", root);
			Build.Fill(go.AddComponent<GameController2>(), data["GameController2"]);
			UIRoleStatus status = go.AddComponent<UIRoleStatus>();
			status.stageClearPanel = Build.Go("stageClearPanel", go, false);
			status.btnStageClearAccept = Build.Button("btnStageClearAccept", status.stageClearPanel);
			Build.Label("lab", status.stageClearPanel, "Stage clear! (click btnStageClearAccept)");
			Build.Wire(status);
			status.activeShoeSpName = "shoe_on";
			status.activeBookSpName = "book_on";
			Common.GenericTip(go, true);
			go.AddComponent<BattleController2>().locationLeft = Build.Go("locationLeft", go);
			Part<BattleMenu2>(go, "BattleMenu");
			ShopMenu2 shop = Part<ShopMenu2>(go, "ShopMenu");
			foreach (string s in data["shops"])
			{
				GameObject panel = Build.Go("shop" + shop.shops.Count, shop.rootGo, shop.shops.Count == 0);
				Build.Label("lab", panel, s);
				shop.shops.Add(panel);
			}
			Part<DialogBox2>(go, "DialogBox");
			TransmitMenu transmit = Part<TransmitMenu>(go, "TransmitMenu");
			foreach (string floor in data["floors"])
			{
				GameObject btn = Build.Button("btnF" + floor, transmit.rootGo);
				Build.Label("lab", btn, "F" + floor);
				transmit.btns.Add(btn.AddComponent<UIButton>());
				transmit.floorNames.Add(floor);
			}
			BookMenu book = Part<BookMenu>(go, "BookMenu");
			for (int i = 0; i < 5; i++)
			{
				book.all.Add(Build.Add<UIMonsterInfo>(Build.Go("info" + i, book.rootGo)));
			}
			Build.Label("lab", Part<ClassicTip>(go, "ClassicTip").rootGo, (string)data["tips"]);

			Common.SelectTiper(root);
			Common.TipInPanel(root);
			UIStageDescInClassicMode desc = Build.Add<UIStageDescInClassicMode>(Build.Go("UIStageDescInClassicMode", root));
			desc.btnNext.collider.enabled = false;
			desc.texImage.mainTexture = new Texture { name = "classicIntro" };
			Build.Label("lab", desc.root, "Classic mode (click btnNext)");
		}

		/// <summary>Adds T to go with its own root object (hidden unless active) for its UI.</summary>
		static T Part<T>(GameObject go, string rootName, bool active = false) where T : Component
		{
			T c = go.AddComponent<T>();
			typeof(T).GetField("rootGo").SetValue(c, Build.Go(rootName, go, active));
			Build.Wire(c);
			return c;
		}

		/// <summary>A door that plays its opening frames once when enabled.</summary>
		static GameObject Door(string name)
		{
			return Engine.BuildAsset(() => {
				GameObject go = new GameObject(name);
				go.AddComponent<UISprite>().spriteName = name;
				UISpriteAnimation open = go.AddComponent<UISpriteAnimation>();
				open.enabled = false;
				open.loop = false;
				open.frames.AddRange(new[] { name + "0", name + "1", name + "2" });
				return go;
			});
		}

		/// <summary>A monster's look on the map (a skeleton whose skin the minion data may set).</summary>
		static GameObject Monster(string name)
		{
			GameObject go = new GameObject(name);
			Build.Go("model", go).AddComponent<SkeletonAnimation>();
			return go;
		}

		/// <summary>
		/// The classic content: monster stats, the boss's own look and the minion (with a skin per
		/// monster) for the others, the door and hit sounds, the music.
		/// </summary>
		[Prefab("LoadToPlay7")]
		static GameObject Stage()
		{
			JToken data = Build.Data("Classic");
			GameObject go = new GameObject("LoadToPlay7");
			LoadToPlay stage = go.AddComponent<LoadToPlay>();
			stage.battleFxSounds.Add(new AudioClip("kaimen_fx"));
			stage.battleFxSounds.Add(new AudioClip("knifehit1"));
			stage.mapBGM = new AudioClip("bgm_jingdianban");
			GameObject monsters = Build.Go("monsters", go);
			Build.Rows(monsters, data["monsters"]);
			stage.monsters = monsters.AddComponent<RoleManager>();
			stage.monsterInRoom = Build.Go("monsterInRoom", go).AddComponent<RolePrefabs>();
			stage.monsterInRoom.prefabs.Add(Monster("huolong"));
			XiaoGuai minion = go.AddComponent<XiaoGuai>();
			Build.Fill(minion, data["xiaoguai"]);
			minion.prefab = Monster("xiaoguai");
			return go;
		}
	}
}
