/*
 * Shows the battle results. It decides victory from the flow location, plays the matching music
 * and title, fills the objectives, lays out lost-unit heads, awards currency and saves user data.
 * The score starts from calculateScore, gains 100 per challenge newly completed and per transient
 * completion, and is clamped at zero; one gem is awarded per 200 points. Retry spends gems,
 * restores lost troops and makes the briefing skip its dialog. Tracking logs the result and the
 * next action chosen. On exit, the unit widgets return to their pools.
 */
using UnityEngine;
using System.Collections.Generic;

public class Victory_Defeat : ProjectScreenBase
{
    public const string VICTORY_IMAGE = "titleVictory";
    public const string DEFEAT_IMAGE = "titleDefeat";
    public const string TITLE_VICTORY = "Victory";
    public const string TITLE_DEFEAT = "Defeat";

    /// <summary>
    /// Gems spent per retry; this value is also shown on the retry label.
    /// </summary>
    const int RETRY_GEM_COST = 10;

    const string VICTORY_LOCATION = "FrontEndFlow.BattleFlow.Victory";

    /// <summary>
    /// Challenges completed before this battle, compared with the current count to award new
    /// completions. It is not assigned in this class.
    /// </summary>
    public static int NUM_CHALLENGES_PRIOR;
    public static bool CATO_LIVED = true;
    public static bool MACRO_LIVED = true;

    public UILabel _titleLable;
    public UISprite _resultImage;
    public GameObject shareButton;

    public UILabel[] labelObjectives;
    public UISprite[] _objectives;

    public UIButton _retryButton;
    public UILabel _retryButtonLabel;
    public UISprite _scrollUnlocked;
    public ScoreCounter _scoreCounter;
    public UILabel _gemsLabel;
    public UIButton _gemsButton;

    public Color _notCompleteColour;
    public Color _completeColour;

    public Transform playerUnitPoolTransform;
    public ResultsScreenUnitInfo[] playerUnitInfo;
    public UIGrid playerUIGridArea;

    public Transform enemyUnitPoolTransform;
    public ResultsScreenUnitInfo[] enemyUnitInfo;
    public UIGrid enemyUIGridArea;

    int _cumulativeScore;
    /// <summary>
    /// Rebuilt on each show, because setObjectives adds fixed keys with Add and would otherwise hit
    /// duplicate keys.
    /// </summary>
    Dictionary<string, string> _logParameters = new Dictionary<string, string>();

    void Start()
    {
        // Re-colours the retry label after every location change; refreshRetyButton does nothing
        // while the screen is hidden.
        ScreenFacade._onLocationChangeComplete += refreshRetyButton;
    }
    void OnDestroy()
    {
        ScreenFacade._onLocationChangeComplete -= refreshRetyButton;
    }
    protected override void OnShowScreen()
    {
        base.OnShowScreen();

        // Victory is inferred only when the flow is at the victory location; a missing flow facade
        // counts as defeat.
        bool win = Facades<FlowFacade>.Instance != null && Facades<FlowFacade>.Instance.CurrentLocation == VICTORY_LOCATION;
        bool connected = ExternalMessageHandler.Instance._pIsOnline;

        // Base score; setObjectives adds the challenge bonuses before the clamp below.
        _cumulativeScore = GameDefines.GlobalDefines.calculateScore(win);
		
		_logParameters = new Dictionary<string, string>();
		   
		Facades<TrackingFacade>.Instance.StopTimerMetric("Level "+ ChallengeManager._pInstance._pCurrentChallengeSet, "Level Start"  )	;
		Facades<TrackingFacade>.Instance.LogMetric("Level "+ ChallengeManager._pInstance._pCurrentChallengeSet, "Level Complete",  false );
		 
		if(win) {
			 _logParameters.Add("Battle",TITLE_VICTORY);
			SoundManager.PlayConnection("WinMusic",false,0);		
		} else {
			 _logParameters.Add("Battle",TITLE_DEFEAT);
			SoundManager.PlayConnection("LoseMusic",false,0);		
		}

        if (_titleLable != null)
        {
            if (win)
            {
                _titleLable.text = LocalisationFacade.Instance.GetString("MissionResults.Victory");
                _resultImage.spriteName = VICTORY_IMAGE;
            }
            else
            {
                _titleLable.text = LocalisationFacade.Instance.GetString("MissionResults.Defeat");
                _resultImage.spriteName = DEFEAT_IMAGE;
            }
        }

        if (shareButton != null)
        {
            shareButton.SetActive(win && Facades<FacebookFacade>.Instance._pIsLoggedIn && connected);
        }
        // Order matters: setObjectives adds bonuses to _cumulativeScore and logs _logParameters,
        // which must already hold the "Battle" entry.
        setObjectives();
        setHeads();
        // The clamp comes after the bonuses, so bonuses can offset a negative base before the
        // result is floored at zero.
        _cumulativeScore = Mathf.Max(0, _cumulativeScore);

        // One gem per full 200 points; for example, 650 gives 3 and 199 gives 0.
        int gems = Mathf.FloorToInt(_cumulativeScore / 200f);

        ChallengeManager.BattleInfo bi = ChallengeManager._pInstance.GetBattleInfo(GameDefines.GlobalDefines.LEVEL_SELECTED);
        if (_cumulativeScore > bi._pBestScore)
        {
            bi._pBestScore = _cumulativeScore;
        }

        // Score and gems are added to currency each time this screen is shown.
        GameDefines.GlobalDefines.Score.AddToCurrency(_cumulativeScore);
        GameDefines.GlobalDefines.Gems.AddToCurrency(gems);

        refreshRetyButton();

        _scoreCounter.SetScore(_cumulativeScore, 0);
        _gemsLabel.text = "x" + gems.ToString();

		bool online = Unibiller.Initialised && ExternalMessageHandler.Instance._pIsOnline;
        // Retry stays enabled when billing is initialised and the player is online, or when the
        // displayed gems cover the cost. It is disabled only when offline with fewer than 10 gems.
        _retryButton.enabled = online || ! (GameDefines.GlobalDefines.Gems._displayValue < RETRY_GEM_COST);

        DatabaseManager.Instance.saveUserData();
    }

    void refreshRetyButton()
    {
        if (_retryButtonLabel == null || ! _isVisible)
            return;

        _retryButtonLabel.text = RETRY_GEM_COST.ToString();
        // COLOR_ERROR when the displayed gems are below the cost, COLOR_NORMAL otherwise.
        _retryButtonLabel.color = GameDefines.GlobalDefines.Gems._displayValue >= RETRY_GEM_COST ?
            GameDefines.GlobalDefines.COLOR_NORMAL : GameDefines.GlobalDefines.COLOR_ERROR;
    }

    protected override void OnScreenExitComplete()
    {
        // Returns every unit widget to its pool at the origin, so setHeads can re-parent them into
        // the grids on the next show.
        for (int i = 0; i < enemyUnitInfo.Length; i++)
        {
            enemyUnitInfo[i].transform.parent = enemyUnitPoolTransform;
            enemyUnitInfo[i].transform.localPosition = Vector3.zero;
        }

        for (int i = 0; i < playerUnitInfo.Length; i++)
        {
            playerUnitInfo[i].transform.parent = playerUnitPoolTransform;
            playerUnitInfo[i].transform.localPosition = Vector3.zero;
        }
    }

    public void OnRetryPressed()
    {
        // If the subtraction fails, the player is sent to NotEnoughGems and nothing else changes.
        if (!GameDefines.GlobalDefines.Gems.SubtractFromCurrency(RETRY_GEM_COST))
        {
            navigate("NotEnoughGems");
            return;
        }

		//Restore lost troops
	 	for (int i = 0; i < GameDefines.GlobalDefines.TROOPS_LOST.Count; i++ )
		{
			// One troop is given back per entry in TROOPS_LOST, so an id listed twice restores
			// two.
			TroopManager.Instance.InstantlyAddTroop( GameDefines.GlobalDefines.TROOPS_LOST[i], 1);
		}
		
        SoundGUIPress();
		// Makes the briefing's next Continue take the ContinueSkipDialog route once.
		BattleObjectives.DO_SKIP_DIALOG = true;
		TrackNextAction("Retry");
		
        navigate("Retry");
    }

    public void OnScrollPressed()
    {
        SoundGUIPress();
        FlowFacade.SetFlowVariable("ReturnToBaseScreen", "StorySegmentScroll");
        // The current challenge set is used as the scroll index, both to mark it viewed and to
        // show it.
        int levelToUnlock = ChallengeManager._pInstance._pCurrentChallengeSet;
        ScrollManager.Instance.scrollWasViewed(levelToUnlock);
        StorySegmentScroll.SCROLL_INDEX = levelToUnlock;     
        navigate("ReturnToBase");
    }

    public void OnSharePressed()
    {
        SoundGUIPress();

        string name = LocalisationFacade.Instance.GetString("Share.Name");
        string caption = LocalisationFacade.Instance.GetString("Share.Caption");
        string summary = LocalisationFacade.Instance.GetString("Share.Summary");
        string linkURL = LocalisationFacade.Instance.GetString("Share.URL");
        string imageURL = LocalisationFacade.Instance.GetString("Share.ImageURL");
		TrackNextAction("Share");
		
        Facades<FacebookFacade>.Instance.Share(name, caption, summary, linkURL, imageURL);
    }

    public void OnReturnPressed()
    {
        SoundGUIBack();
        FlowFacade.SetFlowVariable("ReturnToBaseScreen", "BaseBuilding");
		TrackNextAction("Return To Base");

        navigate("ReturnToBase");
    }

    ResultsScreenUnitInfo FindEnemyInfo(string name)
    {
        int count = enemyUnitInfo.Length;
        for (int i = 0; i < count; i++)
        {
            // Matches on the GameObject name and returns the first match, or null when there is
            // none.
            if (enemyUnitInfo[i].name == name)
            {
                return enemyUnitInfo[i];
            }
        }
        return null;
    }
    ResultsScreenUnitInfo FindUnitInfo(string name)
    {
        int count = playerUnitInfo.Length;
        for (int i = 0; i < count; i++)
        {
            if (playerUnitInfo[i].name == name)
            {
                return playerUnitInfo[i];
            }
        }
        return null;
    }

    void setHeads()
    {
        Dictionary<string, int> unitsLost = BattleGameplayController._pInstance._pUnitsLost;

        // Heads are staggered: the first gets a delay of 1.3 and each next one 0.3 more, giving
        // 1.3, 1.6, 1.9 and so on.
        float delay = 1.3f;
        foreach (KeyValuePair<string, int> pair in unitsLost)
        {
            Debug.Log("Unit lost: " + pair.Key + " = " + pair.Value);
            // CATO and MACRO entries are never shown as lost heads.
            if (pair.Key == "CATO")
            {
                continue;
            }
            else if (pair.Key == "MACRO")
            {
                continue;
            }
            ResultsScreenUnitInfo ri = FindUnitInfo(pair.Key);
            // Units without a matching widget are skipped and take no delay slot.
            if (ri == null)
            {
                continue;
            }
            ri.transform.parent = playerUIGridArea.transform;
            ri.DisplayWithDelay(delay, pair.Value);
            delay += 0.3f;
        }
        playerUIGridArea.Reposition();


        // Only one enemy widget is shown, the one for the controller's enemyType, with the
        // ENEMIES_KILLED count; if it is not found, the enemy grid is left as it was.
        ResultsScreenUnitInfo unit = FindEnemyInfo(BattleGameplayController._pInstance.enemyType);
        if (unit == null)
        {
            return;
        }
        unit.transform.parent = enemyUIGridArea.transform;
        unit.DisplayWithDelay(1.3f, GameDefines.GlobalDefines.ENEMIES_KILLED.Count);

        enemyUIGridArea.Reposition();
    }
    void setObjectives()
    {
        if (ChallengeManager._pInstance == null)
            return;

        ChallengeManager.BattleInfo bi = ChallengeManager._pInstance.GetCurrentBattleInfo();
        if (bi == null)
            return;

        // The scroll shows only when this battle raised the completed count. Example: prior 1, now
        // 3 and transient 1 give 2*100 + 1*100 = 300 bonus points.
        _scrollUnlocked.enabled = NUM_CHALLENGES_PRIOR < bi._pNumChallengesComplete;
        _cumulativeScore += (bi._pNumChallengesComplete - NUM_CHALLENGES_PRIOR) * 100;
        _cumulativeScore += bi._pNumChallengesCompleteTransient * 100;

        // Assumes exactly three challenges, and at least three labels and sprites.
        for (int i = 0; i < 3; i++)
        {
            string challengeText = LocalisationFacade.Instance.GetString(bi.challengeInfo[i].challengeLocalisationString);
            challengeText = challengeText.Replace("[PARAM1]", bi.challengeInfo[i].param1.ToString());
            challengeText = challengeText.Replace("[PARAM2]", bi.challengeInfo[i].param2.ToString());

            labelObjectives[i].text = challengeText;
            _objectives[i].color = bi.challengeInfo[i]._pHasCompleted ? _completeColour : _notCompleteColour;
            // Adds the keys "Challenge 1" to "Challenge 3", each valued Victory or Defeat by
            // completion.
            _logParameters.Add("Challenge "+(i+1), bi.challengeInfo[i]._pHasCompleted ? TITLE_VICTORY : TITLE_DEFEAT);
        }
		Facades<TrackingFacade>.Instance.LogParameterMetric("Level "+ ChallengeManager._pInstance._pCurrentChallengeSet+" Complete",_logParameters);
    }
	
	/// <summary>
	/// Logs a single parameter, keyed by the current level, holding the action chosen.
	/// </summary>
	void TrackNextAction(string action) {
		Dictionary<string, string> _navigationParameters = new Dictionary<string, string>();
		_navigationParameters.Add("Level "+ ChallengeManager._pInstance._pCurrentChallengeSet, action );
		 
		Facades<TrackingFacade>.Instance.LogParameterMetric( "Level Completed: Next Action" , _navigationParameters);
	}
}
