using UnityEngine;

/// <summary>
/// Where saves are written and where bundle screens are read from. Both end with '/' so a file
/// name can be appended.
/// </summary>
public static class Paths
{
	public static string savePath
	{
		get { return Application.persistentDataPath + "/"; }
	}

	/// <summary>
	/// URL prefix of the bundles (Unity's StreamingAssets folder beside the program).
	/// </summary>
	public static string loadPath
	{
		get { return "file://" + System.AppContext.BaseDirectory + "StreamingAssets/"; }
	}
}
