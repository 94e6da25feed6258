// Stand-in for the Unity engine (UnityEngine): Object with Unity's "destroyed equals null", Destroy, Find and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool dead;
		string objName;

		public string name
		{
			get { return this is Component c ? c.gameObject.name : objName; }
			set { if (this is Component c) c.gameObject.name = value; else objName = value; }
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = x is null || x.dead, yn = y is null || y.dead;
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && dead; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		public static void Destroy(Object obj, float t = 0f)
		{
			var g = obj as GameObject ?? (obj as Component)?.gameObject;
			// A GameObject flagged as an asset, or a component on one, is skipped here without any
			// message, whereas Unity logs an error that destroying assets is not permitted.
			if (obj == null || (!(g is null) && g.asset))
				return;
			if (t > 0f)
				Engine.delayed.Add(new KeyValuePair<Object, double>(obj, Engine.time + t));
			else
				Engine.doomed.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.gameObject;
			if (g != null)
				g.transform.root.gameObject.keep = true;
		}

		static IEnumerable<Component> Live(Type type)
		{
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.comps).Where(type.IsInstanceOfType);
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return Live(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Live(typeof(T)).Cast<T>().ToArray(); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, Quaternion.identity); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		// Clones the GameObject (or the component's GameObject) with children and components, copies the fields
		// Unity would serialize with references into the original pointed at the copies, then wakes the copy.
		static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var made = new List<GameObject>();
			Engine.hold++;
			try
			{
				var root = CloneTree(src, map, made);
				foreach (var p in map)
					if (p.Key is Component)
						CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
				root.name = src.name + "(Clone)";
				root.transform.lp = position ?? src.transform.position;
				root.transform.lr = position.HasValue ? rotation : src.transform.lr;
			}
			finally { Engine.hold--; }
			foreach (var g in made)
				foreach (var c in g.comps.ToArray())
					if (c is MonoBehaviour b)
						Engine.Awake(b);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
		{
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, self = src.self };
			made.Add(g);
			map[src] = g;
			foreach (var c in src.comps)
				map[c] = c is Transform ? g.transform : g.Attach(c.GetType());
			foreach (var t in src.transform.kids)
				CloneTree(t.gameObject, map, made).transform.SetParent(g.transform, false);
			return g;
		}

		static void CopyFields(object from, object to, Type t, Dictionary<Object, Object> map, int depth)
		{
			for (; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serialized(f.FieldType, true))
						f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
		}

		// The field types Unity serializes: primitives, strings, enums, engine values and Object references,
		// one-dimensional arrays and List<T> of those, and [Serializable] plain classes and structs.
		static bool Serialized(Type t, bool outer)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.IsValueType && t.Namespace == "UnityEngine"
				|| outer && t.IsArray && t.GetArrayRank() == 1 && Serialized(t.GetElementType(), false)
				|| outer && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0], false)
				|| t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && !t.IsAbstract && !t.IsArray
					&& !(t.Namespace ?? "").StartsWith("System");
		}

		static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			Object o;
			if (v is Object u)
				return map.TryGetValue(u, out o) ? o : u;
			var t = v?.GetType();
			// A null field of a plain [Serializable] class stays null in the copy, whereas Unity's
			// serializer never keeps such a field null and puts a new instance in its place.
			if (v == null || v is string || t.IsPrimitive || t.IsEnum || t.IsValueType && t.Namespace == "UnityEngine")
				return v;
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					r.SetValue(CloneValue(a.GetValue(i), map, depth), i);
				return r;
			}
			if (v is IList l)
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (var e in l)
					r.Add(CloneValue(e, map, depth));
				return r;
			}
			if (depth >= 7)
				return null;
			var c = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, c, t, map, depth + 1);
			return c;
		}
	}
}
