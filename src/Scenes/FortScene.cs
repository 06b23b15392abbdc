using UnityEngine;

/// <summary>
/// The fort scene: the buildings with their colliders, and BuildingGameObjects.
/// </summary>
public static class FortScene
{
	public static void Build()
	{
	}
}
