using UnityEngine;
using System.Collections.Generic;
using GameDefines;

/// <summary>
/// The fort tutorial's dialog, for TutorialManager's indices 19 to 49. Each step shows its text on its
/// screen and either waits for Continue or points the arrow at the one button it uses; the index moves
/// on once the player has done what the step asks. While DISABLE_ALL_BUTTONS is true every fort button
/// and building tap is locked.
/// </summary>
public class TutorialDialog : MonoBehaviour
{
	public static bool DISABLE_ALL_BUTTONS = false;

	private const int FIRST_INDEX = 19;
	private const string TEXT_KEY = "FortTutorial.Step";

	private const string HOME = "FrontEndFlow.BaseBuilding";
	private const string BUILD_MENU = "FrontEndFlow.BuildingOverlay";
	private const string UPGRADE_OVERLAY = "FrontEndFlow.UpgradeBuildingOverlay";
	private const string FINISH_OVERLAY = "FrontEndFlow.FinishBuildingOverlay";
	private const string COMPLETION = "FrontEndFlow.ConstructionComplete";

	// What a step asks for. A step naming a building asks to pick it in the build menu.
	private const string TEXT = "Text";				// read it at home, then Continue
	private const string MENU_TEXT = "MenuText";	// the same, on the build menu
	private const string BUILD = "Build";			// open the build menu
	private const string UPGRADE = "Upgrade";		// start building what was picked
	private const string BAR = "Bar";				// open finish-now from the upgrade bar
	private const string PAY = "Pay";				// finish it now for gems
	private const string COMPLETE = "Complete";		// close its completion

	private static readonly string[] STEPS =
	{
		TEXT, TEXT, BUILD, BuildingDefines.FOOD_BUILDING, UPGRADE, TEXT, BAR, PAY, COMPLETE,
		BUILD, BuildingDefines.DENARII_BUILDING, UPGRADE, TEXT, BAR, PAY, COMPLETE,
		BUILD, MENU_TEXT, BuildingDefines.BARRACKS_BUILDING, UPGRADE, BAR, PAY, COMPLETE,
		BUILD, MENU_TEXT, BuildingDefines.RALLY_BUILDING, UPGRADE, BAR, PAY, COMPLETE, TEXT
	};

	public UILabel _textLabel;
	public UIButton _continueButton;
	public TutorialArrow _arrow;
	public BuildingOverlay _buildMenu;

	// The flow location once its screens are shown; null while the flow moves on.
	private string _settledLocation;
	private int _shownIndex = -1;
	private string _shownLocation;
	private List<UIButton> _lockedMenuButtons = new List<UIButton>();

	private void Awake()
	{
		ScreenFacade._onLocationChangeComplete += onLocationChange;
		_textLabel.gameObject.SetActive(false);
		_continueButton.gameObject.SetActive(false);
		_arrow.stopPointing();
	}

	private void Update()
	{
		TutorialManager tutorial = TutorialManager.Instance;
		// Once the tutorial is over and everything is unlocked, the dialog has nothing left to do.
		if (!tutorial._pIsInFortTutorial && !DISABLE_ALL_BUTTONS)
		{
			return;
		}
		if (tutorial._pIsInFortTutorial)
		{
			followStep(tutorial._pCurrentTutorialIndex);
		}
		if (tutorial._pCurrentTutorialIndex != _shownIndex || _settledLocation != _shownLocation)
		{
			show(tutorial._pCurrentTutorialIndex);
		}
	}

	public void OnContinuePressed()
	{
		TutorialManager.Instance.incrementTutorialIndex();
	}

	private void onLocationChange()
	{
		_settledLocation = Facades<FlowFacade>.Instance.CurrentLocation;
	}

	/// <summary>
	/// Moves the index on when the player has done what the step asks.
	/// </summary>
	private void followStep(int index)
	{
		string step = STEPS[index - FIRST_INDEX];
		BuildingData building = BuildingManager.Instance.getBuilding(buildingOf(index));
		bool isDone = false;
		switch (step)
		{
		case TEXT:
		case MENU_TEXT:
			break;
		case BUILD:
			isDone = _settledLocation == BUILD_MENU;
			break;
		case UPGRADE:
			isDone = building._pIsUpgrading;
			break;
		case BAR:
			// A building that finished by itself has nothing left to pay for: on to its completion.
			if (!building._pIsUpgrading)
			{
				TutorialManager.Instance.setTutorialIndex(index + 2);
				return;
			}
			isDone = _settledLocation == FINISH_OVERLAY;
			break;
		case PAY:
			// A game restarted here opens the overlay without the building named.
			FinishBuildingOverlay.BUILDING_ID = building._name;
			isDone = !building._pIsUpgrading;
			break;
		case COMPLETE:
			// The fort opens the completion only once the tutorial is over, so the dialog opens it.
			if (_settledLocation == HOME && BuildingManager.Instance._pHasUnhandledTimeEvents)
			{
				_settledLocation = null;
				Facades<FlowFacade>.Instance.navigate("ConstructionComplete");
				return;
			}
			isDone = _settledLocation == HOME;
			break;
		default:
			isDone = _settledLocation == UPGRADE_OVERLAY;
			break;
		}
		if (isDone)
		{
			TutorialManager.Instance.incrementTutorialIndex();
		}
	}

	/// <summary>
	/// Locks every fort button, then, on the step's own screen, shows its text and frees and points at
	/// the one button it uses. Past the tutorial it gives the buttons back to the screens.
	/// </summary>
	private void show(int index)
	{
		_shownIndex = index;
		_shownLocation = _settledLocation;
		bool isLeading = TutorialManager.Instance._pIsInFortTutorial;
		DISABLE_ALL_BUTTONS = isLeading;
		BaseBuilding.Instance.refreshButtons();
		UpgradeBuildingOverlay.Instance.setEnabledForAllButtons(!isLeading);
		FinishBuildingOverlay.Instance.setEnabled(!isLeading);
		for (int i = 0; i < _lockedMenuButtons.Count; i++)
		{
			_lockedMenuButtons[i].isEnabled = true;
		}
		_lockedMenuButtons.Clear();

		string step = isLeading ? STEPS[index - FIRST_INDEX] : null;
		bool isHere = isLeading && _settledLocation == screenOf(step);
		UIButton target = null;
		UIWidget widget = null;
		if (isHere && step == BUILD)
		{
			target = BaseBuilding.Instance._buildButton;
			widget = BaseBuilding.Instance._buildButtonWidget;
		}
		else if (isHere && step == UPGRADE)
		{
			target = UpgradeBuildingOverlay.Instance._upgradeButton._button;
			widget = UpgradeBuildingOverlay.Instance._upgradeButtonwidget;
		}
		else if (isHere && step == BAR && BaseBuilding.Instance.getFirstActiveUpgradeBar() != null)
		{
			target = BaseBuilding.Instance.getFirstActiveUpgradeBar()._gemsButton;
			widget = BaseBuilding.Instance.getFirstActiveUpgradeBar()._buttonWidget;
		}
		else if (isHere && step == PAY)
		{
			target = FinishBuildingOverlay.Instance._gemsButton;
			widget = FinishBuildingOverlay.Instance._gemsButtonWidget;
		}
		for (int i = 0; isHere && i < _buildMenu._buildingIds.Length; i++)
		{
			if (_buildMenu._buildingIds[i] == step)
			{
				target = _buildMenu._buildingButtons[i].GetComponent<UIButton>();
				widget = _buildMenu._buildingButtons[i]._buildingSprite;
			}
		}
		if (isLeading && _settledLocation == BUILD_MENU)
		{
			UIButton[] buttons = _buildMenu.GetComponentsInChildren<UIButton>();
			for (int i = 0; i < buttons.Length; i++)
			{
				if (buttons[i] != target && buttons[i].isEnabled)
				{
					buttons[i].isEnabled = false;
					_lockedMenuButtons.Add(buttons[i]);
				}
			}
		}

		if (target != null)
		{
			target.isEnabled = true;
			_arrow.pointAt(widget);
		}
		else
		{
			_arrow.stopPointing();
		}
		_textLabel.text = LocalisationFacade.Instance.GetString(TEXT_KEY + index);
		_textLabel.gameObject.SetActive(isHere);
		_continueButton.gameObject.SetActive(isHere && (step == TEXT || step == MENU_TEXT));
	}

	private static string screenOf(string step)
	{
		switch (step)
		{
		case TEXT:
		case BUILD:
		case BAR:
			return HOME;
		case UPGRADE:
			return UPGRADE_OVERLAY;
		case PAY:
			return FINISH_OVERLAY;
		case COMPLETE:
			return COMPLETION;
		default:
			return BUILD_MENU;
		}
	}

	/// <summary>
	/// The building that the step at this index is about: the last one picked up to it.
	/// </summary>
	private static string buildingOf(int index)
	{
		int step = index - FIRST_INDEX;
		while (step > 0 && BuildingManager.Instance.getBuilding(STEPS[step]) == null)
		{
			step--;
		}
		return STEPS[step];
	}
}
