/// <summary>
/// Confirmation screen for training one troop, picked through the static TROOP_ID that other
/// screens set before navigating here. Showing the screen looks the troop up, fills its card, name,
/// description and stats, and enables upgrading only when the troop is found. Pressing upgrade
/// charges the troop's cost in each currency, adds one troop at once, refreshes the stock bar and
/// returns. Going back resets TROOP_ID, so a later show without a new id leaves upgrading disabled.
/// The single live instance is reachable through Instance between Awake and OnDestroy.
/// </summary>
public class TrainTroopsConfirmOverlay : ProjectScreenBase {
	private static string NOT_SET = "NotSet";
	public static string TROOP_ID = NOT_SET;	// ID of the troop selected

	private const string TITLE_NODE = "TrainTroopsConfirm.Title";
	private const string TITLE_NODE_BUILD = "TrainTroopsConfirm.TitleBuild";
	private const string TROOP_NAME_KEY = "[TROOP_NAME]";

	private static TrainTroopsConfirmOverlay _instance;
	
	public TrainTroopButton _troopButton;
	public UISprite _troopImage;

	public UIWidget _upgradeButtonwidget;
	public ThumbsButton _upgradeButton;
	
	public UILabel _titleLabel;
	public UILabel _titleLabelShadow;
	public UILabel _troopDescription;
	public UILabel _troopHealth;
	public UILabel _troopAttack;
	
	public UIButton _backButton;
	
	private TroopData _data;
	private bool _canUpgrade;
	
	public static TrainTroopsConfirmOverlay Instance {get{return _instance;}}
		
	private void Awake() {
		_instance = this;
	}
	
	private void OnDestroy() {
		_instance = null;
	}
	
	protected override void OnShowScreen() {
		base.OnShowScreen();

		// The sentinel "NotSet" means no screen has chosen a troop since the last back press.
		if (TROOP_ID == NOT_SET) {
			_upgradeButton.setEnabled(false);
			_canUpgrade = false;
			return;
		}

		// When the lookup fails, _data is null and OnUpgradePressed returns before charging
		// anything.
		_data = TroopManager.Instance.getTroop(TROOP_ID);
		if (_data == null) {
			_upgradeButton.setEnabled(false);
			_canUpgrade = false;
			return;
		}
		_canUpgrade = true;
		_upgradeButton.setEnabled(true);
		_troopButton.configureButton(TROOP_ID);
		string titleString = string.Empty;
		titleString = LocalisationFacade.Instance.GetString(TITLE_NODE);
		_titleLabel.text = _data._pLocalisedName;
		if (_titleLabelShadow != null) {
			_titleLabelShadow.text = _titleLabel.text;
		}
		if (_troopDescription != null) {
			_troopDescription.text = LocalisationFacade.Instance.GetString("Troops." + TROOP_ID);
		}
		if (_troopHealth != null) {
			_troopHealth.text = _data._combatStats._hitPoints.ToString();
		}
		if (_troopAttack != null) {
			_troopAttack.text = _data._combatStats._attack.ToString();
		}
	}
	
	public void OnUpgradePressed() {
		if (_data == null) {
			PersonalLogs.BobLog("Unable to find troop [" + TROOP_ID + "]");
			return;
		}
		// Nothing is taken unless the whole cost can be paid; a shortfall goes to NotEnoughResources.
		if (	!_data._pCanPlayerAffordTraining ||
				!GameDefines.GlobalDefines.Denarii.SubtractFromCurrency(_data._troopCost._denariiCost) ||
				!GameDefines.GlobalDefines.Wood.	SubtractFromCurrency(_data._troopCost._woodCost) ||
				!GameDefines.GlobalDefines.Food.	SubtractFromCurrency(_data._troopCost._foodCost) ||
				!GameDefines.GlobalDefines.Gems.	SubtractFromCurrency(_data._troopCost._alternativeGemCost)) {

			PersonalLogs.BobLog("Unable to train. Insufficent funds.");
			NotEnoughResourcesOverlay.TROOP_ID = TROOP_ID;
			navigate("NotEnoughResources");
			return;
		}
		ResourcesOverlay.Instance.RefreshCurrencies();
		SoundGUIPress();

		var data = new System.Collections.Generic.Dictionary<string, string>();
		// The metric level is one past the last training index, so an index of 2 is logged as "3".
		data.Add("Level", (_data._lastTrainingIndex + 1).ToString());
		Facades<TrackingFacade>.Instance.LogParameterMetric("Troops: " + _data._name, data);

		// The troop is added straight away, with no training timer.
		TroopManager.Instance.InstantlyAddTroop(_data, 1);

		TroopStockOverlayFort.Instance.RefreshBar();
		BaseBuilding.Instance.suspendRaycast();
		OnBackPressed();
	}

	public override void OnBackPressed() {
		// TROOP_ID and _data are cleared so the next show starts from the unset state.
		TROOP_ID = NOT_SET;
		_data = null;
		SoundGUIBack();
		navigate("<<");
	}

	public void setEnabledForAllButtons(bool isEnabled) {
		// Re-enabling all buttons still leaves upgrade off when the last show found no troop.
		_upgradeButton.setEnabled(isEnabled && _canUpgrade);
		_backButton.isEnabled = isEnabled;
	}
}
