using UnityEngine;

/// <summary>
/// The battle menu: a row for each level of ChallengeManager.battleInfo that has a scene, with its
/// objectives done and best skirmish wave, and the choice of its story battle or a skirmish on it.
/// </summary>
public class LevelSelect : ProjectScreenBase
{
	private const string WAVE_NODE = "SkirmishResults.WaveLabel";
	private const string VALUE_NODE = "[X]";

	/// <summary>
	/// One row per level, each named after its level id; its buttons are its children.
	/// </summary>
	public UILabel[] _levelRows;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		for (int i = 0; i < _levelRows.Length; i++)
		{
			string levelID = _levelRows[i].name;
			ChallengeManager.BattleInfo info = ChallengeManager._pInstance.GetBattleInfo(levelID);
			_levelRows[i].gameObject.SetActive(info != null);
			if (info == null)
			{
				continue;
			}
			string bestWave = LocalisationFacade.Instance.GetString(WAVE_NODE).Replace(VALUE_NODE, SkirmishManager.Instance.getBestSkirmish(levelID).ToString());
			_levelRows[i].text = LocalisationFacade.Instance.GetString(levelID + ".Title") + "  " + info._pNumChallengesComplete + "/" + info.challengeInfo.Length + "  " + bestWave;
		}
	}

	public void OnLevelPressed(string levelID)
	{
		startBattle(levelID, false);
	}

	public void OnSkirmishPressed(string levelID)
	{
		startBattle(levelID, true);
	}

	public override void OnBackPressed()
	{
		SoundGUIBack();
		navigate("Back");
	}

	private void startBattle(string levelID, bool skirmish)
	{
		SoundGUIPress();
		ChallengeManager._pInstance.SelectChallenge(levelID);
		GameDefines.GlobalDefines.LEVEL_SELECTED = levelID;
		FlowFacade.SetFlowVariable("LevelSelected", levelID);
		SkirmishManager.Instance._pIsSkirmishMode = skirmish;
		// Only leaving a wave with its loot pays it out.
		SkirmishResults.DID_ABORT = false;
		navigate("Continue");
	}
}
