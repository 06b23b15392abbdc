/*
 * Shows a column of troop stock buttons. On showing, it configures the buttons with troop names,
 * then RefreshBar refreshes them, stacks the active ones around the overlay's centre and sizes the
 * background to fit. Polling writes the total troop count against capacity, and Update lets only
 * one button scale at a time. A press is routed by the current flow location, and after location
 * changes the panel depth depends on whether the train-troops overlay is current.
 */
using UnityEngine;

public class TroopStockOverlayFort : ProjectScreenBase
{
	private const string TRAIN_TROOP_LOCATION = "FrontEndFlow.TrainTroopsOverlay";

	private const string HUD_LOCATION = "FrontEndFlow.BattleFlow.BattleModeHUD";

	private const string TOWN_LOCATION = "FrontEndFlow.BaseBuilding";

	private static TroopStockOverlayFort _instance;

	public Color _normalColour;

	public Color _highlightColour;

	public TroopStockButton[] _stockButtons;

	public UIWidget _overlayBackground;

	public float _endPadding;

	/// <summary>
	/// Background height in local units, recomputed by RefreshBar.
	/// </summary>
	private int _totalHeight;

	public UIPanel _panel;

	/// <summary>
	/// -1 means not measured yet. RefreshBar then measures it once, in world units, from the first
	/// button's sprite.
	/// </summary>
	public float _buttonHeight = -1f;

	/// <summary>
	/// Space between adjacent buttons in world units, measured together with _buttonHeight.
	/// </summary>
	private float _buttonGap = -1f;

	public UILabel _troopTotal;

	public UILabel _troopTotalShadow;

	/// <summary>
	/// Index of the button currently scaling, or -1 when none is.
	/// </summary>
	private int _animatingButtonIndex = -1;

	public static TroopStockOverlayFort Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
		_panel = base.gameObject.GetComponent<UIPanel>();
		ScreenFacade._onLocationChangeComplete += onLocationChangeComplete;
	}

	private void OnDestroy()
	{
		_instance = null;
		ScreenFacade._onLocationChangeComplete -= onLocationChangeComplete;
	}

	public override void PollUpdate()
	{
		int standardCount = TroopManager.Instance.getNumTroopsByType(TroopData.eTroopDisplayStatus.STANDARD);
		int premiumCount = TroopManager.Instance.getNumTroopsByType(TroopData.eTroopDisplayStatus.PREMIUM);
		int troopCapacityByType = TroopManager.Instance.getTroopCapacityByType(TroopData.eTroopDisplayStatus.STANDARD);
		// The counts are added before the string is built, so 8 standard and 2 premium with
		// capacity 20 show "10/20". The shadow label copies the text.
		_troopTotal.text = standardCount + premiumCount + "/" + troopCapacityByType;
		_troopTotalShadow.text = _troopTotal.text;
	}

	protected override void Update()
	{
		base.Update();
		for (int i = 0; i < _stockButtons.Length; i++)
		{
			if (!(_stockButtons[i] == null))
			{
				if (_stockButtons[i].gameObject.activeInHierarchy)
				{
					// Only one button animates at a time: _animatingButtonIndex holds the index of the
					// scaling button, and it is reset to -1 once that button stops scaling.
					if (_animatingButtonIndex < 0)
					{
						_stockButtons[i].StartUpdateAnimation();
						if (_stockButtons[i]._pIsScaling)
						{
							_animatingButtonIndex = i;
						}
					}
					if (_animatingButtonIndex == i && !_stockButtons[i]._pIsScaling)
					{
						_animatingButtonIndex = -1;
					}
				}
				// Every non-null button is updated, whether it is active or not.
				_stockButtons[i].Update();
			}
		}
	}

	/// <summary>
	/// Returns the first button showing the id, or null.
	/// </summary>
	public TroopStockButton FindTroopStockButton(string id)
	{
		for (int i = 0; i < _stockButtons.Length; i++)
		{
			if (!(_stockButtons[i] == null) && _stockButtons[i]._troopIdShown == id)
			{
				return _stockButtons[i];
			}
		}
		return null;
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		// Buttons are configured before RefreshBar so the refresh sees the new troop ids.
		setButtons(TroopManager.Instance.getAllTroopNames(true));
		RefreshBar();
	}

	public void OnTroopPressed(string troopId)
	{
		if (!(Facades<FlowFacade>.Instance == null))
		{
			// Presses at any other location are ignored.
			switch (Facades<FlowFacade>.Instance.CurrentLocation)
			{
			case "FrontEndFlow.BattleFlow.BattleModeHUD":
				onTroopPressedInBattle(troopId);
				break;
			case "FrontEndFlow.BaseBuilding":
				onTroopPressedInTownbuilding(troopId);
				break;
			}
		}
	}

	public void RefreshBar()
	{
		if (_stockButtons == null || _stockButtons.Length == 0)
		{
			return;
		}
		int activeCount = 0;
		for (int i = 0; i < _stockButtons.Length; i++)
		{
			if (!(_stockButtons[i] == null))
			{
				_stockButtons[i].RefreshButton();
				if (_stockButtons[i].gameObject.activeInHierarchy)
				{
					activeCount++;
				}
			}
		}
		// Measurement runs once, while _buttonHeight is -1, and needs the first two buttons. The
		// gap is their y distance minus one button height; the height is the sprite height times
		// this object's y scale.
		if (_buttonHeight == -1f && _stockButtons.Length >= 2 && _stockButtons[0] != null && _stockButtons[1] != null)
		{
			_buttonGap = _stockButtons[1].gameObject.transform.position.y - _stockButtons[0].gameObject.transform.position.y;
			UISprite sprite = _stockButtons[0].GetComponent<UISprite>();
			if (sprite != null)
			{
				_buttonHeight = sprite.height * base.transform.localScale.y;
			}
			_buttonGap -= _buttonHeight;
		}
		// Total local height is padding at both ends plus n heights and n-1 gaps, divided by scale
		// and floored. Height 0.5, gap 0.25, padding 0.25, scale 0.5 and three active buttons give
		// (0.5 + 1.5 + 0.5) / 0.5 = 5.
		_totalHeight = Mathf.FloorToInt((_buttonGap * (activeCount - 1) + _buttonHeight * activeCount + _endPadding * 2f) / base.transform.localScale.y);
		if (_overlayBackground != null)
		{
			_overlayBackground.height = _totalHeight;
		}
		// Buttons stack upwards from the bottom edge plus padding. With the numbers above, the
		// bottom edge is 1.25 below centre, so the buttons sit 1 below, 0.25 below and 0.5 above
		// centre.
		float startY = base.transform.position.y - _totalHeight * base.transform.localScale.y * 0.5f + _endPadding;
		int slot = 0;
		for (int j = 0; j < _stockButtons.Length; j++)
		{
			if (!(_stockButtons[j] == null) && _stockButtons[j].gameObject.activeInHierarchy)
			{
				Vector3 position = _stockButtons[j].gameObject.transform.position;
				position.y = startY + _buttonHeight * slot + _buttonGap * slot;
				_stockButtons[j].gameObject.transform.position = position;
				slot++;
			}
		}
	}

	/// <summary>
	/// Applies to every button showing the troop, not just the first.
	/// </summary>
	public void changeHighlightOnButton(string troopId, bool doHighlight)
	{
		if (_stockButtons == null || _stockButtons.Length == 0)
		{
			return;
		}
		for (int i = 0; i < _stockButtons.Length; i++)
		{
			if (!(_stockButtons[i] == null) && _stockButtons[i]._troopIdShown == troopId)
			{
				_stockButtons[i].changeHighlight(doHighlight);
			}
		}
	}

	private void onLocationChangeComplete()
	{
		// Only while visible: the panel gets depth 20 while the train-troops overlay is the
		// current location and depth 1 elsewhere.
		if (_isVisible)
		{
			if (Facades<FlowFacade>.Instance.CurrentLocation == "FrontEndFlow.TrainTroopsOverlay")
			{
				_panel.depth = 20;
			}
			else
			{
				_panel.depth = 1;
			}
		}
	}

	private void setButtons(string[] troopIdsToShow)
	{
		if (_stockButtons == null || _stockButtons.Length == 0)
		{
			return;
		}
		for (int i = 0; i < _stockButtons.Length; i++)
		{
			// Button i gets id i; buttons past the end of the id list are left as they were.
			if (!(_stockButtons[i] == null) && troopIdsToShow.Length > i)
			{
				_stockButtons[i].configureButton(troopIdsToShow[i]);
			}
		}
	}

	private void onTroopPressedInTownbuilding(string troopId)
	{
		TroopData troop = TroopManager.Instance.getTroop(troopId);
		// Only troops still in training react, opening the finish-training overlay, which reads
		// its troop from a static field set first.
		if (troop._pIsTraining)
		{
			FinishTrainingOverlay.TROOP_ID = troop._name;
			navigate("FinishTraining", false);
		}
	}

	private void onTroopPressedInBattle(string troopId)
	{
	}
}
