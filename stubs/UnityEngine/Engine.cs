// Stand-in for the Unity engine (UnityEngine): the player loop, scenes, assets and messages, plus the host API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>
		/// Each frame advances game time by this fixed step times timeScale, unlike Unity, where a
		/// frame's length follows the real clock.
		/// </summary>
		internal const float frameTime = 1f / 30f;
		internal static int frameCount { get; private set; }
		public static bool quitRequested { get; internal set; }

		internal static readonly List<GameObject> objects = new List<GameObject>(), assets = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<KeyValuePair<Object, double>> delayed = new List<KeyValuePair<Object, double>>();
		internal static readonly Dictionary<int, string> layers = new Dictionary<int, string>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static double time, unscaledTime;
		internal static float timeScale = 1f;
		internal static int assetDepth, hold; // hold > 0: Awake waits (scene being built, hierarchy being cloned)
		internal static string level = "", pendingLevel;
		internal static System.Random random = new System.Random();

		static Engine() { Reset(); }

		/// <summary>
		/// Unlike Unity's player loop, a frame here sends only Start and Update, with no LateUpdate
		/// or FixedUpdate.
		/// </summary>
		public static void Frame()
		{
			frameCount++;
			if (pendingLevel != null)
				LoadPending();
			keys.UnionWith(pressed);
			pressed.Clear();
			var snap = behaviours.ToArray();
			foreach (var b in snap)
				if (!b.started && Live(b))
				{
					b.started = true;
					if (Call(b, "Start", null) is IEnumerator e)
						b.StartCoroutine(e);
				}
			foreach (var b in snap)
				if (b.started && Live(b))
					Call(b, "Update", null);
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.Ready())
					c.Step();
			coroutines.RemoveAll(c => c.done);
			foreach (var d in delayed.ToArray())
				if (time + 1e-6 >= d.Value)
				{
					delayed.Remove(d);
					doomed.Add(d.Key);
				}
			while (doomed.Count > 0)
			{
				var o = doomed[0];
				doomed.RemoveAt(0);
				if (o is GameObject g)
					Kill(new[] { g });
				else if (o is Component c && !(c is Transform) && !c.dead)
				{
					if (c is MonoBehaviour b && b.awoken)
						Call(b, "OnDestroy", null);
					c.dead = true;
					c.gameObject.comps.Remove(c);
					Sweep();
				}
				else if (!(o is Component))
					o.dead = true;
			}
			time += frameTime * (double)timeScale;
			unscaledTime += frameTime;
			keys.Clear();
		}

		public static void Run(float seconds)
		{
			double end = unscaledTime + seconds - 1e-6;
			while (unscaledTime < end && !quitRequested)
				Frame();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void RegisterPrefab(string name, Func<GameObject> build)
		{
			prefabBuilders[name] = build;
			prefabs.Remove(name);
		}

		public static GameObject BuildAsset(Func<GameObject> build)
		{
			assetDepth++;
			try { return build(); }
			finally { assetDepth--; }
		}

		public static void PressKey(KeyCode key) { pressed.Add(key); }

		// The app goes to the background (true) or comes back: OnApplicationPause to every behaviour; PlayerPrefs are written on pause.
		public static void Pause(bool paused)
		{
			foreach (var b in behaviours.ToArray())
				if (b.awoken && !b.dead)
					Call(b, "OnApplicationPause", paused);
			if (paused)
				PlayerPrefs.Save();
		}

		public static void SetLayerName(int layer, string name) { layers[layer] = name; }

		public static void Reset()
		{
			Kill(objects.Where(g => g.transform.p is null));
			foreach (var g in objects.Concat(assets).ToArray())
				MarkDead(g);
			objects.Clear(); assets.Clear(); behaviours.Clear(); coroutines.Clear(); doomed.Clear(); delayed.Clear();
			scenes.Clear(); prefabBuilders.Clear(); prefabs.Clear(); pressed.Clear(); keys.Clear(); layers.Clear();
			frameCount = 0;
			time = unscaledTime = 0;
			timeScale = 1f;
			quitRequested = false;
			level = "";
			pendingLevel = null;
			random = new System.Random();
			PlayerPrefs.store = null;
		}

		internal static GameObject Prefab(string name)
		{
			GameObject p;
			Func<GameObject> build;
			if (!prefabs.TryGetValue(name, out p) && prefabBuilders.TryGetValue(name, out build))
				prefabs[name] = p = BuildAsset(build);
			return p;
		}

		internal static bool HasPrefab(string name) { return prefabBuilders.ContainsKey(name); }

		static void LoadPending()
		{
			string name = pendingLevel;
			pendingLevel = null;
			Action build;
			if (!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded: no scene registered under that name");
				return;
			}
			Kill(objects.Where(g => g.transform.p is null && !g.keep));
			level = name;
			int first = objects.Count;
			hold++;
			try { build(); }
			finally { hold--; }
			foreach (var g in objects.Skip(first).ToArray())
				foreach (var c in g.comps.ToArray())
					if (c is MonoBehaviour b)
						Awake(b);
		}

		static bool Live(MonoBehaviour b) { return !b.dead && b.awoken && b.enabled && b.gameObject.activeInHierarchy; }

		internal static void Awake(MonoBehaviour b)
		{
			if (b.awoken || b.dead || hold > 0 || b.gameObject.asset || !b.gameObject.activeInHierarchy)
				return;
			b.awoken = true;
			Call(b, "Awake", null);
		}

		internal static void AwakeTree(GameObject g)
		{
			if (!g.activeInHierarchy)
				return;
			foreach (var c in g.comps.ToArray())
				if (c is MonoBehaviour b)
					Awake(b);
			foreach (Transform t in g.transform)
				AwakeTree(t.gameObject);
		}

		// Destroys whole hierarchies now: OnDestroy on every awoken behaviour first, then all of them become null.
		internal static void Kill(IEnumerable<GameObject> roots)
		{
			var all = new List<GameObject>();
			foreach (var r in roots.ToArray())
				if (!r.dead)
					Collect(r, all);
			foreach (var g in all)
				foreach (var c in g.comps.ToArray())
					if (c is MonoBehaviour b && b.awoken && !b.dead)
						Call(b, "OnDestroy", null);
			foreach (var g in all)
			{
				MarkDead(g);
				var p = g.transform.p;
				if (!(p is null) && !p.dead)
					p.kids.Remove(g.transform);
			}
			Sweep();
		}

		static void Collect(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (var t in g.transform.kids)
				Collect(t.gameObject, all);
		}

		static void MarkDead(GameObject g)
		{
			g.dead = true;
			foreach (var c in g.comps)
				c.dead = true;
			foreach (var t in g.transform.kids)
				MarkDead(t.gameObject);
		}

		static void Sweep()
		{
			objects.RemoveAll(g => g.dead);
			behaviours.RemoveAll(b => b.dead);
			StopCoroutines();
		}

		// Coroutines end with their behaviour or when its GameObject is no longer active.
		internal static void StopCoroutines()
		{
			foreach (var c in coroutines)
				if (c.owner.dead || !c.owner.gameObject.activeInHierarchy)
					c.done = true;
		}

		// Calls a message method (public or private, inherited too) and returns its result; null when there is none.
		// A non-null argument goes to a one-parameter overload that takes it, else a parameterless one is called.
		internal static object Call(MonoBehaviour b, string name, object arg)
		{
			MethodInfo[] ms;
			var key = (b.GetType(), name);
			if (!methods.TryGetValue(key, out ms))
			{
				var list = new List<MethodInfo>();
				for (var t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1));
				methods[key] = ms = list.ToArray();
			}
			var one = arg == null ? null : ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
			var pick = one ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (pick == null)
				return null;
			try { return pick.Invoke(b, one != null ? new[] { arg } : null); }
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
				return null;
			}
		}
	}
}
