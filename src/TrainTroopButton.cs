/*
 * Fills one troop card from a troop id and sends presses on it to the matching TrainTroopsOverlay
 * handler. configureButton sets the art and name and looks up the troop. setCanTrain then picks
 * one denial reason in a fixed priority order, and setResourceObjects packs the nonzero costs into
 * the leading cost slots. OnPress checks the same conditions in the same order, so the screen it
 * opens agrees with the denial text on the card. _canTrain and _canAfford are written by
 * setCanTrain and read straight after it in configureButton.
 */
using UnityEngine;

public class TrainTroopButton : MonoBehaviour {

	/// <summary>
	/// These parts are joined to build sprite names: a premium troop gets "unitPremiumBg", any
	/// other troop gets "unitBg".
	/// </summary>
	private const string BG_UNIT = "unit";
	private const string BG_PREMIUM = "Premium";
	private const string BG_BG = "Bg";
	private const string ICON_STRING = "ICON";
	private const string TIME_STRING = "TIME";
	
	/// <summary>
	/// The localised requirements text carries the [BUILDING_NAME] and [X] placeholders, which
	/// setRequirements replaces.
	/// </summary>
	private const string REQUIREMENTS_NODE = "Generic.BuildingRequirements";
	private const string REQUIREMENTS_BUILDING = "[BUILDING_NAME]";
	private const string REQUIREMENTS_LEVEL = "[X]";
	private const string IS_TRAINING_NODE = "TrainingOverlay.CurrentlyTraining";
	private const string CANT_AFFORD_NODE = "Generic.CantAfford";
	private const string TROOP_LIMIT_NODE = "TrainingOverlay.TroopLimitReached";
	
	public UIButton _troopButton;
	public UISprite _troopBg;
	public UISprite _troopIcon;
	public UISprite _troopImage;

	public UILabel _troopNameLabel;
	public UILabel _denialTextLabel;
	public UILabel _denialShadowTextLabel;

	public UISprite[] _costIconSprites;
	public UILabel[] _costLabels;

	private bool _canAfford;
	private bool _canTrain;
	private string _currentTroopId;
	private TroopData _troopData;

	public void configureButton(string troopId) {
		_currentTroopId = troopId;

		_troopImage.spriteName = troopId;
		_troopIcon.spriteName = ICON_STRING + "_" + troopId;
		_troopNameLabel.text = LocalisationFacade.Instance.GetString("TroopNames." + troopId);
		_troopData = TroopManager.Instance.getTroop(troopId);

		// A troop id with no data only greys the cost labels and returns early, so setCanTrain and
		// the cost setup never run for it.
		if (_troopData == null) {
			_canTrain = false;
			// change colors of label to non-interactable if no troop exists
			PersonalLogs.KayLog("NO TROOP DATA: " + GameDefines.GlobalDefines.COLOR_DISABLED);
			setTextColour(GameDefines.GlobalDefines.COLOR_DISABLED);


			return;
		}

		// The background sprite and label colours change only when a button is assigned.
		if (_troopButton != null) {
			if (_troopData._troopDisplayStatus == TroopData.eTroopDisplayStatus.PREMIUM) {
				_troopBg.spriteName = BG_UNIT + BG_PREMIUM + BG_BG;
				_troopButton.normalSprite = BG_UNIT + BG_PREMIUM + BG_BG;
				_troopNameLabel.color = GameDefines.GlobalDefines.COLOR_NORMAL;
				_denialTextLabel.color = GameDefines.GlobalDefines.COLOR_NORMAL;

			} else {
				_troopBg.spriteName = BG_UNIT + BG_BG;
				_troopButton.normalSprite = BG_UNIT + BG_BG;
				_troopNameLabel.color = GameDefines.GlobalDefines.COLOR_TEXT_UNIT;
				_denialTextLabel.color = GameDefines.GlobalDefines.COLOR_NORMAL;

			}
		}
		// setCanTrain must run before the test below, because it sets _canTrain and _canAfford.
		setCanTrain();
		// This reduces to _canTrain || !_canAfford. Costs show when the troop can be trained or
		// when the price is the only blocker. They are hidden while training is in progress, a
		// building requirement is unmet or the unit limit is reached.
		if (_canTrain || (!_canTrain && !_canAfford)) {
			setResourceVisibility(true);
			setResourceObjects();
		} else {
			setResourceVisibility(false);
		}



	}
	/// <summary>
	/// Every cost label gets this colour; setCostObject later sets each filled slot's colour on its
	/// own.
	/// </summary>
	public void setTextColour(Color newColour)
	{
		for (int i = 0; i < _costLabels.Length; i++) {
			_costLabels[i].color = newColour;
			
		}


	}
	public void OnPress() {
		PersonalLogs.KayLog("On Press ");
        if (_troopData == null) {
			PersonalLogs.BobLog("Unable to train.");
			return;
		}

		// The order here matches setCanTrain: training in progress or no more training allowed,
		// then building requirements, then the unit cap, then affordability.
		if (_troopData._pIsTraining || !TroopManager.Instance._pCanTrainMore) {
			TrainTroopsOverlay.Instance.onTrainingInProgress(_troopData);
		} else if (!_troopData._pAreTrainingBuildingRequirementsSatisfied) {
			TrainTroopsOverlay.Instance.onRequirementsNotMet(_troopData);
		} else if(!_troopData._pIsUnderTypeBasedUnitCap) {
			TrainTroopsOverlay.Instance.onTroopLimitReached(_troopData);
		} else if (!_troopData._pCanPlayerAffordTraining) {
			TrainTroopsOverlay.Instance.onCantAfford(_troopData);
		} else {
			TrainTroopsOverlay.Instance.onTrainTroop(_troopData);
		}
	}
	
	private void setResourceVisibility(bool doShow) {
		for (int i = 0; i < _costLabels.Length; i++) {
			_costLabels[i].enabled = doShow;
		}
		for (int i = 0; i < _costIconSprites.Length; i++) {
			_costIconSprites[i].enabled = doShow;
		}
	}
	
	/// <summary>
	/// Costs are packed into slots in the order denarii, food, wood, gems. For example, denarii 0,
	/// food 50 and wood 20 put food in slot 0 and wood in slot 1, and the remaining slots are
	/// disabled.
	/// </summary>
	private void setResourceObjects() {
		int costVarCount = 0;
		if (_troopData == null || _troopData._troopCost == null) {
            // Missing cost data sets all cost labels to a mid grey, halfway between white and
            // black.
            setTextColour(Color.Lerp(Color.white, Color.black, 0.5f));
			return;
		}
		
		if (_troopData._troopCost._denariiCost > 0) {
			setCostObject(costVarCount, GameDefines.GlobalDefines.Denarii, _troopData._troopCost._denariiCost);
			costVarCount++;
		}
		if (_troopData._troopCost._foodCost > 0) {
			setCostObject(costVarCount, GameDefines.GlobalDefines.Food, _troopData._troopCost._foodCost);
			costVarCount++;
		}
		
		if (_troopData._troopCost._woodCost > 0) {
			setCostObject(costVarCount, GameDefines.GlobalDefines.Wood, _troopData._troopCost._woodCost);
			costVarCount++;
		}
		
		if (_troopData._troopCost._alternativeGemCost > 0) {
			setCostObject(costVarCount, GameDefines.GlobalDefines.Gems, _troopData._troopCost._alternativeGemCost);
			costVarCount++;
		}

		// Disable the artwork space not used by this troop cost
		for (int i = 0; i < _costLabels.Length; i++) {
			// This indexes both arrays with the label count, so _costIconSprites must be at least
			// as long as _costLabels.
			_costLabels[i].enabled = (i < costVarCount);
			_costIconSprites[i].enabled = (i < costVarCount);
		}
	}
	
	/// <summary>
	/// The first matching condition wins. _canAfford is reset to true on each call and cleared only
	/// in the cost branch. The button stays enabled in every branch that has a troop, so a blocked
	/// troop can still be pressed to reach the screen that resolves the block.
	/// </summary>
	private void setCanTrain() {
		_canAfford = true;

		if (_troopData == null) {
			_canTrain = false;
			_denialTextLabel.text = string.Empty;
			SetButton(false);
		} else if (_troopData._pIsTraining || !TroopManager.Instance._pCanTrainMore) {
			_canTrain = false;
			_denialTextLabel.text = LocalisationFacade.Instance.GetString(IS_TRAINING_NODE);
			SetButton(true);
		} else if (!_troopData._pAreTrainingBuildingRequirementsSatisfied) {
			_canTrain = false;
			// Only this branch leaves the denial text to setRequirements rather than setting it
			// directly.
			setRequirements();
			SetButton(true);
        
		} else if (!_troopData._pIsUnderTypeBasedUnitCap) {
			_canTrain = false;
			_denialTextLabel.text = LocalisationFacade.Instance.GetString(TROOP_LIMIT_NODE);
			SetButton(true);
        } else if (!_troopData._pCanPlayerAffordTraining) {
			_canTrain = false;
			_canAfford = false;
			_denialTextLabel.text = string.Empty;
			SetButton(true);

		} else {
			_canTrain = true;
			_denialTextLabel.text = string.Empty;
			SetButton(true);
		}

		// The shadow label mirrors whatever denial text the branch above produced.
		if (_denialShadowTextLabel != null) {
			_denialShadowTextLabel.text = _denialTextLabel.text;
		}
	}
	
	/// <summary>
	/// The first required building found whose current level is below the needed level writes the
	/// text and stops the search. Requirements whose building lookup returns null are passed over.
	/// </summary>
	private void setRequirements() {
		if (_troopData == null || _troopData._buildingRequirements == null || _troopData._buildingRequirements.Length == 0) {
			return; // No requirements means you can always have the TROOP icon
		}
		
		BuildingData requirementBuilding = null;
		for (int i = 0; i < _troopData._buildingRequirements.Length; i++) {
			requirementBuilding = BuildingManager.Instance.getBuilding(_troopData._buildingRequirements[i]._buildingId);
			if (requirementBuilding != null && requirementBuilding._buildingLevel < _troopData._buildingRequirements[i]._buildingLevelNeeded) {
				string requirementsString = LocalisationFacade.Instance.GetString(REQUIREMENTS_NODE);
				string requirementsBuilding = requirementBuilding._pLocalisedName;
				// Both placeholders are replaced, the building with its localised name and the
				// level with the needed number, for example 3.
				_denialTextLabel.text = requirementsString.Replace(REQUIREMENTS_BUILDING, requirementsBuilding).Replace(REQUIREMENTS_LEVEL, _troopData._buildingRequirements[i]._buildingLevelNeeded.ToString());

				if (_denialShadowTextLabel != null) {
					_denialShadowTextLabel.text = _denialTextLabel.text;
				}

				return;
			}
		}
	}
	
	/// <summary>
	/// An index past the last slot is ignored, so a fifth cost would never be drawn on a four-slot
	/// card.
	/// </summary>
	private void setCostObject(int index, Currency resource, int quantity) {
		if (index >= _costLabels.Length) {
			return; 	// fail early if this doesn't fit in the cost slots
		}
		
		// A quantity of zero or less shows "-".
		string quantityValue = "-";
		if (quantity > 0) {
			// A null resource means the quantity is read as a duration and formatted through
			// TimeManager, with the time icon below.
			if (resource == null) {
				quantityValue = TimeManager.FormatTime(quantity, true, false, true);
			} else {
				quantityValue = quantity.ToString();
			}
		}
		
		// A slot turns to the error colour when the cost exceeds the displayed amount, for example
		// a cost of 120 against 100 shown, and uses the normal colour otherwise.
		_costLabels[index].color = (resource != null && quantity > resource._displayValue) ? GameDefines.GlobalDefines.COLOR_ERROR : GameDefines.GlobalDefines.COLOR_NORMAL;
		_costLabels[index].text = quantityValue;
		
		if (resource == null) {
			_costIconSprites[index].spriteName = "iconTime";
			return;
		}
		// A currency type not listed here keeps whatever sprite name the slot already had.
		switch(resource._type) {
			case Currencies.DENARII:
				_costIconSprites[index].spriteName = "iconCoin";
				break;
			case Currencies.FOOD:
				_costIconSprites[index].spriteName = "iconFood";
				break;
			case Currencies.WOOD:
				_costIconSprites[index].spriteName = "iconWood";
				break;
			case Currencies.GEMS:
				_costIconSprites[index].spriteName = "iconGems";
				break;
		}
	}
	
	/// <summary>
	/// Does nothing when no button is assigned.
	/// </summary>
	private void SetButton(bool enabled) {
		if (_troopButton != null) {
			_troopButton.isEnabled = enabled;
		}
	}
}
