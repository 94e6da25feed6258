using System.IO;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The persistent managers of the first scene, the loading scene, and the pieces every scene
	/// has (UI root and camera, music source, tips).
	/// </summary>
	public static class Common
	{
		/// <summary>
		/// GlobalManager with its profile tables and fader, UserManager with its item and mission
		/// managers, billing and ads; made by the first scene and kept across loads.
		/// </summary>
		public static void Managers()
		{
			if (GlobalManager.Instance != null)
			{
				return;
			}
			GameObject go = Build.Go("Managers");
			Object.DontDestroyOnLoad(go);
			GlobalManager global = go.AddComponent<GlobalManager>();
			global.itemMgr = Profiles(go, "itemMgr", "Items");
			global.monsterMgr = Profiles(go, "monsterMgr", "Monsters_story", "Monsters_classic");
			global.eventMgr = Profiles(go, "eventMgr", "Events_story", "Events_classic");
			Build.Fill(global, Build.Data("GlobalManager"));
			global.moreAppHandler = go.AddComponent<MoreAppHandler>();
			global.guiFader = Build.Add<GUITexture2D>(Build.Go("guiFader", go), "labContent");
			global.guiFader.labContent = Build.Label("labContent", global.guiFader.cover.gameObject);
			UserManager user = go.AddComponent<UserManager>();
			user.itemMgr = go.AddComponent<ItemManager>();
			GameObject missions = Build.Go("missionMgr", go);
			user.missionMgr = missions.AddComponent<MissionManager>();
			Build.Rows(missions, Build.Data("Missions"));
			go.AddComponent<OpenIABHandler>();
		}

		/// <summary>A ProfileManager whose profiles are the rows of the data files that exist.</summary>
		public static ProfileManager Profiles(GameObject parent, string name, params string[] files)
		{
			GameObject go = Build.Go(name, parent);
			foreach (string file in files)
			{
				if (File.Exists(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", file + ".json")))
				{
					Build.Rows(go, Build.Data(file));
				}
			}
			return go.AddComponent<ProfileManager>();
		}

		[Scene("Loading")]
		static void Loading()
		{
			Build.Go("Loading").AddComponent<UILoading>();
		}

		/// <summary>
		/// A UIRoot with the camera tagged MainCamera, and the music source tagged BGM.
		/// </summary>
		public static GameObject UiRoot()
		{
			GameObject root = Build.Go("UI Root");
			root.layer = UIBehaviour.ResumeLayer;
			root.AddComponent<UIRoot>();
			GameObject cam = Build.Go("Camera", root);
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			GameObject bgm = Build.Go("BGM", root);
			bgm.tag = "BGM";
			bgm.AddComponent<AudioSource>();
			return root;
		}

		/// <summary>The confirm tip (onParent: on parent itself): hidden (scale zero) and paused until opened.</summary>
		public static GenericTip GenericTip(GameObject parent, bool onParent = false)
		{
			GenericTip tip = Build.Add<GenericTip>(onParent ? parent : Build.Go("GenericTip", parent));
			tip.btnCancel.transform.localPosition = new Vector3(-100, -80, 0);
			tip.btnAccept.transform.localPosition = new Vector3(100, -80, 0);
			tip.rootGo.transform.localScale = Vector3.zero;
			NGUITools.SetLayer(tip.rootGo, UIBehaviour.PausedLayer);
			return tip;
		}

		/// <summary>The floating notice of a panel, a HUDText made from its prefab.</summary>
		public static UITipInPanel TipInPanel(GameObject parent)
		{
			UITipInPanel tip = Build.Add<UITipInPanel>(Build.Go("UITipInPanel", parent));
			tip.prefab = HudText();
			return tip;
		}

		public static GameObject HudText()
		{
			return Engine.BuildAsset(() => {
				GameObject go = new GameObject("HUDText");
				go.AddComponent<HUDText>();
				return go;
			});
		}

		/// <summary>The marker of a clicked tile, with a word saying whether a path was found.</summary>
		public static UISelectTiper SelectTiper(GameObject parent)
		{
			UISelectTiper tiper = Build.Add<UISelectTiper>(Build.Go("UISelectTiper", parent), "moveableTip", "unmoveableTip");
			tiper.moveableTip = Marker("moveable", "path found");
			tiper.unmoveableTip = Marker("unmoveable", "no path");
			return tiper;
		}

		static GameObject Marker(string name, string text)
		{
			return Engine.BuildAsset(() => {
				GameObject go = new GameObject(name);
				Build.Label("lab", go, text);
				return go;
			});
		}

		public static UITipInWindow TipInWindow(GameObject parent)
		{
			UITipInWindow tip = Build.Add<UITipInWindow>(Build.Go("UITipInWindow", parent));
			tip.rootGo.SetActive(false);
			return tip;
		}
	}
}
