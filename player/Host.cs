/*
 * Host.Start prepares the engine and then the scene and prefab registries. It gives the Spine
 * layer its name and keeps clicks away from the paused layer. It then scans every static method in
 * the assembly for Scene and Prefab attributes, loads MainMenu and runs one frame. After that,
 * Host.Do turns each typed line into input for the engine. The click, key, swipe and draw commands
 * each advance one frame after their input, and wait runs the engine for the given seconds. Show
 * prints the visible labels, the toggles and, when a floor is on screen, the floor as a character
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>Marks a static method that builds the scene of that name.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SceneAttribute : Attribute
	{
		public readonly string name;
		public SceneAttribute(string name) { this.name = name; }
	}

	/// <summary>
	/// Marks a static method that builds the prefab (or bundle screen) of each name given; the
	/// method takes no argument or the prefab's name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class PrefabAttribute : Attribute
	{
		/// <summary>
		/// A single method may list several names, and Start registers each name as its own prefab.
		/// </summary>
		public readonly string[] names;
		public PrefabAttribute(params string[] names) { this.names = names; }
	}

	/// <summary>
	/// Unity's part: the project settings (layers, the UI camera's event mask), the scenes and
	/// prefabs, the first scene, and input typed as commands.
	/// </summary>
	public static class Host
	{
		public const int SpineLayer = 10;
		public const int FruitLayer = 11;
		public const string Commands = "click NAME | key NAME | wait SECONDS | show | swipe [TIMES] | draw SHAPE | quit";

		public static void Start()
		{
			Engine.Reset();
			Engine.SetLayerName(SpineLayer, "SpineUI");
			// Every bit except PausedLayer is set, so objects on that layer get no UI events.
			// GenericTip puts its hidden root there for this reason.
			UICamera.eventReceiverMask = ~(1 << UIBehaviour.PausedLayer);
			foreach (MethodInfo m in typeof(Host).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
			{
				// Each registered lambda captures this per-iteration copy, so it invokes its own
				// method.
				MethodInfo method = m;
				foreach (SceneAttribute s in method.GetCustomAttributes<SceneAttribute>())
				{
					Engine.RegisterScene(s.name, () => method.Invoke(null, null));
				}
				foreach (PrefabAttribute p in method.GetCustomAttributes<PrefabAttribute>())
				{
					foreach (string name in p.names)
					{
						// A builder with no parameters is invoked with null. Any other builder
						// receives the prefab name, which lets one method build every name it
						// lists.
						object[] args = method.GetParameters().Length == 0 ? null : new object[] { name };
						Engine.RegisterPrefab(name, () => (GameObject)method.Invoke(null, args));
					}
				}
			}
			// The frame runs the new scene's first update before the first command is read.
			Application.LoadLevel(SceneType.MainMenu.ToString());
			Engine.Frame();
		}

		/// <summary>Runs one typed command and returns what it prints.</summary>
		public static string Do(string line)
		{
			// Null separators split on whitespace, with at most two parts. For example, "draw big
			// circle" gives the verb "draw" and the argument "big circle".
			string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return "";
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
			case "click":
				return Click(arg);
			case "key":
				KeyCode key;
				if (!Enum.TryParse(arg, out key))
				{
					return "no key " + arg;
				}
				Engine.PressKey(key);
				Engine.Frame();
				return "";
			case "wait":
				// The invariant culture makes "0.5" parse the same in every locale. Text that is
				// not a number throws.
				Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				return "";
			case "show":
				return Show();
			case "swipe":
				// A bare "swipe" swipes once. A count that is not an integer throws.
				return Swipe(arg.Length > 0 ? int.Parse(arg) : 1);
			case "draw":
				return Draw(arg);
			case "quit":
				Application.Quit();
				return "";
			}
			return "unknown command; commands: " + Commands;
		}

		public static string Path(Transform t)
		{
			// The path is built recursively from the root, for example "UI
			// Root/MainMenu/main/btnBack".
			return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}

		static bool Visible(Transform t)
		{
			Vector3 s = t.lossyScale;
			// A zero x or y scale anywhere up the hierarchy counts as hidden. This matches tips
			// that hide with localScale zero.
			return t.gameObject.activeInHierarchy && s.x != 0 && s.y != 0;
		}

		static bool Clickable(GameObject go)
		{
			return Visible(go.transform) && UICamera.Receives(go);
		}

		/// <summary>
		/// NAME is a GameObject's name or the end of its path; among several, the one a click can
		/// reach.
		/// </summary>
		static string Click(string name)
		{
			// Clones match with or without their "(Clone)" suffix, e.g. "area2/PowerBtn".
			List<GameObject> found = Object.FindObjectsOfType<Transform>()
				.Where(t => new[] { Path(t), Path(t).Replace("(Clone)", "") }.Any(p => p == name || p.EndsWith("/" + name)))
				.Select(t => t.gameObject).ToList();
			List<GameObject> reachable = found.Where(Clickable).ToList();
			// Only a name that matches no object is reported as missing. If matches exist but none
			// is reachable, the code still tries the first match.
			if (found.Count == 0)
			{
				return "nothing named " + name;
			}
			if (reachable.Count > 1)
			{
				return "which one? " + string.Join(", ", reachable.Select(g => Path(g.transform)));
			}
			// When several objects match but one is reachable, that one wins. For example, a
			// hidden and a shown "btnBack" resolve to the shown one.
			GameObject target = reachable.Count == 1 ? reachable[0] : found[0];
			// The Visible check is repeated because the fallback target may be hidden. Nothing is
			// clicked then, and the frame still runs.
			bool delivered = Visible(target.transform) && UICamera.Click(target);
			Engine.Frame();
			return delivered ? "" : name + " does not take clicks now";
		}

		static string Show()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("scene: " + Application.loadedLevelName + (UIMenu.current != null ? ", menu: " + UIMenu.current.GetType().Name : ""));
			foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
			{
				if (Visible(label.transform) && !string.IsNullOrEmpty(label.text))
				{
					sb.AppendLine(Path(label.transform) + ": " + label.text);
				}
			}
			foreach (UIToggle toggle in Object.FindObjectsOfType<UIToggle>())
			{
				if (Visible(toggle.transform))
				{
					sb.AppendLine(Path(toggle.transform) + ": " + (toggle.value ? "checked" : "unchecked"));
				}
			}
			// The map is drawn only while every piece it reads exists and its root is active.
			if (GlobalManager.mapMgr != null && MapData.current != null && GlobalManager.mover != null && GlobalManager.mapMgr.mapRoot.activeInHierarchy)
			{
				AStar.Node hero = GlobalManager.mover.current;
				sb.AppendLine("floor " + MapData.current.key + " (@ hero, # wall, D door, I item, M monster, S stairs, N npc, E event; click Tile_x_y):");
				// The rows are printed from the highest y down, and each row ends with its y
				// value.
				for (int y = MapData.current.nodeDatas.GetLength(1) - 1; y >= 0; y--)
				{
					for (int x = 0; x < MapData.current.nodeDatas.GetLength(0); x++)
					{
						// The index is typeId + 1, capped at 9. For example, typeId 1 gives index
						// 2, which is '#'; typeId -1 gives a space; and typeId 8 or more gives
						// '?'.
						sb.Append(hero != null && hero.x == x && hero.y == y ? '@' : " .#DIMSNE?"[Math.Min(MapData.current.nodeDatas[x, y].typeId + 1, 9)]);
					}
					sb.AppendLine("  y=" + y);
				}
			}
			return sb.ToString().TrimEnd();
		}

		static string Swipe(int times)
		{
			SkillSwipeHandler handler = Object.FindObjectOfType<SkillSwipeHandler>();
			if (handler == null || !handler.fruit.activeInHierarchy)
			{
				return "nothing to swipe";
			}
			Vector3 p = handler.fruit.transform.position;
			for (int i = 0; i < times; i++)
			{
				// Each swipe runs 200 units horizontally through the fruit's position, and a frame
				// runs after each swipe.
				FingerGestures.Swipe(new Vector2(p.x - 100, p.y), new Vector2(p.x + 100, p.y));
				Engine.Frame();
			}
			return "";
		}

		static string Draw(string shape)
		{
			if (Object.FindObjectOfType<SkillGesturesHandler>() == null)
			{
				return "nothing to draw on";
			}
			FingerGestures.Draw(shape, new Vector2(0, 0));
			Engine.Frame();
			return "";
		}
	}
}
