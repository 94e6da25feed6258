using UnityEngine;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// Saves and loads the game's [Serializable] data (maps with their NodeData grids, the profile,
/// items, counters, classic runs) as JSON text.
/// </summary>
public static class SaveOrLoad
{
	// Replace: lists filled by a constructor (the new-game profile) are overwritten, not appended to.
	static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };

	/// <summary>
	/// Writes data to the file at path, creating its folders.
	/// </summary>
	public static void Save<T>(string path, T data)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonConvert.SerializeObject(data, settings));
	}

	/// <summary>
	/// Reads the save file at path, or with fromResources the bundled copy Resources/&lt;path&gt;.
	/// False, with data left null, when there is no such file or it does not parse.
	/// </summary>
	public static bool Load<T>(string path, bool fromResources, out T data)
	{
		data = default(T);
		string text = null;
		if (fromResources)
		{
			TextAsset ta = Resources.Load<TextAsset>(path);
			if (ta != null)
			{
				text = ta.text;
			}
		}
		else if (File.Exists(path))
		{
			text = File.ReadAllText(path);
		}
		if (text == null)
		{
			return false;
		}
		try
		{
			data = JsonConvert.DeserializeObject<T>(text, settings);
		}
		catch (JsonException e)
		{
			Debug.LogWarning("[Error] can not read " + path + ": " + e.Message);
		}
		return data != null;
	}
}
