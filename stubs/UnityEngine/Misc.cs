// Stand-in for the Unity engine (UnityEngine): Application, PlayerPrefs, Resources, bundles, Input, Time, Random, Debug, Physics, assets, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get { return Engine.level; } }
		/// <summary>
		/// Always English here, unlike Unity, which reports the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		// Unity 4: the level is loaded at the start of the next frame.
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		/// <summary>
		/// Only logs the address; unlike Unity, nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		public static void Quit()
		{
			if (Engine.quitRequested)
				return;
			Engine.quitRequested = true;
			foreach (var b in Engine.behaviours.ToArray())
				if (b.awoken && !b.dead)
					Engine.Call(b, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TowerRPG");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	// Kept in memory; read from <persistentDataPath>/PlayerPrefs.json at first use, written by Save().
	public static class PlayerPrefs
	{
		internal sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		internal static Store store;
		static string SaveFile { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Store S { get { return store ?? (store = File.Exists(SaveFile) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(SaveFile)) : new Store()); } }

		public static int GetInt(string key, int defaultValue = 0) { int v; return S.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { string v; return S.strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { DeleteKey(key); S.ints[key] = value; }
		public static void SetString(string key, string value) { DeleteKey(key); S.strings[key] = value; }
		public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { S.ints.Remove(key); S.strings.Remove(key); }
		public static void Save() { File.WriteAllText(SaveFile, JsonSerializer.Serialize(S)); }
	}

	// Text assets come from <app folder>/Resources/<path>.json or .txt, prefabs from Engine.RegisterPrefab.
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			var file = new[] { ".json", ".txt" }.Select(e => Path.Combine(AppContext.BaseDirectory, "Resources", path + e)).FirstOrDefault(File.Exists);
			if (file != null && typeof(T).IsAssignableFrom(typeof(TextAsset)))
				return (T)(Object)new TextAsset(file) { name = Path.GetFileName(path) };
			return typeof(T).IsAssignableFrom(typeof(GameObject)) ? (T)(Object)Engine.Prefab(path) : null;
		}

		/// <summary>
		/// Unloads nothing here, unlike Unity, which frees assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class TextAsset : Object
	{
		readonly string file;
		internal TextAsset(string file) { this.file = file; }
		public string text { get { return File.ReadAllText(file); } }
	}

	// The bundle is named after the url's file name; it is done one frame later and holds the prefab registered under that name.
	public class WWW : IDisposable
	{
		readonly string bundle;
		readonly int frame = Engine.frameCount;
		AssetBundle loaded;
		public WWW(string url) { bundle = Path.GetFileNameWithoutExtension(url); }
		internal bool isDone { get { return Engine.frameCount > frame; } }
		public AssetBundle assetBundle { get { return !Engine.HasPrefab(bundle) ? null : loaded ?? (loaded = new AssetBundle { name = bundle }); } }
		public void Dispose() { loaded = null; }
	}

	public class AssetBundle : Object
	{
		/// <summary>
		/// The type is ignored and the prefab registered under that name is returned whatever
		/// bundle this is, while Unity only finds assets inside the bundle.
		/// </summary>
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Engine.Prefab(name) }; }
		/// <summary>
		/// Does nothing here, while Unity frees the bundle, and with true also the objects loaded
		/// from it.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// Loading is immediate: a yielded operation waits one frame.
	public class AsyncOperation : YieldInstruction { }

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keys.Contains(key); }
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.frameTime * Engine.timeScale; } }
		public static float time { get { return (float)Engine.time; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
	}

	public static class Random
	{
		public static int Range(int min, int max) { return max <= min ? min : Engine.random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)Engine.random.NextDouble() * (max - min); }
		public static float value { get { return (float)Engine.random.NextDouble(); } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine("[log] " + message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("[warn] " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("[error] " + message); }
	}

	// Rays hit enabled BoxColliders on active GameObjects whose layer is in the mask; the nearest hit wins.
	public static class Physics
	{
		/// <summary>
		/// Unlike Unity, a box that holds the ray origin is hit at distance 0, while Unity does not
		/// report colliders that a ray starts inside.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			float best = maxDistance, d;
			bool hit = false;
			foreach (var g in Engine.objects)
				if (g.activeInHierarchy && ((layerMask >> g.layer) & 1) != 0)
					foreach (var box in g.comps.OfType<BoxCollider>())
						if (box.enabled && Hit(ray, box, out d) && d <= best)
						{
							best = d;
							hit = true;
							hitInfo = new RaycastHit { collider = box };
						}
			return hit;
		}

		/// <summary>
		/// Boxes are treated as axis-aligned and their rotation is ignored, unlike Unity's oriented
		/// box colliders.
		/// </summary>
		static bool Hit(Ray ray, BoxCollider box, out float d)
		{
			var t = box.transform;
			Vector3 scale = t.lossyScale, c = t.position, e = Vector3.Scale(box.size, scale) * 0.5f;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, dir = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { c.x - Math.Abs(e.x), c.y - Math.Abs(e.y), c.z - Math.Abs(e.z) }, max = { c.x + Math.Abs(e.x), c.y + Math.Abs(e.y), c.z + Math.Abs(e.z) };
			float lo = 0f, hi = float.PositiveInfinity;
			d = 0f;
			for (int i = 0; i < 3; i++)
				if (Math.Abs(dir[i]) < 1e-9f)
				{
					if (o[i] < min[i] || o[i] > max[i])
						return false;
				}
				else
				{
					float t1 = (min[i] - o[i]) / dir[i], t2 = (max[i] - o[i]) / dir[i];
					lo = Math.Max(lo, Math.Min(t1, t2));
					hi = Math.Min(hi, Math.Max(t1, t2));
				}
			d = lo;
			return lo <= hi;
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name = null) { this.name = name; }
	}

	public class Texture : Object { }
	public class Font : Object { }

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public enum SystemLanguage { Chinese = 6, English = 10 }
	public enum KeyCode { Escape = 27 }

	public sealed class HideInInspector : Attribute { }
	public sealed class SerializeField : Attribute { }
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
