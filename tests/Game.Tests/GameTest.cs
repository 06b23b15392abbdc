using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine over a fresh temporary data folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string _dataFolder;

	protected GameTest()
	{
		_dataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_dataFolder);
		Engine.Reset(_dataFolder, 1);
		GameServer.Offline = false;
		GameServer.ClockOffsetSeconds = 0;
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.RunFrame();
		}
	}

	protected static T Make<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		return go.AddComponent<T>();
	}

	public void Dispose()
	{
		Engine.Reset(_dataFolder, 1);
		Directory.Delete(_dataFolder, true);
	}
}
