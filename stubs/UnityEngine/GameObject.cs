// Stand-in for the Unity engine (UnityEngine): GameObject with its components, active state, lookups and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true, asset, keep;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			asset = Engine.assetDepth > 0;
			(asset ? Engine.assets : Engine.objects).Add(this);
			transform = (Transform)Attach(typeof(Transform));
		}

		public GameObject gameObject { get { return this; } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return !dead && self && (transform.p is null || transform.p.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Unlike Unity, no OnEnable or OnDisable is sent here; activating only awakes behaviours
		/// that have not been awoken yet.
		/// </summary>
		public void SetActive(bool value)
		{
			if (self == value)
				return;
			self = value;
			if (value)
				Engine.AwakeTree(this);
			else
				Engine.StopCoroutines();
		}

		internal Component Attach(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour b && !asset)
				Engine.behaviours.Add(b);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			var c = Attach(componentType);
			if (c is MonoBehaviour b)
				Engine.Awake(b);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in comps)
				if (c is T t)
					return t;
			return default(T);
		}

		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		void Collect<T>(List<T> list, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			list.AddRange(comps.OfType<T>());
			foreach (var t in transform.kids)
				t.gameObject.Collect(list, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; !(t is null); t = t.p)
				foreach (var c in t.gameObject.comps)
					if (c is T found)
						return found;
			return default(T);
		}

		// The plug-ins' messages (Unity's SendMessage without a required receiver): sent to every behaviour
		// of an active GameObject; a null value calls the parameterless method.
		internal void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy)
				return;
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour b)
					Engine.Call(b, methodName, value);
		}

		// "a/b/c" starts at any active object named a ("/a/b/c": a root); only active objects are found.
		public static GameObject Find(string name)
		{
			var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var g in Engine.objects)
				if (g.name == parts[0] && g.activeInHierarchy && (!name.StartsWith("/") || g.transform.p is null))
				{
					var t = parts.Length > 1 ? g.transform.Find(parts[1]) : g.transform;
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
			return null;
		}

		/// <summary>
		/// A tag that was never defined gives null here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag) { return Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
	}
}
