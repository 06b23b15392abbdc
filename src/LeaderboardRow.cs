using UnityEngine;

/// <summary>
/// One row of the leaderboard: the player's rank, name and score.
/// </summary>
public class LeaderboardRow : MonoBehaviour
{
	public UILabel _rankLabel;
	public UILabel _nameLabel;
	public UILabel _scoreLabel;

	// The player's 1-based rank.
	public int _position;

	public void populateBar(FormDataEntry[] playerData)
	{
		for (int i = 0; i < playerData.Length; i++)
		{
			switch (playerData[i]._name)
			{
			case DatabaseManager.FIELD_RANK:
				_position = int.Parse(playerData[i]._value);
				_rankLabel.text = playerData[i]._value;
				break;
			case DatabaseManager.FIELD_NAME:
				_nameLabel.text = playerData[i]._value;
				break;
			case DatabaseManager.FIELD_SCORE:
				_scoreLabel.text = playerData[i]._value;
				break;
			}
		}
	}
}
