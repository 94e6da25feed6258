// Stand-in for the NGUI UI plugin: NGUITools (child objects, layers, sound), Localization (no
// table is shipped, so a key stands for itself) and EventDelegate's callback type.
using UnityEngine;

public static class NGUITools
{
	public static float soundVolume = 1f;

	/// <summary>A clone of prefab under parent: local position zero, scale one, the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		return go;
	}

	/// <summary>Sets the layer of go and of all its children.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayer(child.gameObject, layer);
		}
	}

	/// <summary>There is no sound device (see AudioSource): nothing to play, muted (soundVolume 0) or not.</summary>
	public static void PlaySound(AudioClip clip)
	{
	}
}

public static class Localization
{
	/// <summary>The chosen language, kept in PlayerPrefs "Language".</summary>
	public static string language
	{
		get { return PlayerPrefs.GetString("Language", "English"); }
		set { PlayerPrefs.SetString("Language", value); }
	}

	/// <summary>The text for key; with no table loaded, the key itself.</summary>
	public static string Get(string key)
	{
		return key;
	}
}

public class EventDelegate
{
	public delegate void Callback();
}
