using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
	// Saves and PlayerPrefs of the tests go to a fresh folder, never to the player's own.
	[ModuleInitializer]
	internal static void PointSavesAtTempFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "towerrpg-tests-" + Guid.NewGuid());
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
	}
}
