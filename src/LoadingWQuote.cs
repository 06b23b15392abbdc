using UnityEngine;

using System.Collections.Generic;

public class LoadingWQuote : ProjectScreenBase
{
	// We load the localised actions when this screen awakes, and this defines the path for it.
	private const string ACTION_PATH = "Loading.Action_{0}";
	// The maximum number of possible actions, hardcoded in the csv file.
	private const int MAX_ACTIONS = 10;
	// The number of actions we will display per load. This NEEDS to be less or equal to MAX_ACTIONS, but higher than 0.
	private const int NUM_ACTIONS = 3;
	// The time, in real seconds, for how long we display each action. meaning the total time to load a quote/tip is _allActions.Count * ACTION_TIME.
	private const float ACTION_TIME = 1f;

	public static bool DO_PAUSE_LOADING = false;

	public UILabel _actionLabel;
	public UILabel _quoteLabel;
	public UILabel _quoteTitleLabel;
	public UIButton _continueButton;
	
	public UISprite _loadingImagePanel;
	
	public UITexture _loadingTipTexture;
	public UITexture _fullBookPromo;
	
	public UITexture _tipsUnitPanel;
	public UISprite _tipsUnitPanelUnit;
	public UILabel _tipsUnitPanelAttack;
	public UILabel _tipsUnitPanelHealth;
	public UILabel _tipsUnitPanelAttackShadow;
	public UILabel _tipsUnitPanelHealthShadow;

	private List<string> _allActions = new List<string>();

	// Track how many times this has been shown.
	private int _counter = 0;
	// The index of the action in its collection that we should show next.
	private int _actionIndex = 0;

	// Used to track when we should update the _actionLabel label.
	private float _lastAction = 0;

	private LoadingInitialisationPauser _pauser;

	/// <summary>
	/// Ensure the _actionLabel holds the actions in this way to simplify updating them
	/// </summary>
	private void Awake()
	{
		for (int i = 0; i < MAX_ACTIONS; i++)
		{
			// Keys are zero-padded to two digits, e.g. "Loading.Action_03", matching MAX_ACTIONS
			// entries.
			_allActions.Add( LocalisationFacade.Instance.GetString(string.Format(ACTION_PATH, i.ToString("d2"))) );
		}
	}

	/// <summary>
	/// Update this loading screen.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (InitialisationFacade.Instance._pIsComplete)
			OnLoadCompleted();

		updateActionLabel();
	}

	/// <summary>
	/// If we have been one while displaying this screen, we should show a new action string.
	/// </summary>
	private void updateActionLabel()
	{
		if ((RealTime.time - _lastAction) < ACTION_TIME)
		{
			return;
		}

		_lastAction = RealTime.time;
		_actionLabel.text = _allActions[_actionIndex];

		_actionIndex ++;
		// The index wraps at MAX_ACTIONS, so _allActions must hold at least that many entries, as
		// Awake ensures.
		if(_actionIndex >= MAX_ACTIONS)
		{
			_actionIndex = 0;
		}

	}

	#region Methods
	
	/// <summary>
	/// Overloaded OnShowScreen method of ProjectScreenBase
	/// </summary>
	protected override void OnShowScreen()
	{
		_counter = 0;
		base.OnShowScreen();

		// The first change comes a full ACTION_TIME after showing, not immediately.
		_lastAction = RealTime.time;
		
		// This is a Fisher-Yates shuffle. Each slot swaps with a random slot from i onward, giving
		// a fresh order on every show.
		for (int i = 0; i < _allActions.Count; i++)
		{
			string tempString = _allActions[i];
			int randomIndex = Random.Range(i, _allActions.Count);
			
			_allActions[i] = _allActions[randomIndex];
			_allActions[randomIndex] = tempString;
		}


		_actionLabel.gameObject.SetActive(true);
		_actionLabel.text = _allActions[0];

		// The pauser object outlives the scene load and stays until onContinuePressed removes it
		// from the initialisation queue.
		if(DO_PAUSE_LOADING)
		{
			GameObject pauserObject = new GameObject("InitilaisationPauser");
			DontDestroyOnLoad(pauserObject);
			_pauser = pauserObject.AddComponent<LoadingInitialisationPauser>();
		}

		_continueButton.gameObject.SetActive(false);

		// Tips and quotes are picked with roughly even odds. showTip itself falls back to a quote
		// when no tip is available.
		if (Random.value > 0.5f)
		{
			showTip();
		}
		else
		{
			showQuote();
		}
	}

	/// <summary>
	/// OnScreenExitComplete is called once the screen has transitioned off the screen.
	/// </summary>
	protected override void OnScreenExitComplete()
	{
		// Release the loaded tip texture.
		_loadingTipTexture.mainTexture = null;
	}
	
	/// <summary>
	/// Shows a random loading tip, in english as of right now. If none is avalible, showQuote is called.
	/// </summary>
	private void showTip()
	{
		// Request the next tips text
		TipsManager.TipEntry nextTip = TipsManager.Instance.requestNextTip();

		// If nextTip returned nothing, show a quote instead.
		if(nextTip == null)
		{
			showQuote();
			return;
		}

		// Hide quote
		_loadingImagePanel.gameObject.SetActive(false);
		
		if(string.IsNullOrEmpty(nextTip.localisedTitleText))
		{
			_quoteTitleLabel.gameObject.SetActive(false);
		}
		else
		{
			_quoteTitleLabel.gameObject.SetActive(true);
			_quoteTitleLabel.text = "[b]" + nextTip.localisedTitleText + "[/b]";
		}

		// Load in the image, if any
		if(string.IsNullOrEmpty(nextTip.imageResourceName))
		{
			_loadingTipTexture.gameObject.SetActive(false);
			_fullBookPromo.gameObject.SetActive(false);
		}
		else if(nextTip.imageResourceName != "WelraliaBook")
		{
			_fullBookPromo.gameObject.SetActive(false);
			
			_loadingTipTexture.gameObject.SetActive(true);
			
			// Resources.Load returns null for a missing name, and the width read below would then
			// throw.
			Texture2D imageToLoad = (Texture2D) Resources.Load( nextTip.imageResourceName );
			
			_loadingTipTexture.mainTexture = imageToLoad;
			_loadingTipTexture.SetDimensions(imageToLoad.width, imageToLoad.height);
		}
		else
		{
			_loadingTipTexture.gameObject.SetActive(false);
			_fullBookPromo.gameObject.SetActive(true);
		}

		// If this tip should show a unit model, load in the correct stats and activate it.
		if(string.IsNullOrEmpty(nextTip.unitIdToShow))
		{
			_tipsUnitPanel.gameObject.SetActive(false);
		}
		else
		{
			_tipsUnitPanel.gameObject.SetActive(true);

			TroopData unitData = TroopManager.Instance.getTroop( nextTip.unitIdToShow );

			// If the troop wasn't found, show a quote instead.
			if(unitData == null)
			{
				// showQuote hides the unit panel again, so a half-filled tip is never left
				// visible.
				showQuote();
				return;
			}
			
			_tipsUnitPanelUnit.spriteName = unitData._name;
			_tipsUnitPanelAttack.text = unitData._combatStats._attack.ToString();
			_tipsUnitPanelAttackShadow.text = _tipsUnitPanelAttack.text;
			_tipsUnitPanelHealth.text = unitData._combatStats._hitPoints.ToString();
			_tipsUnitPanelHealthShadow.text = _tipsUnitPanelHealth.text;
		}
		
		_quoteLabel.text = nextTip.localisedText;
	}
	
	/// <summary>
	/// Shows the next quote provided by the QuoteManager.
	/// </summary>
	private void showQuote()
	{
		// Show quote image and label
		_loadingImagePanel.gameObject.SetActive(true);

		// Hide the tip image
		_loadingTipTexture.gameObject.SetActive(false);
		_fullBookPromo.gameObject.SetActive(false);
		_tipsUnitPanel.gameObject.SetActive(false);

		_quoteTitleLabel.gameObject.SetActive(false);

		_quoteLabel.text = QuoteManager.Instance.requestNextQuote();
	}

	/// <summary>
	/// Load has Completed
	/// </summary>
	private void OnLoadCompleted()
	{
		_continueButton.gameObject.SetActive(true);
		_actionLabel.gameObject.SetActive(false);
	}

	public void onContinuePressed()
	{
		// Only meaningful when loading was paused. Otherwise there is no pauser to release.
		if(_pauser == null)
		{
			return;
		}

		InitialisationFacade.Instance.removeFromQueue(_pauser);

		Destroy(_pauser.gameObject);

		DO_PAUSE_LOADING = false;
	}
	#endregion
}
