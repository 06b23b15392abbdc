using UnityEngine;

/// <summary>
/// The battle's screens under the UI root.
/// </summary>
public static class BattleScreens
{
	public static void Build(Transform uiRoot)
	{
	}
}
