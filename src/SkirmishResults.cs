/*
 * Skirmish results screen: OnShowScreen fills the currency, wave and level labels, banks rewards
 * and score, saves user data and then lays out unit heads via setHeads. Unit info widgets are
 * moved from pool transforms into grids when shown and handed back to the pools in
 * OnScreenExitComplete, so each showing starts from empty grids. Continue sets ReturnToBaseScreen
 * to BaseBuilding and navigates, and Share posts localised text through FacebookFacade after
 * logging a metric.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkirmishResults : ProjectScreenBase 
{
    private const string LEVEL_NODE = "SkirmishResults.LevelTitle";
    private const string WAVE_NODE = "SkirmishResults.WaveLabel";
    private const string VALUE_NODE = "[X]";

	public UILabel _collectedDenariiLabel;
	public UILabel _collectedFoodLabel;
    public UILabel _collectedWoodLabel;
    public UILabel _collectedGemsLabel;
    public UILabel _waveBest;
    public UILabel _waveReached;
    public UILabel _levelReached;
	public GameObject shareButton;

    /* Unit Info */
    public Transform playerUnitPoolTransform;
    public ResultsScreenUnitInfo[] playerUnitInfo;
    public UIGrid playerUIGridArea;

    public Transform enemyUnitPoolTransform;
    public ResultsScreenUnitInfo[] enemyUnitInfo;
    public UIGrid enemyUIGridArea;

    public ScoreCounter _scoreCounter;

    private int _cumulativeScore;

    /// <summary>
    /// Static flag read by OnShowScreen to decide whether collected currency is shown and credited,
    /// and passed on to calculateScore.
    /// </summary>
    public static bool DID_ABORT = false;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

        int waveCompleted = SkirmishManager.Instance._pCurrentWave;
        bool online = ExternalMessageHandler.Instance._pIsOnline;

        // Sums up to waveCompleted appear only when DID_ABORT is true; otherwise every currency
        // label reads 0.
        _collectedDenariiLabel.text = DID_ABORT ? SkirmishManager.Instance.getCurrencySumOf(Currencies.DENARII, waveCompleted).ToString() : "0"; 
		_collectedFoodLabel.text = DID_ABORT ? SkirmishManager.Instance.getCurrencySumOf(Currencies.FOOD, waveCompleted).ToString() : "0";
        _collectedWoodLabel.text = DID_ABORT ? SkirmishManager.Instance.getCurrencySumOf(Currencies.WOOD, waveCompleted).ToString() : "0";
        _collectedGemsLabel.text = DID_ABORT ? SkirmishManager.Instance.getCurrencySumOf(Currencies.GEMS, waveCompleted).ToString() : "0";

        // The best is stored before it is read, so bestWave already includes this run's wave.
        SkirmishManager.Instance.setBestSkirmish(GameDefines.GlobalDefines.LEVEL_SELECTED, SkirmishManager.Instance._pCurrentWave);
        int bestWave = SkirmishManager.Instance.getBestSkirmish(GameDefines.GlobalDefines.LEVEL_SELECTED);

        _waveBest.text = LocalisationFacade.Instance.GetString(WAVE_NODE).Replace(VALUE_NODE, bestWave.ToString());
        _waveReached.text = LocalisationFacade.Instance.GetString(WAVE_NODE).Replace(VALUE_NODE, waveCompleted.ToString());
        // The challenge set is shown one-based: set 0 displays as 1.
        _levelReached.text = LocalisationFacade.Instance.GetString(LEVEL_NODE).Replace(VALUE_NODE, (ChallengeManager._pInstance._pCurrentChallengeSet + 1).ToString());


        // The same sums as the labels are credited, so displayed and banked amounts match.
        if (DID_ABORT)
        {
            GameDefines.GlobalDefines.Denarii.AddToCurrency(SkirmishManager.Instance.getCurrencySumOf(Currencies.DENARII, waveCompleted));
            GameDefines.GlobalDefines.Food.AddToCurrency(SkirmishManager.Instance.getCurrencySumOf(Currencies.FOOD, waveCompleted));
            GameDefines.GlobalDefines.Wood.AddToCurrency(SkirmishManager.Instance.getCurrencySumOf(Currencies.WOOD, waveCompleted));
            GameDefines.GlobalDefines.Gems.AddToCurrency(SkirmishManager.Instance.getCurrencySumOf(Currencies.GEMS, waveCompleted));
        }

        // The score is added and shown in both cases; saveUserData then persists currencies and
        // score together.
        int score = GameDefines.GlobalDefines.calculateScore(DID_ABORT);
        Debug.Log("Player score for skirmish [" + score + "]");
        GameDefines.GlobalDefines.Score.AddToCurrency(score);
        _scoreCounter.SetScore(score);

        DatabaseManager.Instance.saveUserData();
		if(shareButton != null)
		{
			// check if we are online and facebook is logged in
			shareButton.SetActive(Facades<FacebookFacade>.Instance._pIsLoggedIn && online);
		}

        setHeads();
	}

	protected override void OnScreenExitComplete()
	{
        // Returns every widget, shown or not, to its pool at local zero, undoing the reparenting
        // done in setHeads.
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

	public void OnContinuePressed()
	{
        ProjectScreenBase.SoundGUIPress();
		FlowFacade.SetFlowVariable("ReturnToBaseScreen", "BaseBuilding");
		navigate("Continue", false);
	}

	public void OnSharePressed()
	{
		ProjectScreenBase.SoundGUIPress();
		string name = LocalisationFacade.Instance.GetString("Share.Name");
		string caption = LocalisationFacade.Instance.GetString("Share.Caption");
		string summary = LocalisationFacade.Instance.GetString("Share.Summary");
		string url = LocalisationFacade.Instance.GetString("Share.URL");
		string imageURL = LocalisationFacade.Instance.GetString("Share.ImageURL");

		TrackNextAction("Share");

		Facades<FacebookFacade>.Instance.Share(name, caption, summary, url, imageURL);
	}
    /* Private Methods */
    private ResultsScreenUnitInfo FindEnemyInfo(string name)
    {
        // Linear search by GameObject name; returns the first match, or null when none matches.
        int length = enemyUnitInfo.Length;

        for (int i = 0; i < length; i++)
        {
            if (enemyUnitInfo[i].name == name)
            {
                return enemyUnitInfo[i];
            }
        }

        return null;
    }

    /// <summary>
    /// The same search over playerUnitInfo, used for lost player units.
    /// </summary>
    private ResultsScreenUnitInfo FindUnitInfo(string name)
    {
        int length = playerUnitInfo.Length;

        for (int i = 0; i < length; i++)
        {
            if (playerUnitInfo[i].name == name)
            {
                return playerUnitInfo[i];
            }
        }

        return null;
    }

    private void setHeads()
    {
        // Units are laid out in dictionary enumeration order, each 0.3 s after the previous one
        // starting at 1.3, so three units get 1.3, 1.6 and 1.9.
        Dictionary<string, int> unitsLost = BattleGameplayController._pInstance._pUnitsLost;
        float delay = 1.3f;
        
        foreach (KeyValuePair<string, int> kvp in unitsLost)
        {
            Debug.Log("Unit lost: " + kvp.Key + " = " + kvp.Value);
            // CATO and MACRO entries never get a head, and neither do names with no matching
            // widget.
            if (kvp.Key == "CATO")
                continue;
            else if (kvp.Key == "MACRO")
                continue;

            ResultsScreenUnitInfo unitInfo = FindUnitInfo(kvp.Key);

            if (unitInfo == null)
            {
                continue;
            }

            unitInfo.transform.parent = playerUIGridArea.transform;
            unitInfo.DisplayWithDelay(delay, kvp.Value);

            delay += 0.3f;
        }

        // Repositioned once, after all heads are parented, so the grid lays them out together.
        playerUIGridArea.Reposition();

        // Only one enemy widget is used, chosen by the battle's enemyType and shown at 1.3 with
        // the count of ENEMIES_KILLED; with no match the enemy grid is left untouched.
        ResultsScreenUnitInfo enemyInfo = FindEnemyInfo(BattleGameplayController._pInstance.enemyType);

        if (enemyInfo == null)
        {
            return;
        }

        enemyInfo.transform.parent = enemyUIGridArea.transform;
        enemyInfo.DisplayWithDelay(1.3f, GameDefines.GlobalDefines.ENEMIES_KILLED.Count);

        enemyUIGridArea.Reposition();
    }

	void TrackNextAction(string action)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
		// The key uses the zero-based challenge set, unlike the one-based level label.
		param.Add("Level "+ ChallengeManager._pInstance._pCurrentChallengeSet, action);
		Facades<TrackingFacade>.Instance.LogParameterMetric("Skirmish Completed: Next Action", param);
	}
}
