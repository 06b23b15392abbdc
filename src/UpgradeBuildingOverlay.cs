/*
 * Drives the screen where the player confirms building or upgrading the building named by the
 * static BUILDING_ID. OnShowScreen resolves that id to BuildingData, fills the title and the
 * preview of what the next level brings, and sets the upgrade button; PollUpdate rechecks
 * availability while the screen is shown. OnUpgradePressed either routes to NotEnoughResources or
 * deducts denarii, wood and food, starts the upgrade and leaves through OnBackPressed, which
 * resets BUILDING_ID and the cached data. setUpgradeEffects chooses the preview by building name
 * and level, using setUpTroopCap for troop capacity comparisons.
 */
using UnityEngine;
using System.Collections.Generic;

using GameDatabase;
using GameDatabase.Enums;
using GameDatabase.DataModel;	// Needed to allow us to find buildings in the building list using the new BuildingData structure, which will have a 'level' field.
using GameDefines;

/// <summary>
/// Upgrade building overlay.
/// </summary>
public class UpgradeBuildingOverlay :  ProjectScreenBase
{
	private const string TITLE_NODE = "BuildingUpgrade.Title";
	private const string TITLE_NODE_BUILD = "BuildingUpgrade.TitleBuild";
	/// <summary>
	/// Placeholder in the localised title that is replaced by the building's localised name.
	/// </summary>
	private const string BUILDING_NAME_KEY = "[BUILDING_NAME]";
	
	/// <summary>
	/// Sentinel meaning no building has been chosen.
	/// </summary>
	private static string NOT_SET = "NotSet";
	
	/// <summary>
	/// Read when the screen is shown; OnBackPressed resets it to NOT_SET so a stale id is not
	/// reused on the next visit.
	/// </summary>
	public static string BUILDING_ID = NOT_SET;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	private static UpgradeBuildingOverlay _instance = null;
	public static UpgradeBuildingOverlay Instance
	{
		get 
		{
			return _instance;
		}
	}

	public BuildingButton _buildingButton;
	public UISprite _buildingImage;
	public UIWidget _upgradeButtonwidget;
	public ThumbsButton _upgradeButton;
	public UILabel _titleLabel;
	public UILabel _titleLabelShadow;

	public UIButton _backButton;
    /// <summary>
    /// setUpgradeEffects writes index 0 and, for Barracks at level 0 and for UnitEnhancer, index 1,
    /// so those cases need at least two entries.
    /// </summary>
    public UpgradeUnlocks[] _upgradeEffects;
    public UIWidget _upgradeEffectsBackground;

	// Building
	private BuildingData _data = null;
	
	// Control flag
	private bool _canUpgrade = false;

	void Awake()
	{
		_instance = this;
	}
	
	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Each poll re-evaluates availability, so the button follows another upgrade finishing or
	/// requirements becoming met.
	/// </summary>
	override public void PollUpdate()
	{
		checkUpgradeAvalible();
	}
	
	override protected void OnShowScreen()
	{
		base.OnShowScreen();

		// With no chosen building the button is disabled and the rest of the setup is skipped, so
		// title and effect slots keep what they last showed.
		if(BUILDING_ID == NOT_SET)
		{
			_upgradeButton.setEnabled(false);
			_canUpgrade = false;
			return;
		}

		// Init building data
		_data = BuildingManager.Instance.getBuilding( BUILDING_ID );

		// An id the BuildingManager doesn't know is treated like an unset id.
		if(_data == null)
		{
			_upgradeButton.setEnabled(false);
			_canUpgrade = false;
			return;
		}

		// Configure Images
		_buildingButton.configureButton(BUILDING_ID);

		setUpgradeEffects();
		
		string upgradeLabel = string.Empty;
		
		// Level 0 selects the build wording; any higher level selects the upgrade wording.
		if( _data._buildingLevel == 0 )
		{
			upgradeLabel = LocalisationFacade.Instance.GetString(TITLE_NODE_BUILD);
		}
		else
		{
			upgradeLabel = LocalisationFacade.Instance.GetString(TITLE_NODE);
		}
		
		// An empty localisation result falls back to the plain localised building name.
		if( string.IsNullOrEmpty(upgradeLabel) )
		{
			_titleLabel.text = _data._pLocalisedName;
		}
		else
		{
			_titleLabel.text = upgradeLabel.Replace(BUILDING_NAME_KEY, _data._pLocalisedName);
		}
		
		// The shadow label is optional and only mirrors the main title.
		if(_titleLabelShadow != null)
		{
			_titleLabelShadow.text = _titleLabel.text;
		}
		
		// Runs after _data is set so the button reflects current criteria; the early returns above
		// disable it directly instead.
		checkUpgradeAvalible();
	}
	
	/// <summary>
	/// Prompt a confirmation menu asking if you want to upgrade _buildingToUpgrade
	/// </summary>
	public void OnUpgradePressed()
	{
		// _data is null when the screen was shown without a valid building, or after OnBackPressed
		// cleared it.
		if(_data == null)
		{
			PersonalLogs.BobLog("Unable to find building [" + BUILDING_ID + "]");
			return;
		}

		// Affordability is checked before anything is deducted; NotEnoughResources is told which
		// building through its own static BUILDING_ID.
		if( _data._pCanPlayerAffordUpgrade == false )
		{
			// Not enough resources for the upgrade
			NotEnoughResourcesOverlay.BUILDING_ID = _data._name;
			navigate("NotEnoughResources", false);
			return;
		}

		BuildingData.BuildingLevel nextBuildingLevel = _data.getNextLevel();

		// The deductions short-circuit: wood is only taken if the denarii deduction returned true,
		// and food only if the wood one did.
		if(GlobalDefines.Denarii.SubtractFromCurrency( nextBuildingLevel._levelCost._denariiCost )
		&& GlobalDefines.Wood.SubtractFromCurrency( nextBuildingLevel._levelCost._woodCost )
		&& GlobalDefines.Food.SubtractFromCurrency( nextBuildingLevel._levelCost._foodCost ) )
		{
			// Upgrade Label of topbar
			ResourcesOverlay.Instance.RefreshCurrencies();
			
			Dictionary<string, string> buildingExtraData = new Dictionary<string, string>();
			// Logs the level being reached, e.g. a level 2 building logs Level 3.
			buildingExtraData.Add("Level", (_data._buildingLevel+1).ToString());
			
			Facades<TrackingFacade>.Instance.LogParameterMetric("Building: " + _data._name, buildingExtraData);

			// The upgrade starts only after the currency is taken, then the base view is
			// refreshed.
			BuildingManager.Instance.StartUpgrade(_data);
			BaseBuilding.Instance.refreshVisuals();
			
			// Leaving here also clears BUILDING_ID and _data.
			OnBackPressed();
		}
		else
		{
			// Reached when any of the three deductions returns false.
			PersonalLogs.BobLog("Player unable to afford upgrade.");
		}
	}

	/// <summary>
	/// Jump back to holding screen
	/// </summary>
	override public void OnBackPressed()
	{
		// Clearing both means a later OnShowScreen without a new id disables the upgrade button.
		BUILDING_ID = NOT_SET;
		_data = null;

		ProjectScreenBase.SoundGUIBack();

		navigate("BaseBuilding", false);
	}

	/// <summary>
	/// Enabling all buttons still leaves the upgrade button off unless the last availability check
	/// allowed it.
	/// </summary>
	public void setEnabledForAllButtons(bool isEnabled)
	{
		_upgradeButton.setEnabled(isEnabled && _canUpgrade);
		_backButton.isEnabled = isEnabled;
	}

	/// <summary>
	/// Upgrading is allowed only when no building upgrade is in progress (an empty name) and the
	/// chosen building meets its next-level requirements.
	/// </summary>
	private void checkUpgradeAvalible()
	{
		// Polls can run before the button is assigned.
		if(_upgradeButton == null)
		{
			return;
		}
		
		// Check our criteria
		bool doAllowUpgrade = string.IsNullOrEmpty(BuildingManager.Instance.getNameOfBuildingUpgradeInProgress())
					&& _data != null && _data._pHaveBuildingRequirementsForNextLevelBeenMet;

		// If this has changed then change the button
		if(doAllowUpgrade != _upgradeButton._pIsEnabled)
		{
			// Only changed when the result differs from the button state; if
			// setEnabledForAllButtons has disabled the button, the next poll with the criteria met
			// turns it back on.
			_upgradeButton.setEnabled( doAllowUpgrade );
			_canUpgrade = doAllowUpgrade;
		}
	}

    private void setUpgradeEffects()
    {
        if (_data == null)
        {
            return;
        }
        // currentLevel feeds the before-and-after comparisons for storage and resource buildings.
        BuildingData.BuildingLevel currentLevel = _data.getLevel();
        BuildingData.BuildingLevel nextLevel = _data.getNextLevel();

        // Every slot is hidden first so effects from a previously shown building don't linger; the
        // cases below write only the slots they need.
        for (int i = 0; i < _upgradeEffects.Length; i++)
        {
            _upgradeEffects[i].gameObject.SetActive(false);
        }

        // No next level means the building is maxed, and all slots stay hidden.
        if (nextLevel == null)
        {
            // Maxed
            return;
        }

        // The preview depends on building name and current level, showing what reaching level+1
        // brings; names or levels not listed show nothing.
        switch (_data._name)
        {
            case "TownHall":
                // The level is cast to UnitLevel to match its named members, e.g. a TownHall at
                // level ONE previews the OfficersHouse.
                switch ((UnitLevel)_data._buildingLevel)
                {
                    // Marcus Macro Level 1
                    // OfficersHouse
                    case UnitLevel.ONE:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._officersHouseBuildingIcon, BuildingManager.Instance.getLocalBuildingName("OfficersHouse"));
                        break;
                    // Marcus Macro Level 2
                    // Wood
                    case UnitLevel.TWO:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._woodBuildingIcon, BuildingManager.Instance.getLocalBuildingName("Wood"));
                        break;
                    // Marcus Macro Level 3
                    // Storage
                    case UnitLevel.THREE:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._warehouseBuildingIcon, BuildingManager.Instance.getLocalBuildingName("Warehouse"));
                        break;
                    // Marcus Macro Level 4
                    // Unit Enhancer
                    case UnitLevel.FOUR:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._unitEnhancerBuildingIcon, BuildingManager.Instance.getLocalBuildingName("UnitEnhancer"));
                        break;
                }
                break;
            case "Barracks":
                switch ((UnitLevel)_data._buildingLevel)
                {
                    // Level 0
                    case UnitLevel.ZERO:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._legionaryTroopIcon, TroopManager.Instance.getLocalisedTroopName("LEGIONARY"));
                        _upgradeEffects[1].setUpgradeIconAndText(IconManager.Instance._veliteTroopIcon, TroopManager.Instance.getLocalisedTroopName("VELITES"));
                        break;
                    // Level 1
                    case UnitLevel.ONE:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._auxiliaryTroopIcon, TroopManager.Instance.getLocalisedTroopName("AUXILIARY"));
                        break;
                    // Level 2
                    case UnitLevel.TWO:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._burningPigsTroopIcon, TroopManager.Instance.getLocalisedTroopName("BURNING_PIGS"));
                        break;
                    // Level 3
                    case UnitLevel.THREE:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._pilumThrowerTroopIcon, TroopManager.Instance.getLocalisedTroopName("PILUM_THROWER"));
                        break;
                    // Level 4
                    case UnitLevel.FOUR:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._praetorianTroopIcon, TroopManager.Instance.getLocalisedTroopName("PRAETORIAN"));
                        break;
                }
                break;
            case "OfficersHouse":
                switch ((UnitLevel)_data._buildingLevel)
                {
                    case UnitLevel.ZERO:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._catoSpecialAbility_1, LocalisationFacade.Instance.GetString("BuildingUpgrade.CatoSpecial1"));
                        break;
                    case UnitLevel.ONE:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._macroSpecialAbility_2, LocalisationFacade.Instance.GetString("BuildingUpgrade.MacroSpecial2"));
                        break;
                    case UnitLevel.TWO:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._catoSpecialAbility_2, LocalisationFacade.Instance.GetString("BuildingUpgrade.CatoSpecial2"));
                        break;
                    case UnitLevel.THREE:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._macroSpecialAbility_3, LocalisationFacade.Instance.GetString("BuildingUpgrade.MacroSpecial3"));
                        break;
                    case UnitLevel.FOUR:
                        _upgradeEffects[0].setUpgradeIconAndText(IconManager.Instance._catoSpecialAbility_3, LocalisationFacade.Instance.GetString("BuildingUpgrade.CatoSpecial3"));
                        break;
                }
                break;
            case "UnitEnhancer":
                setUpTroopCap(TroopData.eTroopDisplayStatus.ARTILLERY);

                TroopData ballista = TroopManager.Instance.getTroop("BALLISTA");
                TroopData onager = TroopManager.Instance.getTroop("ONAGER");

                // A siege unit is previewed only if its first building requirement equals the
                // level being reached; e.g. at level 2 a ballista needing level 3 appears, and the
                // ballista wins if both match.
                if (ballista != null && ballista._buildingRequirements[0]._buildingLevelNeeded == _data._buildingLevel + 1)
                {
                    _upgradeEffects[1].setUpgradeIconAndText(IconManager.Instance._ballistaTroopIcon, TroopManager.Instance.getLocalisedTroopName("BALLISTA"));
                }
                else if (onager != null && onager._buildingRequirements[0]._buildingLevelNeeded == _data._buildingLevel + 1)
                {
                    _upgradeEffects[1].setUpgradeIconAndText(IconManager.Instance._onagerTroopIcon, TroopManager.Instance.getLocalisedTroopName("ONAGER"));
                }
                break;
            case "Warehouse":
                // Only denarii storage is compared between the current and next level.
                _upgradeEffects[0].setComparisonIconAndText(currentLevel._storageCap._denariiStorage, nextLevel._storageCap._denariiStorage, IconManager.Instance._warehouseBuildingIcon, LocalisationFacade.Instance.GetString("BuildingUpgrade.MaxStorage"));
                break;
            case "RallyPoint":
                setUpTroopCap(TroopData.eTroopDisplayStatus.STANDARD);
                break;
            // Resource Generation
            case "Denarii":
                // Resource buildings compare per-minute output between the current and next level.
                _upgradeEffects[0].setComparisonIconAndText(currentLevel._resourceGeneration._denariiPerMin, nextLevel._resourceGeneration._denariiPerMin, IconManager.Instance._denariiIcon, LocalisationFacade.Instance.GetString("BuildingUpgrade.DenariiProduction"));
                break;
            case "Food":
                _upgradeEffects[0].setComparisonIconAndText(currentLevel._resourceGeneration._foodPerMin, nextLevel._resourceGeneration._foodPerMin, IconManager.Instance._foodIcon, LocalisationFacade.Instance.GetString("BuildingUpgrade.FoodProduction"));
                break;
            case "Wood":
                _upgradeEffects[0].setComparisonIconAndText(currentLevel._resourceGeneration._woodPerMin, nextLevel._resourceGeneration._woodPerMin, IconManager.Instance._woodIcon, LocalisationFacade.Instance.GetString("BuildingUpgrade.WoodProduction"));
                break;
        }
    }

    /// <summary>
    /// Finds the capacity table for troopType, then for the current and next level takes the
    /// capacity of the last entry whose first requirement is within reach.
    /// </summary>
    private void setUpTroopCap(TroopData.eTroopDisplayStatus troopType)
    {
        // Stays null if no table matches troopType.
        TroopManager.TroopCapacity troopCapacity = null;
        for (int i = 0; i < TroopManager.Instance._troopCaps.Length; i++)
        {
            if (TroopManager.Instance._troopCaps[i]._troopType != troopType)
            {
                continue;
            }
            troopCapacity = TroopManager.Instance._troopCaps[i];
            break;
        }

        // Stays 0 if no entry's requirement is met.
        int currentTroops = 0;

        // The last qualifying entry in array order wins; e.g. requirements 1, 3, 5 with capacities
        // 10, 20, 30 give 20 at level 3 and still 20 for next level 4.
        for (int i = 0; i < troopCapacity._levels.Length; i++)
        {
            if (troopCapacity._levels[i]._requirements[0]._buildingLevelNeeded > _data._buildingLevel)
            {
                continue;
            }
            currentTroops = troopCapacity._levels[i]._capacity;
        }

        int nextTroops = 0;

        for (int i = 0; i < troopCapacity._levels.Length; i++)
        {
            if (troopCapacity._levels[i]._requirements[0]._buildingLevelNeeded > _data._buildingLevel + 1)
            {
                continue;
            }
            nextTroops = troopCapacity._levels[i]._capacity;
        }

        // STANDARD uses the troop title and icon; any other type uses the artillery ones.
        string title = troopType == TroopData.eTroopDisplayStatus.STANDARD ? LocalisationFacade.Instance.GetString("BuildingUpgrade.MaxTroops") : LocalisationFacade.Instance.GetString("BuildingUpgrade.MaxArtillery");

        // Writes slot 0, so for UnitEnhancer the capacity comparison sits beside the siege unit
        // preview in slot 1.
        _upgradeEffects[0].setComparisonIconAndText(currentTroops, nextTroops, troopType == TroopData.eTroopDisplayStatus.STANDARD ? IconManager.Instance._numTroopsIcon : IconManager.Instance._numArtilleryIcon, title);
    }
}
