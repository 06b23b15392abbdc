/*
 * Drives the bar of troop stock buttons used both in battle and in the town. It configures buttons
 * from the troop manager's names, lays out the active ones under a resized background, and routes
 * a press by the flow's current location: in battle it prepares a deployment, in town it opens
 * finish-training. A static instance is set in Awake and cleared on destroy. While a tutorial
 * exists, showing skips the base transition, so ShowTutorialHud must tween the widgets in later.
 * RefreshTutorialButtons enables only the troop kinds the tutorial allows.
 */
using UnityEngine;

public class TroopStockOverlay : ProjectScreenBase
{
    const string HUD_LOCATION = "FrontEndFlow.BattleFlow.BattleModeHUD";
    const string TOWN_LOCATION = "FrontEndFlow.BaseBuilding";

    /// <summary>
    /// Last awakened overlay; null after it is destroyed.
    /// </summary>
    private static TroopStockOverlay _instance;
    public static TroopStockOverlay Instance { get { return _instance; } }

    public Color _normalColour;
    public Color _highlightColour;

    public TroopStockButton[] _stockButtons;
    public UIWidget _overlayBackground;
    /// <summary>
    /// -1 means not yet measured, in which case RefreshBar measures it from the first button's
    /// sprite.
    /// </summary>
    public float _buttonWidth = -1;
    public float _endPadding;

    /// <summary>
    /// World-space space between adjacent buttons, measured at the same time as the width.
    /// </summary>
    private float _buttonGap = -1;
    ScreenObjectTransitionWidget[] _screenWidgets;

    void Awake()
    {
        _instance = this;
        _screenWidgets = GetComponentsInChildren<ScreenObjectTransitionWidget>();
    }
    void OnDestroy() { _instance = null; }
    protected override void Update()
    {
        base.Update();
        // Each non-null button's Update is called from here every frame.
        for (int i = 0; i < _stockButtons.Length; i++)
        {
            if (_stockButtons[i] == null)
                continue;

            _stockButtons[i].Update();
        }
    }

    public override void ShowScreen()
    {
        if (InGameTutorial._pInstance == null)
        {
            base.ShowScreen();
        }
        else
        {
            // Tutorial path: widgets are placed at their tween-in start positions and the show
            // callbacks run directly. The widgets stay there until ShowTutorialHud tweens them in.
            int count = _screenWidgets.Length;
            for (int i = 0; i < count; i++)
            {
                _screenWidgets[i].SetToTweenInStartPos();
            }

            OnShowScreen();

            OnScreenShowComplete();
        }
    }

    public void ShowTutorialHud()
    {
        int count = _screenWidgets.Length;
        for (int i = 0; i < count; i++)
        {
            _screenWidgets[i].TweenIn();
        }
    }

    public void RefreshTutorialButtons()
    {
        for (int i = 0; i < _stockButtons.Length; i++)
        {
            if (_stockButtons[i] == null)
                continue;
            // Each known troop id maps to one tutorial permission flag, and any other id has its
            // button disabled. This relies on a tutorial instance existing.
            if (_stockButtons[i]._troopIdShown == "LEGIONARY")
            {
                UIButton button = _stockButtons[i].GetComponent<UIButton>();
                if (button != null)
                {
                    button.isEnabled = InGameTutorial._pInstance._pPlayerCanUseLegionary;

                }
            }
            else if (_stockButtons[i]._troopIdShown == "AUXILIARY")
            {
                UIButton button = _stockButtons[i].GetComponent<UIButton>();
                if (button != null)
                {
                    button.isEnabled = InGameTutorial._pInstance._pPlayerCanUseAuxiliary;
                }
            }
            else if (_stockButtons[i]._troopIdShown == "VELITES")
            {
                UIButton button = _stockButtons[i].GetComponent<UIButton>();
                if (button != null)
                {
                    button.isEnabled = InGameTutorial._pInstance._pPlayerCanUseVelite;
                }
            }
            else if (_stockButtons[i]._troopIdShown == "BURNING_PIGS")
            {
                UIButton button = _stockButtons[i].GetComponent<UIButton>();
                if (button != null)
                {
                    button.isEnabled = InGameTutorial._pInstance._pPlayerCanUsePigs;
                }
            }
            else
            {
                UIButton button = _stockButtons[i].GetComponent<UIButton>();
                if (button != null)
                {
                    button.isEnabled = false;
                }
            }
        }
    }

    public TroopStockButton FindTroopStockButton(string id)
    {
        for (int i = 0; i < _stockButtons.Length; i++)
        {
            if (_stockButtons[i] == null)
                continue;

            // The first match is returned; the result is null when no button shows the id.
            if (_stockButtons[i]._troopIdShown == id)
            {
                return _stockButtons[i];
            }
        }
        return null;
    }

    protected override void OnShowScreen()
    {
        base.OnShowScreen();

        // Buttons are configured in array order from the names, then selections are cleared and
        // the bar is laid out using the new configuration.
        setButtons(TroopManager.Instance.getAllTroopNames(true));

        ClearSelections();

        RefreshBar();
    }

    public void OnTroopPressed(string troopId)
    {
        if (Facades<FlowFacade>.Instance == null)
            return;

        // A press acts only at the battle HUD or the town base-building location; any other
        // location ignores it.
        switch (Facades<FlowFacade>.Instance.CurrentLocation)
        {
            case HUD_LOCATION:
                onTroopPressedInBattle(troopId);
                break;

            case TOWN_LOCATION:
                onTroopPressedInTownbuilding(troopId);
                break;

            default:
                break;
        }
    }
    public void OnTroopToggle(string troopId)
    {
        if (BattleGameplayController._pInstance == null || BattleModeHUD._pInstance == null)
        {
            return;
        }

        TroopData troop = TroopManager.Instance.getTroop(troopId);
        // Nothing happens when there are no troops of this kind in stock.
        if (troop._pNumStock <= 0)
            return;

        changeHighlightOnButton(troopId, true);

        BattleGameplayController._pInstance.CancelDeployTroop(troop);
    }

    public void ClearSelections()
    {
        for (int i = 0; i < _stockButtons.Length; i++)
        {
            if (_stockButtons[i] == null)
                continue;

            _stockButtons[i].CancelSelection();
        }
    }

    public void RefreshBar()
    {
        if (_stockButtons == null || _stockButtons.Length == 0)
            return;

        // Counts the buttons still active after each refresh; only those are sized for and placed.
        int buttonsEnabled = 0;
        for (int i = 0; i < _stockButtons.Length; i++)
        {
            if (_stockButtons[i] == null)
                continue;

            _stockButtons[i].RefreshButton();

            if (!_stockButtons[i].gameObject.activeInHierarchy)
                continue;
            buttonsEnabled++;
        }

        // Measured once, from the first two buttons: the gap is the x distance between them minus
        // the scaled sprite width. For example, x positions 0 and 1.2 with a width of 1.0 give a
        // gap of 0.2. This is skipped if _buttonWidth was set to something other than -1.
        if (_buttonWidth == -1 && _stockButtons.Length >= 2 && _stockButtons[0] != null && _stockButtons[1] != null)
        {
            _buttonGap = _stockButtons[1].gameObject.transform.position.x - _stockButtons[0].gameObject.transform.position.x;

            UISprite sprite = _stockButtons[0].GetComponent<UISprite>();
            if (sprite != null)
            {
                _buttonWidth = sprite.width * transform.localScale.x;
            }
            _buttonGap -= _buttonWidth;
        }

        if (_overlayBackground != null)
        {
            // Local width is n buttons plus n-1 gaps plus padding on both sides, divided by scale.
            // Example: 3 buttons of 1.0, a gap of 0.2, padding of 0.1 and scale 1 give
            // 0.4+3+0.2=3.6, which floors to 3.
            _overlayBackground.width = Mathf.FloorToInt((_buttonGap * (buttonsEnabled - 1) + (_buttonWidth * buttonsEnabled) + (_endPadding * 2)) / transform.localScale.x);
        }

        // Left edge of the background in world units. Active buttons are placed left to right by
        // slot, so inactive ones leave no hole.
        float leftEdge = transform.position.x - ((_overlayBackground.width * transform.localScale.x) * 0.5f);
        int slot = 0;
        for (int i = 0; i < _stockButtons.Length; i++)
        {
            if (_stockButtons[i] == null || !_stockButtons[i].gameObject.activeInHierarchy)
                continue;

            Vector3 pos = _stockButtons[i].gameObject.transform.position;
            // Slot k sits at leftEdge + padding + k*(width+gap); for example, slot 2 with width
            // 1.0 and gap 0.2 is 2.4 past the padding.
            pos.x = leftEdge + _endPadding + ((_buttonWidth * slot) + (_buttonGap * slot));
            _stockButtons[i].gameObject.transform.position = pos;
            slot++;
        }
    }

    public void changeHighlightOnButton(string troopId, bool doHighlight)
    {
        if (_stockButtons == null || _stockButtons.Length == 0)
            return;

        for (int i = 0; i < _stockButtons.Length; i++)
        {
            // Every button showing the id is changed, not just the first.
            if (_stockButtons[i] == null || _stockButtons[i]._troopIdShown != troopId)
                continue;

            _stockButtons[i].changeHighlight(doHighlight);
        }
    }

    void setButtons(string[] troopIdsToShow)
    {
        if (_stockButtons == null || _stockButtons.Length == 0)
            return;

        for (int i = 0; i < _stockButtons.Length; i++)
        {
            // Buttons beyond the number of ids keep their previous configuration.
            if (_stockButtons[i] == null || troopIdsToShow.Length <= i)
                continue;

            _stockButtons[i].configureButton(troopIdsToShow[i]);
        }
    }

    void onTroopPressedInTownbuilding(string troopId)
    {
        TroopData troop = TroopManager.Instance.getTroop(troopId);
        // Only troops that are currently training respond; the troop's name is passed to the
        // finish-training overlay through a static before navigating.
        if (troop._pIsTraining)
        {
            FinishTrainingOverlay.TROOP_ID = troop._name;
            navigate("FinishTraining");
        }
    }

    void onTroopPressedInBattle(string troopId)
    {
        if (BattleGameplayController._pInstance == null || BattleModeHUD._pInstance == null)
        {
            return;
        }

        TroopData troop = TroopManager.Instance.getTroop(troopId);
        if (troop._pNumStock <= 0)
            return;

        changeHighlightOnButton(troopId, true);

        BattleGameplayController._pInstance.PrepareDeployTroop(troop);
    }
}
