using UnityEngine;

[System.Serializable]
public class ScrollData
{
	public string _linkedMission;
	public string _localisedTitleKey;
	public string _localisedBodyKeyOne;
	public string _localisedBodyKeyTwo;
	public string _localisedBodyKeyThree;

	private ChallengeManager.BattleInfo _linkedBattle;

	private string _saveKey = string.Empty;

	public bool _pHasUnviewedContent
	{
		get
		{
			ensureBattleInfo();

			if( _linkedBattle == null )
			{
				return false;
			}

			// The saved count is the number of completed challenges when this scroll was last
			// viewed. A missing key reads as 0, so an unopened scroll is unviewed once a challenge
			// completes.
			return ( PlayerPrefs.GetInt(_saveKey) < _linkedBattle._pNumChallengesComplete );
		}
	}

	public bool _pIsLocked
	{
		get
		{
			ensureBattleInfo();

			if( _linkedBattle == null || _linkedBattle._pNumChallengesComplete <= 0 )
			{
				return true;
			}

			return false;
		}
	}

	public void wasViewed()
	{
		ensureBattleInfo();

		if( _linkedBattle == null )
		{
			return;
		}

		PlayerPrefs.SetInt(_saveKey, _linkedBattle._pNumChallengesComplete);
	}

	private void ensureBattleInfo()
	{
		if( _linkedBattle != null )
		{
			return;
		}

		// Only a found battle is cached, so a failed lookup is retried on every access.
		_linkedBattle = ChallengeManager._pInstance.GetBattleInfo(_linkedMission);

		if( _linkedBattle != null )
		{
			_saveKey = "Scroll_" + _linkedBattle.levelID;
		}
	}
}
