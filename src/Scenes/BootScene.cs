using UnityEngine;

/// <summary>
/// The boot scene: the persistent managers and facades, and the UI root with every screen.
/// </summary>
public static class BootScene
{
	public static void Build()
	{
		GameObject uiRoot = SceneKit.Node("UIRoot", null);
		uiRoot.SetActive(false);
		FortScreens.Build(uiRoot.transform);
		BattleScreens.Build(uiRoot.transform);
		uiRoot.SetActive(true);
	}
}
