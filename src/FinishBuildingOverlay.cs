using UnityEngine;

using GameDefines;
using GameDatabase.DataModel;	// Needed to allow us to find buildings in the building list using the new BuildingData structure, which will have a 'level' field.

/// <summary>
/// Script for the overlay that ask users to pay for speed up upgrade time.
/// </summary>
public class FinishBuildingOverlay : ProjectScreenBase
{
	private const string GEM_INSERT = "[X]";
	private const string BUILDING_NAME = "[BUILDING_NAME]";
	private static string NOT_SET = "NotSet";
	
	public static string BUILDING_ID = NOT_SET;
	
	private static FinishBuildingOverlay _instance = null;
	public static FinishBuildingOverlay Instance
	{
		get
		{
			return _instance;
		}
	}

	public UILabel _bodyText;
	public UILabel _buttonText;
	public UILabel _timeText;
	public UISprite _buildingImage;

	public UIButton _backButton;
	public UIButton _gemsButton;
	public UIWidget _gemsButtonWidget;

	private int _gemCost = 0;
	private BuildingData _buildingData = null;

	private string _baseBodyText = NOT_SET;
	private string _baseButtonText = NOT_SET;

	//################################################################
	#region Init and updates
	//################################################################

	void Awake()
	{
		_instance = this;
	}

	public override void PollUpdate()
	{
		setText();
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		setText();

		bool isGemButtonUsable = Unibiller.Initialised && ExternalMessageHandler.Instance._pIsOnline;
		// The button stays usable with too few gems whenever billing is initialised and the player
		// is online, so the shortfall path in OnPayPressed can send them to buy more.
		_gemsButton.isEnabled = isGemButtonUsable || GlobalDefines.Gems._displayValue >= _gemCost;
	}
	
	//////////////////////////////////////////////////////////////////
	#endregion

	//################################################################
	#region Button presses
	//////////////////////////////////////////////////////////////////

	/// <summary>
	/// OnPress delegate for _payButton.
	/// </summary>
	public void OnPayPressed()
	{
		ProjectScreenBase.SoundGUIPress();

		BuildingData.BuildingLevel buildingLevel = _buildingData.getNextLevel();

		// Attempt to 'remove' the gems, and if that succeeds (it will check for us) then continue with the upgrade.
		if(buildingLevel != null
		&& GlobalDefines.Gems.SubtractFromCurrency( _gemCost ))
		{
			// Upgrade Label of topbar
			ResourcesOverlay.Instance.RefreshCurrencies();

			// BUILDING_ID is reset to NOT_SET right after this, so a second press in the same
			// visit does not upgrade again.
			if(FinishBuildingOverlay.BUILDING_ID != NOT_SET)
			{
				BuildingManager.Instance.InstantlyUpgradeBuilding(_buildingData);
			}
			
			FinishBuildingOverlay.BUILDING_ID = FinishBuildingOverlay.NOT_SET;
			
			BaseBuilding.Instance.suspendRaycast();
			OnBackPressed();
		}
		else
		{
			// Only offer the gem shop once billing is initialised and the tutorial is done, so it
			// cannot interrupt the tutorial flow.
			if(Unibiller.Initialised && TutorialManager.Instance._pIsTutorialCompleted)
			{
				navigate("NotEnoughGems", false);
			}
		}
	}
	
	/// <summary>
	/// In ProjectScreenBase override, jump to holding screen.
	/// </summary>
	override public void OnBackPressed()
	{
		// Clearing _buildingData makes the next setText look the building up again from
		// BUILDING_ID.
		_buildingData = null;
		
		ProjectScreenBase.SoundGUIBack();

		BaseBuilding.Instance.suspendRaycast();

		navigate("BaseBuilding", false);
	}

	public void setEnabled(bool doAllowEnabled)
	{
		_backButton.isEnabled = doAllowEnabled;
		_gemsButton.isEnabled = doAllowEnabled;
	}

	//////////////////////////////////////////////////////////////////
	#endregion

	//################################################################
	#region Private Methods
	//////////////////////////////////////////////////////////////////

	/// <summary>
	/// Set the text for the overlay.
	/// </summary>
	private void setText()
	{
		// Once the upgrade has finished, this overlay has nothing left to sell. OnBackPressed
		// nulls _buildingData, so return at once rather than use it below.
		if (_buildingData != null && !_buildingData._pIsUpgrading)
		{
			// The building might have become un-blocked on this screen, so go back
			PersonalLogs.BobLog("Building not upgrading. Going back.");
			OnBackPressed();
			return;
		}
		// NOT_SET marks the localised templates as not yet fetched, so each string is looked up
		// only once.
		if (_baseBodyText == NOT_SET)
		{
			_baseBodyText = LocalisationFacade.Instance.GetString("FinishBuilding.FastBuildBody");
		}
		if (_baseButtonText == NOT_SET)
		{
			_baseButtonText = LocalisationFacade.Instance.GetString("Generic.xGems");
		}

		if (_buildingData == null)
		{
			_buildingData = BuildingManager.Instance.getBuilding(BUILDING_ID);
		}

		// If still null then stop working to avoid exceptions.
		if (_buildingData == null)
		{
			return;
		}

		//Calculate first so we know the gem cost
		calculateGemCost();
		
		string localisedName = LocalisationFacade.Instance.GetString("BuildingNames." + _buildingData._name);

		// The building sprite is expected to be named exactly like the building id.
		_buildingImage.spriteName = FinishBuildingOverlay.BUILDING_ID;

		// Fills both placeholders in the template, e.g. "[BUILDING_NAME]" becomes the localised
		// name and "[X]" becomes the gem cost.
		_bodyText.text = (_baseBodyText.Replace(BUILDING_NAME, localisedName)).Replace(GEM_INSERT, _gemCost.ToString());
	
		_buttonText.text = _gemCost.ToString();
		_buttonText.color = GlobalDefines.Gems._displayValue >= _gemCost ? GlobalDefines.COLOR_NORMAL : GlobalDefines.COLOR_ERROR;

		_timeText.text = TimeManager.FormatTime((int) TimeManager.Instance.GetSecondsRemaining(_buildingData._name), false, true, false);
	}

	/// <summary>
	/// Calculates the gem cost for the current upgrade, and stores it in _gemCost
	/// </summary>
	private void calculateGemCost()
	{
		// Runs every poll, so the cost drops as the upgrade progresses. When there is no next
		// level or progress is negative, _gemCost keeps its previous value.
		BuildingData.BuildingLevel buildingLevel = _buildingData.getNextLevel();
		float percentageTimeRemaining = TimeManager.Instance.GetDecimalProgress(_buildingData._name);

		// Check to see if a new level exists
		if(buildingLevel != null
		&& percentageTimeRemaining >= 0)
		{
			// Calculate total cost of this upgrade.
			int totalCost = buildingLevel._levelCost._denariiCost + buildingLevel._levelCost._foodCost + buildingLevel._levelCost._woodCost;

			// Calculate the cost value base on the total cost. We use 10% of total to define a value of one gem.
			float totalGemValue = totalCost / 10.0f;

			// The total gem cost is the gem cost times the percentageTimeRemaining. Rounding it up ensures that there is a minimum cost to finish the upgrade. Then we clamp.
			_gemCost = Mathf.Clamp( Mathf.CeilToInt(totalGemValue * (1.0f - percentageTimeRemaining) ), 0, 100 );
		}
	}

	#endregion
	//##### End Private Methods ######################################
}
