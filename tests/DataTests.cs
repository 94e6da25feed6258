/*
 * Save files are checked in both directions: a map grid and a new user profile are written with
 * SaveOrLoad.Save, read back with SaveOrLoad.Load, and compared field by field. Load's second
 * argument picks the source: false reads a file path, true reads a named file from the Resources
 * folder beside the test binaries. Each failure case (no file yet, the bundled copy deleted,
 * malformed text) must make Load return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class DataTests
{
	static string TempFile(string name)
	{
		// A new GUID directory on each call keeps runs apart; the directory does not exist yet, so
		// the test relies on Save creating it.
		return Path.Combine(Path.GetTempPath(), "DataTests-" + Guid.NewGuid(), "Save", name);
	}

	static MapDataInfo Map()
	{
		// Every cell gets a blank NodeData with its own coordinates; only (10,3) is filled in, as
		// stairs to floor "2" at (1,7) with one sprite, so AssertMap can tell it apart from the
		// blank cells.
		var md = new MapData { key = "1", nodeDatas = new NodeData[11, 8] };
		for (int x = 0; x < 11; x++)
			for (int y = 0; y < 8; y++)
				md.nodeDatas[x, y] = new NodeData { x = x, y = y };
		md.nodeDatas[10, 3] = new NodeData { x = 10, y = 3, typeId = 5, toMap = "2", toX = 1, toY = 7 };
		md.nodeDatas[10, 3].spriteDataList.Add(new NodeSpriteData { spName = "stairs", flip = 2, spDepth = 100 });
		var info = new MapDataInfo { front = "1" };
		info.mapDataList.Add(md);
		return info;
	}

	static void AssertMap(MapDataInfo info)
	{
		NodeData[,] grid = info.mapDataList[0].nodeDatas;
		Assert.Equal("1", info.front);
		Assert.Equal(new[] { 11, 8 }, new[] { grid.GetLength(0), grid.GetLength(1) });
		NodeData nd = grid[10, 3];
		Assert.Equal(new object[] { 10, 3, 5, "2", 1, 7 }, new object[] { nd.x, nd.y, nd.typeId, nd.toMap, nd.toX, nd.toY });
		Assert.Equal(new object[] { "stairs", 2, 100 }, new object[] { nd.spriteDataList[0].spName, nd.spriteDataList[0].flip, nd.spriteDataList[0].spDepth });
		// Cell (0,0) was built without setting toX, and it must still read -1 after the round
		// trip.
		Assert.Equal(-1, grid[0, 0].toX);
	}

	[Fact]
	public void MapRoundTripsThroughSaveFileAndResources()
	{
		string path = TempFile("Map_test.unity3d");
		MapDataInfo loaded;
		// Nothing has been saved yet, so Load on this path returns false.
		Assert.False(SaveOrLoad.Load(path, false, out loaded));
		SaveOrLoad.Save(path, Map());
		Assert.True(SaveOrLoad.Load(path, false, out loaded));
		AssertMap(loaded);

		string name = "DataTests-" + Guid.NewGuid();
		string bundled = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(bundled));
		// The saved file is copied under a unique name so that Load with the flag set to true can
		// find it by name alone.
		File.Copy(path, bundled);
		try
		{
			Assert.True(SaveOrLoad.Load(name, true, out loaded));
			AssertMap(loaded);
		}
		finally
		{
			// Deleting the copy in finally keeps it from lingering if an assertion fails; the next
			// Load then shows the name no longer resolves.
			File.Delete(bundled);
		}
		Assert.False(SaveOrLoad.Load(name, true, out loaded));
		// Malformed JSON must make Load return false.
		File.WriteAllText(path, "{ not json");
		Assert.False(SaveOrLoad.Load(path, false, out loaded));
	}

	[Fact]
	public void SavedProfileListsReplaceTheNewGameOnes()
	{
		string path = TempFile("profile.unity3d");
		// A fresh profile is saved, so it holds the constructor's lists; reading back 3 roles
		// rather than twice that shows Load does not append to the new object's lists.
		SaveOrLoad.Save(path, new UserProfile());
		UserProfile q;
		Assert.True(SaveOrLoad.Load(path, false, out q));
		// the constructor's lists are replaced by the saved ones, not added to
		Assert.Equal(3, q.roleList.Count);
	}
}
