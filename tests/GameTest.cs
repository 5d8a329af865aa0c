using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests that run the game's code on the engine stand-in: each test starts from an empty world
/// (EngineLoop.Reset) and an empty data folder (Application.persistentDataPath), so saves and PlayerPrefs
/// of one test do not reach another. The folder is the same for every test of the run, emptied before and
/// after each: the game reads the path once per process (LocalSaveGame.PERSISTENT_DATA_PATH), as a player does.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		EngineLoop.Reset();
		DeleteData();
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		DeleteData();
	}

	static void DeleteData()
	{
		if (Directory.Exists(DataPath))
		{
			Directory.Delete(DataPath, true);
		}
	}
}
