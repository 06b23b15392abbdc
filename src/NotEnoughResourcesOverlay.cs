/*
 * Overlay shown when the player lacks resources for a building upgrade or a troop. The static
 * BUILDING_ID or TROOP_ID selects which, and the building is checked first. Each poll recomputes
 * the shortfall per resource, converts it to gems, caps the combined conversion at 100 and adds
 * the troop's alternative gem cost. Paying charges the gems, takes what the player holds of each
 * resource, starts the upgrade or adds one troop, and leaves through OnBackPressed, which clears
 * both ids.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using GameDefines;

public class NotEnoughResourcesOverlay : ProjectScreenBase
{
    public UISprite _upgradeImage;

    public UILabel _gemsButtonLabel;

    public UILabel _baseCostDenariiLabel;
    public UILabel _baseCostFoodLabel;
    public UILabel _baseCostWoodLabel;
    public UILabel _baseCostTimeLabel;

    public UIWidget _extraDenarii;
    public UIWidget _extraFood;
    public UIWidget _extraWood;

    public UILabel _extraCostDenariiLabel;
    public UILabel _extraCostFoodLabel;
    public UILabel _extraCostWoodLabel;

    public UILabel _diffDenariiLabel;
    public UILabel _diffFoodLabel;
    public UILabel _diffWoodLabel;

    public UIButton _gemsButton;

    private BuildingData _buildingData;
    private TroopData _troopData;
    /// <summary>
    /// Gem total from the last setResources call; this is what OnGemsPressed charges.
    /// </summary>
    private ObscuredInt _gemsNeeded;

    private static string NOT_SET = "NotSet";
    ///<summary>Name of the building for which the construction/upgrade requirements apply</summary>
    public static string BUILDING_ID = NOT_SET;
    ///<summary>Name of the troop for which the requirements apply</summary>
    public static string TROOP_ID = NOT_SET;

    string baseString = NOT_SET;

    public override void PollUpdate()
    {
        refreshVisuals();
    }

    protected override void OnShowScreen()
    {
        base.OnShowScreen();
        Facades<FlowFacade>.Instance.ForgetCurrentLocation();//needed to avoid this screen being left behind when going to in game purchases
        if (BUILDING_ID == NOT_SET && TROOP_ID == NOT_SET)
        {
            // With neither id set there is nothing to show, and the cached data from earlier is
            // left as it was.
            return;
        }
        refreshVisuals();
    }

    public void OnGemsPressed()
    {
        SoundGUIPress();
        // A resolved building takes priority; otherwise the troop path runs, which does nothing if
        // no troop was resolved.
        if(_buildingData != null)
        {
            buyBuilding();
        }
        else
        {
            trainTroop();
        }
    }

    public override void OnBackPressed()
    {
        string returnScreen = "BackToBase";
        // An overlay opened for a troop returns to the training screen; otherwise it returns to
        // the base.
        if(TROOP_ID != NOT_SET)
        {
            returnScreen = "TrainTroops";
        }
        SoundGUIBack();
        // Both ids and the cached data are cleared, so the next opening starts fresh and the
        // not-set check in OnShowScreen applies.
        BUILDING_ID = NOT_SET;
        TROOP_ID = NOT_SET;
        _buildingData = null;
        _troopData = null;
        BaseBuilding.Instance.suspendRaycast();
        navigate( returnScreen );
    }

    private void refreshVisuals()
    {
        if(BUILDING_ID != NOT_SET)
        {
            configureForBuilding();
        }
        else
        {
            configureForTroop();
        }
    }

    private void configureForBuilding()
    {
        _upgradeImage.spriteName = BUILDING_ID;
        _buildingData = BuildingManager.Instance.getBuilding( BUILDING_ID );

        if( _buildingData == null )
        {
            return;
        }
        // Costs are those of the next level, which is the one being bought.
        BuildingData.BuildingLevel levelData = _buildingData.getNextLevel();
        setResources( levelData._levelCost._denariiCost, levelData._levelCost._foodCost, levelData._levelCost._woodCost, levelData._levelCost._upgradeSeconds, 0 );
    }

    private void configureForTroop()
    {
        _upgradeImage.spriteName = TROOP_ID;
        _troopData = TroopManager.Instance.getTroop( TROOP_ID );
        if(_troopData == null)
        {
            return;
        }
        setResources( _troopData._troopCost._denariiCost, _troopData._troopCost._foodCost, _troopData._troopCost._woodCost, _troopData._troopCost._trainingSeconds, _troopData._troopCost._alternativeGemCost );
    }

    private void buyBuilding()
    {
        if(_buildingData == null)
        {
            return;
        }

        BuildingData.BuildingLevel levelData = _buildingData.getNextLevel();

        if(!GlobalDefines.Gems.SubtractFromCurrency( _gemsNeeded ))
        {
            navigate( "NotEnoughGems" );
            return;
        }
        // Resources are deducted only after the gems succeed. Each deduction is capped at the
        // balance, so a resource the player was short of ends at zero, with the gems covering the
        // gap.
        deductFromCurrency( GlobalDefines.Denarii, levelData._levelCost._denariiCost );
        deductFromCurrency( GlobalDefines.Wood, levelData._levelCost._woodCost );
        deductFromCurrency( GlobalDefines.Food, levelData._levelCost._foodCost );

        BuildingManager.Instance.StartUpgrade( _buildingData );

        ResourcesOverlay.Instance.RefreshCurrencies();
        BaseBuilding.Instance.refreshVisuals();
        OnBackPressed();
    }

    private void trainTroop()
    {
        if(_troopData == null)
        {
            return;
        }

        if(!GlobalDefines.Gems.SubtractFromCurrency( _gemsNeeded ))
        {
            navigate( "NotEnoughGems" );
            return;
        }

        deductFromCurrency( GlobalDefines.Denarii, _troopData._troopCost._denariiCost );
        deductFromCurrency( GlobalDefines.Wood, _troopData._troopCost._woodCost );
        deductFromCurrency( GlobalDefines.Food, _troopData._troopCost._foodCost );

        // One troop is added at once rather than going through training.
        TroopManager.Instance.InstantlyAddTroop( _troopData, 1 );

        TroopStockOverlayFort.Instance.RefreshBar();
        ResourcesOverlay.Instance.RefreshCurrencies();
        BaseBuilding.Instance.refreshVisuals();

        OnBackPressed();
    }

    private void setResources( int denarii, int food, int wood, int seconds, int gemCost )
    {
        // Shortfall per resource, never negative.
        int denNeed = Mathf.Max( 0, denarii - GlobalDefines.Denarii._displayValue );
        int foodNeed = Mathf.Max( 0, food - GlobalDefines.Food._displayValue );
        int woodNeed = Mathf.Max( 0, wood - GlobalDefines.Wood._displayValue );

        // Ten resources convert to one gem, rounded up: a shortfall of 95 costs 10 gems.
        int denCost = Mathf.CeilToInt( denNeed / 10.0f );
        int foodCost = Mathf.CeilToInt( foodNeed / 10.0f );
        int woodCost = Mathf.CeilToInt( woodNeed / 10.0f );

        int maxCost = 100;

        int totalCost = denCost + foodCost + woodCost;
        // Above 100, the cap is split evenly among the resources with a nonzero cost, and the
        // remainder goes to the first of these in the order denarii, food, wood. With all three
        // short, that is 33 each plus 1, giving 34/33/33.
        if(totalCost > maxCost)
        {
            int sharedResources = 0;
            if(denCost > 0)
            {
                sharedResources++;
            }
            if(foodCost > 0)
            {
                sharedResources++;
            }
            if(woodCost > 0)
            {
                sharedResources++;
            }

            // sharedResources cannot be zero here, because a total above 100 needs at least one
            // nonzero cost.
            int sharedCost = maxCost/sharedResources;
            int remainder = maxCost - sharedCost * sharedResources;
            bool firstResource = false;
            if(denCost > 0)
            {
                denCost = sharedCost;
                if(!firstResource)
                {
                    denCost += remainder;
                    firstResource = true;
                }
            }
            if(foodCost > 0)
            {
                foodCost = sharedCost;
                if(!firstResource)
                {
                    foodCost += remainder;
                    firstResource = true;
                }
            }
            if(woodCost > 0)
            {
                woodCost = sharedCost;
                if(!firstResource)
                {
                    woodCost += remainder;
                    firstResource = true;
                }
            }
        }

        setResource( _baseCostDenariiLabel, _extraDenarii, _extraCostDenariiLabel, _diffDenariiLabel, GlobalDefines.Denarii._displayValue, denarii, denCost );
        setResource( _baseCostFoodLabel, _extraFood, _extraCostFoodLabel, _diffFoodLabel, GlobalDefines.Food._displayValue, food, foodCost );
        setResource( _baseCostWoodLabel, _extraWood, _extraCostWoodLabel, _diffWoodLabel, GlobalDefines.Wood._displayValue, wood, woodCost );

        _baseCostTimeLabel.text = TimeManager.FormatTime( seconds, true, false, true );
        // The troop's alternative gem cost is added on top of the capped conversion; buildings
        // pass 0.
        _gemsNeeded = Mathf.Clamp(denCost + foodCost + woodCost, 0, maxCost) + gemCost;
        _gemsButtonLabel.text = _gemsNeeded.ToString();
        // The button works when the biller is ready and online, so a shortage can lead to a
        // purchase, or when the player already holds enough gems; the label turns red when the
        // player is short.
        bool isUnibilOn = Unibiller.Initialised && ExternalMessageHandler.Instance._pIsOnline;
        _gemsButtonLabel.color = _gemsNeeded <= GlobalDefines.Gems._displayValue ? GlobalDefines.COLOR_NORMAL : GlobalDefines.COLOR_ERROR;
        _gemsButton.enabled = isUnibilOn || _gemsNeeded <= GlobalDefines.Gems._displayValue;
    }

    private void setResource( UILabel baseLabel, UIWidget extraResource, UILabel extraLabel, UILabel diffLabel, int currentResource, int requiredResource, int cost )
    {
        int shortfall = Mathf.Max( 0, requiredResource - currentResource );
        // A resource the target does not need has all four of its widgets hidden.
        if(requiredResource <= 0)
        {
            extraResource.gameObject.SetActive( false );
            baseLabel.gameObject.SetActive( false );
            extraLabel.gameObject.SetActive( false );
            diffLabel.gameObject.SetActive( false );
            return;
        }

        // Widgets are re-shown because an earlier target may have hidden them.
        if(!extraResource.gameObject.activeInHierarchy)
        {
            extraResource.gameObject.SetActive( true );
        }
        if(!baseLabel.gameObject.activeInHierarchy)
        {
            baseLabel.gameObject.SetActive( true );
        }
        if(!extraLabel.gameObject.activeInHierarchy)
        {
            extraLabel.gameObject.SetActive( true );
        }
        if(!diffLabel.gameObject.activeInHierarchy)
        {
            diffLabel.gameObject.SetActive( true );
        }
        baseLabel.text = requiredResource.ToString();
        extraLabel.text = cost.ToString();
        diffLabel.text = shortfall.ToString();
        // Only the required amount is coloured, red when the player holds less than it.
        baseLabel.color = shortfall <= 0 ? GlobalDefines.COLOR_NORMAL : GlobalDefines.COLOR_ERROR;
    }

    /// <summary>
    /// Takes at most the current balance; a zero amount is skipped.
    /// </summary>
    private void deductFromCurrency( Currency currency, int ammount)
    {
        if(ammount == 0)
        {
            return;
        }
        currency.SubtractFromCurrency( Mathf.Min( currency._displayValue, ammount ) );
    }
}
