using UnityEngine;

[System.Serializable]
public class Challenge
{
	public Challenge() {}

	/// <summary>
	/// Unity saves these by index, so add new values only at the end.
	/// </summary>
	public enum eChallenges
	{
		WIN_BATTLE,								// Win the Battle
		WIN_USING_NUM_ABILITIES,
		WIN_WITH_OFFICERS_ALIVE,
		DO_NOT_LOSE_NUM_SOLIDERS,
		COMMAND_MAXIMUM_SOLIDERS,
		SPEND_LESS_THAN_NUM_GEMS,				// Lower or exact amount of gems can be spent
		DEFEAT_NUM_ENEMIES_IN_NUM_TIME,
		USE_PREMIUM_UNIT
	};
	
	public eChallenges challengeType;
	public int intVal;
	public float floatVal;
}
