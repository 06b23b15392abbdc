// Stands in for NGUI's RealTime: unscaled time, which runs on while Time.timeScale is 0.
using UnityEngine;

public static class RealTime
{
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}

	// The real time one frame takes (none before the first frame).
	public static float deltaTime
	{
		get { return Time.frameCount > 0 ? Time.FRAME : 0f; }
	}
}
