using UnityEngine;

/// <summary>
/// The game's scenes, built in code: the boot scene, the fort and one scene per battle level.
/// </summary>
public static class GameScenes
{
	public const string BOOT = "Boot";
	public const string FORT = "Fort";

	public static void Register()
	{
		Engine.RegisterScene(BOOT, BootScene.Build);
		Engine.RegisterScene(FORT, FortScene.Build);
		LevelScenes.Register();
	}
}
