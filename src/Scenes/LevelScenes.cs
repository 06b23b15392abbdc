using UnityEngine;

/// <summary>
/// One battle scene per level, built from the level's data.
/// </summary>
public static class LevelScenes
{
	public static void Register()
	{
	}
}
