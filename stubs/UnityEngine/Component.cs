// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, Transform and the built-in components.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public Collider collider { get { return go.collider; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	// Positions: world = parent.position + parent.lossyScale * localPosition; rotations are kept as values only.
	public class Transform : Component, IEnumerable
	{
		[SerializeField] internal Vector3 lp, ls = Vector3.one;
		[SerializeField] internal Quaternion lr = Quaternion.identity;
		internal Transform p;
		internal readonly List<Transform> kids = new List<Transform>();

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 lossyScale { get { return p is null ? ls : Vector3.Scale(p.lossyScale, ls); } }
		public Vector3 position
		{
			get { return p is null ? lp : p.position + Vector3.Scale(p.lossyScale, lp); }
			set { lp = p is null ? value : p.InverseTransformPoint(value); }
		}
		public Vector3 InverseTransformPoint(Vector3 position) { return Vector3.Divide(position - this.position, lossyScale); }

		internal Transform root { get { return p is null ? this : p.root; } }
		public Transform parent { get { return p; } set { SetParent(value, true); } }

		// Like Unity, keeping the world position also keeps the world scale.
		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			Vector3 pos = position, scale = lossyScale;
			if (!(p is null))
				p.kids.Remove(this);
			p = parent;
			if (!(p is null))
				p.kids.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				ls = p is null ? scale : Vector3.Divide(scale, p.lossyScale);
			}
		}

		public int childCount { get { return kids.Count; } }
		public Transform GetChild(int index) { return kids[index]; }
		public IEnumerator GetEnumerator() { return kids.ToArray().GetEnumerator(); }

		// Finds children by name or "a/b" path, inactive ones too.
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
				if ((t = t.kids.FirstOrDefault(k => k.name == part)) == null)
					return null;
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
	}

	// Screen and world coordinates are the same here.
	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
	}

	// There is no sound device: Play has nothing to do.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public void Play() { }
	}

	public class ParticleSystem : Component
	{
		public float startRotation;
	}
}
