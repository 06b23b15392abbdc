// Stands in for the game's online server: its clock, and the players' data it keeps (here in <data folder>/server.json).
using System;
using System.IO;
using LitJson;
using UnityEngine;

public static partial class GameServer
{
	private const string FILE_NAME = "server.json";

	/// <summary>
	/// The setting that takes the server offline; it is out of reach too while the device is.
	/// </summary>
	public static bool Offline { get; set; }

	/// <summary>
	/// Added to the real clock, so that a test can make it "tomorrow".
	/// </summary>
	public static long ClockOffsetSeconds { get; set; }

	/// <summary>
	/// The server's time in unix seconds; throws an IOException when the server cannot be reached.
	/// </summary>
	public static long GetServerTime()
	{
		CheckReachable();
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffsetSeconds;
	}

	/// <summary>
	/// Everything the server stores (an empty object at first); throws when it cannot be reached.
	/// </summary>
	public static JsonData LoadData()
	{
		CheckReachable();
		string path = FilePath();
		JsonData data = File.Exists(path) ? JsonMapper.ToObject(File.ReadAllText(path)) : new JsonData();
		data.SetJsonType(JsonType.Object);
		return data;
	}

	public static void SaveData(JsonData data)
	{
		CheckReachable();
		File.WriteAllText(FilePath(), data.ToJson());
	}

	private static string FilePath()
	{
		return Path.Combine(Engine.DataFolder, FILE_NAME);
	}

	private static void CheckReachable()
	{
		if (Offline || Application.internetReachability == NetworkReachability.NotReachable)
		{
			throw new IOException("The game server cannot be reached.");
		}
	}
}
