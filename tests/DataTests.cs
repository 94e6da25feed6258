using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataTests
{
	static string TempFile(string name)
	{
		return Path.Combine(Path.GetTempPath(), "DataTests-" + Guid.NewGuid(), "Save", name);
	}

	static MapDataInfo Map()
	{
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
		Assert.Equal(-1, grid[0, 0].toX);
	}

	[Fact]
	public void MapRoundTripsThroughSaveFileAndResources()
	{
		string path = TempFile("Map_test.unity3d");
		MapDataInfo loaded;
		Assert.False(SaveOrLoad.Load(path, false, out loaded));
		SaveOrLoad.Save(path, Map());
		Assert.True(SaveOrLoad.Load(path, false, out loaded));
		AssertMap(loaded);

		string name = "DataTests-" + Guid.NewGuid();
		string bundled = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(bundled));
		File.Copy(path, bundled);
		try
		{
			Assert.True(SaveOrLoad.Load(name, true, out loaded));
			AssertMap(loaded);
		}
		finally
		{
			File.Delete(bundled);
		}
		Assert.False(SaveOrLoad.Load(name, true, out loaded));
		File.WriteAllText(path, "{ not json");
		Assert.False(SaveOrLoad.Load(path, false, out loaded));
	}

	[Fact]
	public void NewGameProfileAndItsSave()
	{
		var p = new UserProfile();
		Assert.Equal(new[] { "miller", "bonita", "mary" }, p.roleKeys);
		Assert.Equal(new[] { 1, 0, 0 }, p.lockingStates);
		Assert.Equal((int)RoleProfile.RoleName.Miller, p.currentRole);
		Assert.True(p.glod > 0 && p.diamond > 0);
		Assert.Empty(p.equipmentsInBag);
		Assert.Equal(3, p.roleList.Count);
		Assert.All(p.roleList, rp => Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { rp.level, rp.skillList[0].val, rp.skillList[1].val, rp.skillList[2].val }));

		p.roleList[1].level = 7;
		p.roleList[1].experience = 30;
		p.roleList[1].weapon = new StringPairInt { key = "tiejian", val = 3 };
		p.lockingStates[1] = 1;
		p.equipmentsInBag.Add(new StringPairInt { key = "nishangyuyi", val = 1 });
		string path = TempFile("profile.unity3d");
		SaveOrLoad.Save(path, p);
		UserProfile q;
		Assert.True(SaveOrLoad.Load(path, false, out q));
		// the constructor's lists are replaced by the saved ones, not added to
		Assert.Equal(3, q.roleKeys.Count);
		Assert.Equal(3, q.roleList.Count);
		Assert.Equal(new[] { 1, 1, 0 }, q.lockingStates);
		Assert.Equal("nishangyuyi", Assert.Single(q.equipmentsInBag).key);
		Assert.Equal(3, q.roleList[1].weapon.val);
		Assert.Null(q.roleList[1].head);

		q.ResetAllRoleLV();
		Assert.Equal(new[] { 1, 0, 3, 1 }, new[] { q.roleList[1].level, q.roleList[1].experience, q.roleList[1].weapon.val, q.lockingStates[1] });
	}

	[Fact]
	public void UserPrefsCountersAreSavedAndReadBack()
	{
		var prefs = new UserPrefs();
		Assert.Equal(0, prefs.GetInt("tulong"));
		Assert.False(prefs.HasInt("tulong", false));
		prefs.SetInt("tulong", 0);
		Assert.True(prefs.HasInt("tulong", false));
		Assert.False(prefs.HasInt("tulong", true));
		prefs.SetInt("[kill][12]", 3);

		string path = TempFile("user.unity3d");
		SaveOrLoad.Save(path, prefs.GetData("user"));
		UserPrefsData data;
		Assert.True(SaveOrLoad.Load(path, false, out data));
		var loaded = new UserPrefs();
		loaded.SetInt("stale", 1);
		loaded.HashData(data);
		Assert.Equal(3, loaded.GetInt("[kill][12]"));
		Assert.True(loaded.HasInt("tulong", false));
		Assert.False(loaded.HasInt("stale", false));
	}

	[Fact]
	public void ShadowCopiesDecryptOnlyWithTheirKey()
	{
		string key = MD5Hash.GenerateKey();
		Assert.NotEqual(key, MD5Hash.GenerateKey());
		string hidden = MD5Hash.MD5Encrypt("999999", key);
		Assert.NotEqual("999999", hidden);
		Assert.Equal(999999, int.Parse(MD5Hash.MD5Decrypt(hidden, key)));
		string other;
		try { other = MD5Hash.MD5Decrypt(hidden, MD5Hash.GenerateKey()); }
		catch (System.Security.Cryptography.CryptographicException) { other = null; }
		Assert.NotEqual("999999", other);
	}

	[Fact]
	public void MonsterCloneLeavesTheDatabaseEntryAlone()
	{
		var db = new RoleProfile { health = 50, damage = 9, skillList = { new StringPairInt { key = "first", val = 2 } } };
		RoleProfile fight = db.Clone();
		fight.health -= 20;
		fight.skillList[0].val = 5;
		Assert.Equal(new[] { 50, 2, 30, 9 }, new[] { db.health, db.skillList[0].val, fight.health, fight.damage });
	}
}

[Collection("Engine")]
public class DataLookupTests
{
	static T Child<T>(GameObject parent, string name) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	[Fact]
	public void RolesProfilesAndPrefabsAreFoundByKey()
	{
		Engine.Reset();
		var roles = new GameObject("monsters").AddComponent<RoleManager>();
		Child<Role>(roles.gameObject, "a").key = "tulong";
		Role hidden = Child<Role>(roles.gameObject, "b");
		hidden.key = "minbing1";
		hidden.gameObject.SetActive(false);
		Assert.Null(roles.GetRole("tulong"));
		roles.Hash();
		roles.Hash();
		Assert.Equal("a", roles.GetRole("tulong").name);
		Assert.Same(hidden, roles.GetRole("minbing1"));
		Assert.Null(roles.GetRole("leilong"));

		var profiles = new GameObject("items").AddComponent<ProfileManager>();
		Child<Profile>(profiles.gameObject, "key").hashId = 1;
		Child<Profile>(profiles.gameObject, "gem").hashId = 8;
		profiles.HashProfiles();
		Profile p;
		Assert.True(profiles.GetProfile(8, out p));
		Assert.Equal("gem", p.name);
		Assert.False(profiles.GetProfile(2, out p));
		Assert.Null(p);
		Assert.Equal(2, profiles.GetProfileList().Count);

		var prefabs = new GameObject("inRoom").AddComponent<RolePrefabs>();
		prefabs.prefabs.Add(new GameObject("miller"));
		Assert.Equal("miller", prefabs.GetGO("miller").name);
		Assert.Null(prefabs.GetGO("mary"));
	}
}
