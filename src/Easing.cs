using UnityEngine;

/// <summary>
/// Easing curves for tweens. Progress runs from 0 to 1; ELASTIC overshoots and settles, BACKWARDS
/// pulls back before it moves.
/// </summary>
public static class Easing
{
	public enum EaseType
	{
		InOutQuad,
		ELASTIC,
		BACKWARDS
	}

	public static float Ease(EaseType type, float t)
	{
		switch (type)
		{
		case EaseType.ELASTIC:
			if (t <= 0f || t >= 1f)
			{
				return t <= 0f ? 0f : 1f;
			}
			return (float)System.Math.Pow(2.0, -10.0 * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
		case EaseType.BACKWARDS:
			return 2.70158f * t * t * t - 1.70158f * t * t;
		default:
			if (t < 0.5f)
			{
				return 2f * t * t;
			}
			return 1f - 2f * (1f - t) * (1f - t);
		}
	}

	/// <summary>
	/// The point on the way from start to end (the end point, not a change) after elapsed of
	/// duration seconds.
	/// </summary>
	public static Vector3 Ease(EaseType type, float elapsed, float duration, Vector3 start, Vector3 end)
	{
		return start + (end - start) * Ease(type, elapsed / duration);
	}
}
