using UnityEngine;

/// <summary>
/// Each developer's own debug log. They are switched off in this build; MelnelioLog is called every
/// frame while the leaderboard spinner shows.
/// </summary>
public static class PersonalLogs
{
	private const bool LOGGING = false;

	public static void BobLog(string message)
	{
		if (LOGGING)
		{
			Debug.Log("[Bob] " + message);
		}
	}

	public static void KayLog(string message)
	{
		if (LOGGING)
		{
			Debug.Log("[Kay] " + message);
		}
	}

	public static void MelnelioLog(string message)
	{
		if (LOGGING)
		{
			Debug.Log("[Melnelio] " + message);
		}
	}
}
