using UnityEngine;

/// <summary>
/// The fort's screens under the UI root.
/// </summary>
public static class FortScreens
{
	public static void Build(Transform uiRoot)
	{
	}
}
