/*
 * Shows the pre-battle briefing. When the screen opens, it fills three objective labels and the
 * battle title and description from localised strings, and dims the sprite of each objective not
 * yet completed. It then asks the gameplay controller to initialise combat and resets the scroll
 * panel to its top. Every frame, the up and down arrows are shown or hidden from the panel's
 * scroll position. Two static flags change the flow and are cleared once read: SKIP_TO_COMBAT
 * makes the screen continue at once, and DO_SKIP_DIALOG picks the navigation route taken on
 * continue.
 */
using UnityEngine;

public class BattleObjectives : ProjectScreenBase
{
    /// <summary>
    /// The results screen's retry sets this. OnContinuePressed reads it once to take the
    /// "ContinueSkipDialog" route and then clears it.
    /// </summary>
    public static bool DO_SKIP_DIALOG = false;
    public static bool SKIP_TO_COMBAT = false;
    /// <summary>
    /// Margin in panel units: an arrow appears only once the panel is more than this far from that
    /// end of its scroll range.
    /// </summary>
    const float ARROW_BUFFER = 20f;

    public UISprite _upArrow;
    public UISprite _downArrow;
    public UIPanel _scrollPanel;
    public BoxCollider _scrollViewCollider;
    public UILabel labelBattleName;
    public UILabel labelBattleDesc;

    public UILabel[] labelObjectives;
    public UISprite[] _objectivesSprites;

    bool _shouldShowDownArrow;
    bool _shouldShowupArrow;

    /// <summary>
    /// Scrollable overflow of the panel; -1 means updateArrows has not yet computed it.
    /// </summary>
    private float _panelHeight = -1;

    protected override void Update()
    {
        base.Update();
        updateArrows();
    }

    protected override void OnShowScreen()
    {
        base.OnShowScreen();
        
        LoadingWQuote.DO_PAUSE_LOADING = true;

        if (ChallengeManager._pInstance == null)
            return;

        ChallengeManager.BattleInfo bi = ChallengeManager._pInstance.GetCurrentBattleInfo();
        // Assumes exactly three challenges, and at least three labels and sprites to fill.
        for (int i = 0; i < 3; i++)
        {
            string challengeText = LocalisationFacade.Instance.GetString(bi.challengeInfo[i].challengeLocalisationString);
            // Placeholders are replaced in the localised text; for example, "Kill [PARAM1]
            // enemies" with param1 5 becomes "Kill 5 enemies".
            challengeText = challengeText.Replace("[PARAM1]", bi.challengeInfo[i].param1.ToString());
            challengeText = challengeText.Replace("[PARAM2]", bi.challengeInfo[i].param2.ToString());

            labelObjectives[i].text = challengeText;
            _objectivesSprites[i].alpha = bi.challengeInfo[i]._pHasCompleted ? 1f : 0.5f;
        }
        labelBattleName.text = LocalisationFacade.Instance.GetString(bi.levelID + ".Title");
        labelBattleDesc.text = LocalisationFacade.Instance.GetString(bi.levelID + ".Description");

        BattleGameplayController._pInstance.OnInitialiseCombat();

        // Both the position and the clip offset are zeroed so the content starts at its top each
        // time the screen opens.
        Vector3 pos = _scrollPanel.transform.localPosition;
        pos.y = 0;
        Vector2 clipOffset = _scrollPanel.clipOffset;
        clipOffset.y = 0;

        _scrollPanel.clipOffset = clipOffset;
        _scrollPanel.transform.localPosition = pos;

        updateArrows();

        // Checked after all set-up, so the labels are filled and combat is initialised before
        // continuing straight on.
        if (SKIP_TO_COMBAT)
        {
            SKIP_TO_COMBAT = false;
            OnContinuePressed();
        }
    }

    public void OnContinuePressed()
    {
        if (BattleGameplayController._pInstance != null)
        {
            BattleGameplayController._pInstance.Unpause();
        }

        SoundGUIPress();
        if (ChallengeManager._pInstance != null)
        {
            Facades<TrackingFacade>.Instance.LogMetric("Level " + ChallengeManager._pInstance._pCurrentChallengeSet, "Level Start",true);
        }
		
        if (DO_SKIP_DIALOG)
        {
            DO_SKIP_DIALOG = false;
            navigate("ContinueSkipDialog");
        }
        else
        {
            navigate("Continue");
        }
    }

    public void OnReturnPressed()
    {
        SoundGUIBack();
        FlowFacade.SetFlowVariable("ReturnToBaseScreen", "BaseBuilding");

        navigate("ReturnToBase");
    }

    private void updateArrows()
    {
        // Computed only once, so later changes to label heights are not reflected. Example: title
        // 40 plus description 300 minus panel 200 gives an overflow of 140.
        if (_panelHeight == -1)
        {
            _panelHeight = labelBattleName.height + labelBattleDesc.height - _scrollPanel.height;
        }

        // The up arrow shows once y is at least 20. The down arrow shows while y is below overflow
        // minus 20; with an overflow of 140 it shows until y reaches 120.
        _shouldShowupArrow = (_scrollPanel.transform.localPosition.y >= ARROW_BUFFER);
        _shouldShowDownArrow = (_scrollPanel.transform.localPosition.y - _panelHeight < -ARROW_BUFFER);

        // SetActive is called only when the state differs, not on every frame.
        if (_shouldShowDownArrow != _downArrow.gameObject.activeInHierarchy)
        {
            _downArrow.gameObject.SetActive(_shouldShowDownArrow);
        }

        if (_shouldShowupArrow != _upArrow.gameObject.activeInHierarchy)
        {
            _upArrow.gameObject.SetActive(_shouldShowupArrow);
        }
    }
}
