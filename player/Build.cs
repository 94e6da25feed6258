using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>
	/// What the scene and prefab builders share: GameObjects, components whose inspector fields
	/// come from the JSON data in Resources/, and the plain UI objects a scene held.
	/// </summary>
	public static class Build
	{
		/// <summary>Field types that a scene held as plain objects under the component.</summary>
		static readonly Type[] plainTypes = {
			typeof(GameObject), typeof(Transform), typeof(UILabel), typeof(UISprite), typeof(UITexture), typeof(UIWidget),
			typeof(UIToggle), typeof(UIScrollView), typeof(UITable), typeof(UIGrid), typeof(UIPanel), typeof(UIButton)
		};

		static GameObject fillParent;
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		public static GameObject Go(string name, GameObject parent = null, bool active = true)
		{
			GameObject go = new GameObject(name);
			if (parent != null)
			{
				go.transform.SetParent(parent.transform, false);
				go.layer = parent.layer;
			}
			go.SetActive(active);
			return go;
		}

		/// <summary>A clickable object: NGUI takes clicks on colliders.</summary>
		public static GameObject Button(string name, GameObject parent)
		{
			GameObject go = Go(name, parent);
			go.AddComponent<BoxCollider>();
			return go;
		}

		public static UILabel Label(string name, GameObject parent, string text = "")
		{
			UILabel label = Go(name, parent).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		/// <summary>
		/// Adds T and gives every plain UI field left empty (buttons, labels, sprites, panels) a
		/// child named after the field, under rootGo when T has one; fields named btn... get a
		/// collider. Fields named in skip stay as they are.
		/// </summary>
		public static T Add<T>(GameObject go, params string[] skip) where T : Component
		{
			T c = go.AddComponent<T>();
			Wire(c, skip);
			return c;
		}

		public static void Wire(Component c, params string[] skip)
		{
			GameObject parent = c.gameObject;
			FieldInfo root = c.GetType().GetField("rootGo");
			if (root != null && !skip.Contains("rootGo"))
			{
				if ((Object)root.GetValue(c) == null)
				{
					root.SetValue(c, Go("rootGo", c.gameObject));
				}
				parent = (GameObject)root.GetValue(c);
			}
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!plainTypes.Contains(f.FieldType) || skip.Contains(f.Name) || (Object)f.GetValue(c) != null
					|| f.IsDefined(typeof(HideInInspector)) || f.IsDefined(typeof(NonSerializedAttribute)))
				{
					continue;
				}
				GameObject child = f.Name.StartsWith("btn") ? Button(f.Name, parent) : Go(f.Name, parent);
				f.SetValue(c, f.FieldType == typeof(GameObject) ? child : f.FieldType == typeof(Transform) ? (object)child.transform : child.AddComponent(f.FieldType));
			}
		}

		/// <summary>The JSON file Resources/NAME.json.</summary>
		public static JToken Data(string name)
		{
			return JToken.Parse(File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json")));
		}

		/// <summary>
		/// Sets the fields of target from data, as the inspector did. A string given to a field of
		/// an asset type names a blank placeholder (a registered prefab for a GameObject); an
		/// object given to a component field makes a child object with that component.
		/// </summary>
		public static void Fill(object target, JToken data)
		{
			GameObject saved = fillParent;
			fillParent = target is Component c ? c.gameObject : fillParent;
			try
			{
				using (JsonReader reader = data.CreateReader())
				{
					serializer.Populate(reader, target);
				}
			}
			finally
			{
				fillParent = saved;
			}
		}

		/// <summary>
		/// One child of parent a row: the row's "name" names it, every other key is a component
		/// type whose fields the value sets.
		/// </summary>
		public static List<GameObject> Rows(GameObject parent, JToken rows)
		{
			List<GameObject> made = new List<GameObject>();
			foreach (JObject row in rows)
			{
				GameObject go = Go((string)row["name"] ?? "row", parent);
				foreach (JProperty p in row.Properties().Where(p => p.Name != "name"))
				{
					Fill(go.AddComponent(ComponentType(p.Name)), p.Value);
				}
				made.Add(go);
			}
			return made;
		}

		static Type ComponentType(string name)
		{
			Type t = typeof(GlobalManager).Assembly.GetType(name);
			if (t == null || !typeof(Component).IsAssignableFrom(t))
			{
				throw new ArgumentException("no component type " + name);
			}
			return t;
		}

		/// <summary>A blank asset standing in for art, one per type and name.</summary>
		public static Object Placeholder(Type type, string name)
		{
			string key = type.Name + ":" + name;
			Object o;
			if (placeholders.TryGetValue(key, out o) && o != null)
			{
				return o;
			}
			if (type == typeof(GameObject))
			{
				o = Resources.Load<GameObject>(name) ?? Engine.BuildAsset(() => new GameObject(name));
			}
			else if (typeof(Component).IsAssignableFrom(type))
			{
				o = Engine.BuildAsset(() => new GameObject(name)).AddComponent(type);
			}
			else
			{
				o = type == typeof(AudioClip) ? new AudioClip(name) : (Object)Activator.CreateInstance(type);
				o.name = name;
			}
			placeholders[key] = o;
			return o;
		}

		static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings {
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Error,
			Converters = { new AssetConverter() }
		});

		class AssetConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				return typeof(Object).IsAssignableFrom(objectType);
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer s)
			{
				JToken token = JToken.Load(reader);
				if (token.Type == JTokenType.Null)
				{
					return null;
				}
				if (token.Type == JTokenType.String)
				{
					return Placeholder(objectType, (string)token);
				}
				GameObject go = Go((string)token["name"] ?? objectType.Name, fillParent);
				token["name"]?.Parent.Remove();
				Component c = go.AddComponent(objectType);
				Fill(c, token);
				return c;
			}

			public override bool CanWrite { get { return false; } }

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer s)
			{
				throw new NotSupportedException();
			}
		}
	}
}
