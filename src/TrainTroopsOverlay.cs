/*
 * Training screen with two tabs, core troops and special units, each a fixed id list from
 * GameDefines.TroopDefines laid onto the TrainTroopButton array by position. Showing the screen
 * opens the core tab, and every poll reconfigures the cards for the active tab so their state
 * stays current. Each card's press lands in one of the on* handlers. Each handler sets a static id
 * on the target screen and then navigates to it: finishing training, upgrading a building, or
 * confirming training.
 */
using UnityEngine;

public class TrainTroopsOverlay : ProjectScreenBase {
	private static TrainTroopsOverlay _instance;
	public static TrainTroopsOverlay Instance {get{return _instance;}}

	public TrainTroopButton[] _trainTroopButtons;
	/// <summary>
	/// Records the active tab so PollUpdate reloads the same id list.
	/// </summary>
	private bool isCore = false;


    public Color _textEnabledColour = Color.white;
    public Color _textDisabledColour = Color.red;
 
    private void Awake() {
		_instance = this;
	}
	
	private void OnDestroy() {
		_instance = null;
	}

	public override void PollUpdate() {
		setButtons(isCore ? GameDefines.TroopDefines.CORE_TROOPS_IDS : GameDefines.TroopDefines.SPECIAL_TROOPS_IDS);
	}

	protected override void OnShowScreen() {
		base.OnShowScreen();
		OnTroopsPressed();
	}
	
	public void OnTroopsPressed() {
		SoundGUIPress();
		isCore = true;
		setButtons(GameDefines.TroopDefines.CORE_TROOPS_IDS);
	}
	
	public void OnSpecialUnitsPressed() {
		SoundGUIPress();
		isCore = false;
		setButtons(GameDefines.TroopDefines.SPECIAL_TROOPS_IDS);
	}

	public void onTroopLimitReached(TroopData data) {
		if (data == null) {
			return;
		}
		SoundGUIPress();

        // A non-artillery troop at its limit opens the RallyPoint upgrade. An artillery troop
        // opens the first building in the UnitEnhancer requirement chain that can itself be
        // upgraded.
        if(data._troopDisplayStatus != TroopData.eTroopDisplayStatus.ARTILLERY){
			UpgradeBuildingOverlay.BUILDING_ID = "RallyPoint";
			navigate("UpgradeBuilding");
		}
		else
		{
			BuildingData buildingData = getRootRequiredBuilding("UnitEnhancer");
			UpgradeBuildingOverlay.BUILDING_ID = buildingData._name;
			navigate("UpgradeBuilding");
		}

	}

	public void onTrainingInProgress(TroopData data) {
		SoundGUIPress();
        // The troop may be blocked because it is training itself, or because another troop holds
        // the training slot, in which case that troop's name is sent instead.
        if(data._pIsTraining)
        {   FinishTrainingOverlay.TROOP_ID = data._name;
			navigate("FinishTraining");
		}
		else
		{
			FinishTrainingOverlay.TROOP_ID = TroopManager.Instance.getTroopInTraining()._name;
			navigate("FinishTraining");			
		}
	}

	public void onRequirementsNotMet(TroopData data) {
		BuildingData buildingData = getRootRequiredBuilding(data.getNameOfBuildingFromRequirementsNotMet());
		UpgradeBuildingOverlay.BUILDING_ID = buildingData._name;
		navigate("UpgradeBuilding");
	}

	public void onCantAfford(TroopData data) {
		if (data == null) {
			return;
		}
		SoundGUIPress();
		// Being unable to pay still goes to the confirm screen, which sends a shortfall on to
		// NotEnoughResources when upgrade is pressed.
		TrainTroopsConfirmOverlay.TROOP_ID = data._name;
		navigate("Confirm");
	}

	public void onTrainTroop(TroopData data) {
		SoundGUIPress();
        TrainTroopsConfirmOverlay.TROOP_ID = data._name;
		navigate("Confirm");
	}


	/// <summary>
	/// Follows unmet requirements from building to building until it reaches one whose next-level
	/// requirements are met. For example, if A needs B and B's next level is unblocked, B is
	/// returned. Returns null once a lookup fails.
	/// </summary>
	private BuildingData getRootRequiredBuilding(string startBuildingName) {
		BuildingData requiredBuilding = BuildingManager.Instance.getBuilding(startBuildingName);
		while(requiredBuilding != null && !requiredBuilding._pHaveBuildingRequirementsForNextLevelBeenMet) {
			requiredBuilding = BuildingManager.Instance.getBuilding(requiredBuilding.getNameOfBuildingFromRequirementsNotMet());
		}
		return requiredBuilding;
	}

	private void setButtons(string[] troopIds) {
		if (_trainTroopButtons == null || _trainTroopButtons.Length == 0) {
			return;
		}
		for (int i = 0; i < _trainTroopButtons.Length; i++) {
			// Null cards are skipped, and cards beyond the length of the id list keep their
			// previous setup.
			if (_trainTroopButtons[i] == null || troopIds.Length <= i) {
				continue;
			}
			_trainTroopButtons[i].configureButton(troopIds[i]);
		}
	}

	public override void OnBackPressed() {
		SoundGUIBack();
		navigate("BaseBuilding");
	}
}
