/*
 * Pause screen: on show it sets which buttons are visible and enabled, fills the challenge panel
 * for normal battles, and mutes audio; every exit path restores volume to 1 before navigating.
 * Continue and Back both unpause the battle and go Back, Restart picks the tutorial or normal
 * restart route, and Return sets a flow variable first.
 */
using UnityEngine;

public class Pause : ProjectScreenBase 
{
	private const string PAUSE_LOCATION = "FrontEndFlow.BattleFlow.Pause";
	public GameObject _restartButton;
	public GameObject _returnButton;
	public GameObject _backButton;
	public GameObject _challengePanel;

	public UILabel labelBattleName;
	public UILabel[] labelObjectives;
	public UISprite[] _objectivesColourSprites;
	public Color _notCompleteColour;
	public Color _completeColour;

    public UIButton _returnToBaseButton;
    public UIButton _restartButtonRef;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		// Back and restart buttons appear only when the flow is exactly at the battle pause
		// location; a missing FlowFacade hides them.
		bool inPauseMenu = Facades<FlowFacade>.Instance != null && Facades<FlowFacade>.Instance.CurrentLocation == PAUSE_LOCATION;
		_backButton.SetActive(inPauseMenu);
		_restartButton.SetActive(inPauseMenu);

        _returnToBaseButton.isEnabled = TutorialManager.Instance._pIsTutorialCompleted;
        _restartButtonRef.isEnabled = !SkirmishManager.Instance._pIsSkirmishMode && InGameTutorial._pInstance == null;

		// Without a ChallengeManager the method returns here, which also skips the panel setup and
		// the muting at the end.
		if(ChallengeManager._pInstance == null)
		{
			return;
		}

		ChallengeManager.BattleInfo info = ChallengeManager._pInstance.GetCurrentBattleInfo();

		if (InGameTutorial._pInstance == null && !SkirmishManager.Instance._pIsSkirmishMode)
		{
			_challengePanel.SetActive(true);

			labelBattleName.text = LocalisationFacade.Instance.GetString(info.levelID + ".Title");

			// There are always three objectives, so challengeInfo, labelObjectives and
			// _objectivesColourSprites each need at least three entries; completed ones draw at
			// full alpha, others at half.
			for (int i = 0; i < 3; i++)
			{
				string localString = LocalisationFacade.Instance.GetString(info.challengeInfo[i].challengeLocalisationString);
				localString = localString.Replace("[PARAM1]", info.challengeInfo[i].param1.ToString());
				localString = localString.Replace("[PARAM2]", info.challengeInfo[i].param2.ToString());
				labelObjectives[i].text = localString;

				_objectivesColourSprites[i].alpha = info.challengeInfo[i]._pHasCompleted? 1.0f:0.5f;
			}
		}
		else
		{
			_challengePanel.SetActive(false);
		}
		
		AudioListener.volume = 0.0f;
	}

	public void OnContinuePressed()
	{
		OnBackPressed();
	}

	public override void OnBackPressed()
	{
		if (BattleGameplayController._pInstance != null)
		{
			BattleGameplayController._pInstance.Unpause();
		}
		AudioListener.volume = 1.0f;

        ProjectScreenBase.SoundGUIBack();
		navigate("Back", false);
	}

	public void OnRestartPressed()
	{
		AudioListener.volume = 1.0f;
        ProjectScreenBase.SoundGUIPress();
        if (InGameTutorial._pInstance != null)
        {
            navigate("RestartTutorial", false);
        }
        else
        {
            navigate("Restart", false);
        }
	}

	public void OnReturnPressed()
	{
		AudioListener.volume = 1.0f;
        ProjectScreenBase.SoundGUIPress();
		// Stored before navigate so the value is already set when the ReturnToBase route is taken.
		FlowFacade.SetFlowVariable("ReturnToBaseScreen", "BaseBuilding");
		navigate("ReturnToBase", false);
	}
}
