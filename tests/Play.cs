using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;

/// <summary>
/// Starts the game as the player does, as a new run of the program: a fresh save folder (or a
/// given one, to play on after a save), the game's static fields as they were at the first start.
/// </summary>
static class Play
{
	static Dictionary<FieldInfo, object> statics;

	public static string Start(string saveDir = null)
	{
		saveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "towerrpg-tests-" + Guid.NewGuid());
		// The old run is ended first: its objects save on destroy, into its own folder.
		Engine.Reset();
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveDir);
		IEnumerable<FieldInfo> fields = typeof(GlobalManager).Assembly.GetTypes()
			.Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral && !f.IsInitOnly);
		if (statics == null)
		{
			statics = fields.ToDictionary(f => f, f => f.GetValue(null));
		}
		foreach (KeyValuePair<FieldInfo, object> kv in statics)
		{
			kv.Key.SetValue(null, kv.Value);
		}
		Host.Start();
		return saveDir;
	}

	/// <summary>Runs the commands as typed, one a line; returns what they printed.</summary>
	public static string Do(params string[] lines)
	{
		return string.Join("\n", lines.Select(Host.Do).Where(s => s.Length > 0));
	}
}
