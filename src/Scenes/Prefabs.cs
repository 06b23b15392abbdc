using UnityEngine;

/// <summary>
/// The prefabs that the pool and the code name: units, equipment, projectiles, effects and markers.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Gives the pool its prefabs and how many of each it keeps.
	/// </summary>
	public static void Fill(PrepopulatedObjectPool pool)
	{
	}
}
