/*
 * Runs a scripted tutorial over a live battle as a state machine over TUTORIAL_STATE, gating enemy
 * movement, camera panning, troop calls, the officer toggle, abilities and pigs behind flags that
 * the public properties expose. BeginTutorial disables the ability buttons, puts the troop manager
 * into tutorial mode and enters the first state. From then on Update calls OnStateUpdate each
 * frame. Each state has a Start method that OnStateStart runs once on entry and an Update method
 * that OnStateUpdate runs every frame. A state moves on through a timer, a defeated-enemy count,
 * the tutorial box being dismissed (OnTutorialDismiss), or one of the button-press and deploy
 * callbacks. While a troop step is active, a single UI down-arrow is moved between the stock
 * button and the scene deploy point by projecting world positions through the game camera into the
 * UI camera.
 */
using UnityEngine;

public class InGameTutorial : MonoBehaviour
{
	/// <summary>
	/// Seconds that WAITING_FOR_BARBARIANS lets enemies advance before freezing them, measured as
	/// Time.time minus the state's start time, so it runs on scaled time.
	/// </summary>
	public const float BARBARIAN_WAIT_DELAY = 5f;
	/// <summary>
	/// Seconds counted down from the Hold the Line formation to CALL_IN_PREMIUM_PIG; for example 11
	/// at 60 fps takes about 660 frames.
	/// </summary>
	public const float WAIT_UNTIL_SHOW_PIG = 11f;
	/// <summary>
	/// Delay in seconds between FIRST_WAVE seeing two defeated enemies and HIGHLIGHT_TOGGLE_PRE; it
	/// is only assigned in BeginTutorial, so it counts down once per BeginTutorial.
	/// </summary>
	public const float WAIT_UNTIL_TOGGLE = 2f;
	
	/// <summary>
	/// Keys passed to Localize; when a lookup yields null or empty, the key text itself is shown in
	/// the tutorial box.
	/// </summary>
	public const string TUTORIAL_OFFICER_INTRO_TEXT			= "Tutorial.OfficerIntro";
	public const string TUTORIAL_YOUR_OBJECTIVE_TEXT		= "Tutorial.YourObjective";
	public const string TUTORIAL_USE_FINGER_TO_PAN			= "Tutorial.UseFingerToPan";
	public const string TUTORIAL_SEND_IN_REINFORCEMENTS		= "Tutorial.SendInReinforcements";
	public const string TUTORIAL_CALL_IN_TROOPS				= "Tutorial.CallInTroops";
	public const string TUTORIAL_CALL_LEGIONARY				= "Tutorial.CallInLegionary";
	public const string TUTORIAL_CALL_AUXILIARY				= "Tutorial.CallInAuxiliary";
	public const string TUTORIAL_CALL_VELITE				= "Tutorial.CallInVelite";
	public const string TUTORIAL_OFFICER_TOGGLE_PRE			= "Tutorial.OfficerTogglePre";
	public const string TUTORIAL_OFFICER_TOGGLE				= "Tutorial.OfficerToggle";
	public const string TUTORIAL_OFFICER_ABILITY			= "Tutorial.OfficerAbility";
	public const string TUTORIAL_HOLD_THE_LINE				= "Tutorial.HoldTheLine";
	public const string TUTORIAL_USE_PREMIUM_PIG			= "Tutorial.UsePremiumPig";
	
	/// <summary>
	/// Listed in the order the steps run, but no code advances by enum value: every exit names its
	/// next state explicitly. A new state needs a case in OnStateStart, one in OnStateUpdate, and a
	/// place that changes into it and out of it.
	/// </summary>
	public enum TUTORIAL_STATE {
		WAITING_FOR_BARBARIANS,
		OFFICER_INTRO,
		YOUR_OBJECTIVE,
		USE_FINGER_TO_PAN,
		FIRST_WAVE,
		HIGHLIGHT_TOGGLE_PRE,
		HIGHLIGHT_TOGGLE,
		ARCHER_WAVE,
		SEND_IN_REINFORCEMENTS,
		CALL_IN_TROOPS,
		CALL_LEGIONARY,
		CALL_AUXILIARY,
		CALL_VELITE,
		SECOND_WAVE,
		HIGHLIGHT_ABILITY_HUD,
		HIGHLIGHT_HOLD_THE_LINE,
		CALL_IN_PREMIUM_PIG,
		WRAP_UP	
	}
	
	/// <summary>
	/// Assigned in Awake, so it stays null until this component has woken; if more than one
	/// instance exists, the last to wake wins.
	/// </summary>
	private static InGameTutorial _instance;
	
	public static InGameTutorial _pInstance
	{
		get { return _instance; }
	}
	
	/// <summary>
	/// Scene points whose positions the down-arrow is projected onto during the matching steps;
	/// each is dereferenced without a null check once its step is reached.
	/// </summary>
	public Transform holdTheLineDeployPos;
	public Transform legionaryDeployPos;
	public Transform auxiliaryDeployPos;
	public Transform veliteDeployPos;
	public Transform pigDeployPos;
	
	/// <summary>
	/// Stays false until BeginTutorial; Update skips OnStateUpdate until then.
	/// </summary>
	private bool _tutorialBegun;
	/// <summary>
	/// Permission gates read through the public properties below; the Start methods open them step
	/// by step and BeginTutorial closes the troop, toggle, ability and pig gates.
	/// </summary>
	private bool _enemiesCanMove;
	private bool _playerCanMoveCamera;
	private bool _canUseLegionary;
	private bool _canUseAuxiliary;
	private bool _canUseVelite;
	private bool _canUseToggle;
	private bool _canUseAbilities;
	private bool _canUsePigs;
	
	/// <summary>
	/// Camera position captured when the tutorial begins.
	/// </summary>
	private Vector3 _baseCameraPos;
	 
	/// <summary>
	/// Time.time at the last state entry, read by UpdateWaitingForBarbarians for its delay.
	/// </summary>
	private float _stateStartTime;
	private TUTORIAL_STATE _tutorialState;
	/// <summary>
	/// Update polls each frame until the gameplay controller exists, then calls its
	/// OnInitialiseCombat once.
	/// </summary>
	private bool _awaitingGameplayController;
	/// <summary>
	/// False while the arrow points at a stock button and true once that button is pressed; the
	/// troop Update methods use it to choose where to aim the arrow.
	/// </summary>
	private bool _readyToDeployTroop;
	
	/// <summary>
	/// Set by the deploy callbacks so that the troop bar refresh happens at the start of the next
	/// Update rather than inside the callback.
	/// </summary>
	private bool _wantBarRefresh;
	
	/// <summary>
	/// Armed every frame by UpdateFirstWave once two enemies are down; Update counts
	/// _officerToggleTimer down and fires the transition to HIGHLIGHT_TOGGLE_PRE.
	/// </summary>
	private bool _wantOfficerToggle;
	private float _officerToggleTimer;
	
	/// <summary>
	/// Fixed camera targets for TweenTo: the enemy view in YOUR_OBJECTIVE, the deploy view in the
	/// reinforcement and troop steps, and the archer view in HIGHLIGHT_TOGGLE.
	/// </summary>
	public readonly Vector3 TUTORIAL_BARBARIAN_CAMERA_POS = new Vector3(5.33792f, 17.24433f, -17.72f);
	public readonly Vector3 TUTORIAL_UNIT_DEPLOY_POS = new Vector3(8.028636f, 17.24433f, -24.85127f);
	public readonly Vector3 TUTORIAL_VIEW_ARCHER = new Vector3(-22.6551704f, 17.2443008f, -17.3789196f);
	
	/// <summary>
	/// -1 means not armed; UpdateHoldTheLine does nothing until OnHoldTheLineFormationMade sets it
	/// to WAIT_UNTIL_SHOW_PIG.
	/// </summary>
	private float _holdTheLineTimer = -1;
	
	/// <summary>
	/// Read-only views of the gate flags; only this class changes the flags.
	/// </summary>
	public bool _pEnemiesCanMove
	{
		get { return _enemiesCanMove; }
	}
	
	public bool _pPlayerCanMoveCamera
	{
		get { return _playerCanMoveCamera; }
	}
	
	public bool _pPlayerCanUseLegionary
	{
		get { return _canUseLegionary; }
	}
	
	public bool _pPlayerCanUseAuxiliary
	{
		get { return _canUseAuxiliary; }
	}
	
	public bool _pPlayerCanUseVelite
	{
		get { return _canUseVelite; }
	}
	
	public bool _pPlayerCanUsePigs
	{
		get { return _canUsePigs; }
	}
	
	public bool _pPlayerCanUseToggle
	{
		get { return _canUseToggle; }
	}
	
	public bool _pPlayerCanUseAbilities
	{
		get { return _canUseAbilities; }
	}
	
	#region Overrides
	
	/// <summary>
	/// Registers the singleton and resets the flags that Update checks before BeginTutorial is
	/// called, so the controller poll starts right away but no state logic runs yet.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		
		_tutorialBegun = false;
		_awaitingGameplayController = true;
		_readyToDeployTroop = false;
		_wantBarRefresh = false;
	}
	
	/// <summary>
	/// Editor-only aid: draws a coloured wire sphere at each assigned troop and Hold the Line
	/// deploy point, skipping any that are unassigned.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (holdTheLineDeployPos != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(holdTheLineDeployPos.position, 0.5f);
		}
		if (legionaryDeployPos != null)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(legionaryDeployPos.position, 0.5f);
		}
		if (auxiliaryDeployPos != null)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(auxiliaryDeployPos.position, 0.5f);
		}
		if (veliteDeployPos != null)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(veliteDeployPos.position, 0.5f);
		}
	}
	
	/// <summary>
	/// Order within a frame: the pending bar refresh, the one-off combat initialisation, the
	/// officer toggle delay, then the current state's update.
	/// </summary>
	private void Update()
	{
		if (_wantBarRefresh)
		{
			TroopStockOverlay.Instance.RefreshTutorialButtons();
			_wantBarRefresh = false;
		}
		
		// Once the controller exists, OnInitialiseCombat is called and the flag is cleared, so it
		// runs at most once per Awake.
		if (_awaitingGameplayController && BattleGameplayController._pInstance != null)
		{
			BattleGameplayController._pInstance.OnInitialiseCombat();
			_awaitingGameplayController = false;
		}
		
		// For example, with the 2-second default at 60 fps the timer reaches zero after about 120
		// frames, and then HIGHLIGHT_TOGGLE_PRE starts.
		if (_wantOfficerToggle)
		{
			_officerToggleTimer -= Time.deltaTime;
			if (_officerToggleTimer <= 0f)
			{
				_wantOfficerToggle = false;
				ChangeState(TUTORIAL_STATE.HIGHLIGHT_TOGGLE_PRE);
			}
		}
		
		// A state entered by ChangeState inside an event or timer only gets its first Update call
		// on the next frame.
		if (_tutorialBegun)
			OnStateUpdate();
	}
	
	#endregion
	
	#region Public Methods
	
	/// <summary>
	/// Starts the tutorial from the first state with every gate closed and timers reset; it needs
	/// BattleModeHUD, TroopManager and CameraManager instances to exist.
	/// </summary>
	public void BeginTutorial()
	{
		_tutorialBegun = true;
		_canUseLegionary = false;
		_canUseAuxiliary = false;
		_canUseVelite = false;
		_canUseToggle = false;
		_canUseAbilities = false;
		_canUsePigs = false;
		
		_wantOfficerToggle = false;
		_officerToggleTimer = WAIT_UNTIL_TOGGLE;
		
		_holdTheLineTimer = -1;
		
		// Every officer ability button is disabled here; StartHoldTheLine later re-enables only
		// the first macro button.
		AbilityButton[] catoAbilities = BattleModeHUD._pInstance.catoButtons;
		AbilityButton[] macroAbilities = BattleModeHUD._pInstance.macroButtons;
		
		for (int i = 0; i < catoAbilities.Length; i++)
			catoAbilities[i].setEnabled(false);
		
		for (int i = 0; i < macroAbilities.Length; i++)
			macroAbilities[i].setEnabled(false);
		
		TroopManager.Instance.startTutorialMode();
		
		_baseCameraPos = CameraManager.Instance.transform.position;
		
		// Enemies are free to move for the first BARBARIAN_WAIT_DELAY seconds after this call.
		ChangeState(TUTORIAL_STATE.WAITING_FOR_BARBARIANS);
		
		// The state delays use scaled time (Time.time and Time.deltaTime), so they only elapse at
		// normal speed once the time scale is 1.
		Time.timeScale = 1f;	
	}
	
	/// <summary>
	/// Only forwards to OnStateStart: there is no exit hook, so each Start method has to hide or
	/// disable whatever the previous state showed.
	/// </summary>
	public void ChangeState(TUTORIAL_STATE newState)
	{
		OnStateStart(newState);
	}
	
	/// <summary>
	/// Records the new state and its entry time before running that state's setup, because the
	/// setup may itself read _stateStartTime.
	/// </summary>
	public void OnStateStart(TUTORIAL_STATE newState)
	{
		_tutorialState = newState;
		_stateStartTime = Time.time;
		
		switch (_tutorialState)
		{
		case TUTORIAL_STATE.WAITING_FOR_BARBARIANS:
			StartWaitingForBarbarians();
			break;
		
		case TUTORIAL_STATE.OFFICER_INTRO:
			StartOfficerIntro();
			break;
		
		case TUTORIAL_STATE.YOUR_OBJECTIVE:
			StartYourObjective();
			break;
		
		case TUTORIAL_STATE.USE_FINGER_TO_PAN:
			StartUseFingerToPan();
			break;
		
		case TUTORIAL_STATE.FIRST_WAVE:
			StartFirstWave();
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_TOGGLE_PRE:
			StartToggleHighlightPre();
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_TOGGLE:
			StartToggleHighlight();
			break;
		
		case TUTORIAL_STATE.ARCHER_WAVE:
			StartArcherWave();
			break;
			
		case TUTORIAL_STATE.SEND_IN_REINFORCEMENTS:
			StartSendInReinforcements();
			break;
		
		case TUTORIAL_STATE.CALL_IN_TROOPS:
			StartCallInTroops();
			break;
		
		case TUTORIAL_STATE.CALL_LEGIONARY:
			StartCallInLegionary();
			break;
		
		case TUTORIAL_STATE.CALL_AUXILIARY:
			StartCallInAuxiliary();
			break;
		
		case TUTORIAL_STATE.CALL_VELITE:
			StartCallInVelite();
			break;
			
		case TUTORIAL_STATE.SECOND_WAVE:
			StartSecondWave();
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_ABILITY_HUD:
			StartHighlightAbility();
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_HOLD_THE_LINE:
			StartHoldTheLine();
			break;
		
		case TUTORIAL_STATE.CALL_IN_PREMIUM_PIG:
			StartCallInPremiumPig();
			break;
		
		case TUTORIAL_STATE.WRAP_UP:
			StartWrapUp();
			break;
		}
	}
	
	/// <summary>
	/// Routes the per-frame tick to the current state; several states have empty updates and wait
	/// for a callback or a dismissal instead.
	/// </summary>
	public void OnStateUpdate()
	{
		switch (_tutorialState)
		{
		case TUTORIAL_STATE.WAITING_FOR_BARBARIANS:
			UpdateWaitingForBarbarians();
			break;
		
		case TUTORIAL_STATE.OFFICER_INTRO:
			UpdateOfficerIntro();
			break;
		
		case TUTORIAL_STATE.YOUR_OBJECTIVE:
			UpdateYourObjective();
			break;
		
		case TUTORIAL_STATE.USE_FINGER_TO_PAN:
			UpdateUseFingerToPan();
			break;
		
		case TUTORIAL_STATE.FIRST_WAVE:
			UpdateFirstWave();
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_TOGGLE_PRE:
			UpdateToggleHighlightPre();
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_TOGGLE:
			UpdateToggleHighlight();
			break;
		
		case TUTORIAL_STATE.ARCHER_WAVE:
			UpdateArcherWave();
			break;
		
		case TUTORIAL_STATE.SEND_IN_REINFORCEMENTS:
			UpdateSendInReinforcements();
			break;
		
		case TUTORIAL_STATE.CALL_IN_TROOPS:
			UpdateCallInTroops();
			break;
		
		case TUTORIAL_STATE.CALL_LEGIONARY:
			UpdateCallInLegionary();
			break;
		
		case TUTORIAL_STATE.CALL_AUXILIARY:
			UpdateCallInAuxiliary();
			break;
		
		case TUTORIAL_STATE.CALL_VELITE:
			UpdateCallInVelite();
			break;
			
		case TUTORIAL_STATE.SECOND_WAVE:
			UpdateSecondWave();
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_ABILITY_HUD:
			UpdateHighlightAbility();
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_HOLD_THE_LINE:
			UpdateHoldTheLine();
			break;
		
		case TUTORIAL_STATE.CALL_IN_PREMIUM_PIG:
			UpdateCallInPremiumPig();
			break;
		
		case TUTORIAL_STATE.WRAP_UP:
			UpdateWrapUp();
			break;
		}
	}
	
	/// <summary>
	/// Called when the tutorial box is dismissed; it only advances the states listed here, and in
	/// any other state a dismissal is ignored.
	/// </summary>
	public void OnTutorialDismiss()
	{
		switch (_tutorialState)
		{
		case TUTORIAL_STATE.OFFICER_INTRO:
			ChangeState(TUTORIAL_STATE.YOUR_OBJECTIVE);
			break;
		
		case TUTORIAL_STATE.YOUR_OBJECTIVE:
			ChangeState(TUTORIAL_STATE.USE_FINGER_TO_PAN);
			break;
		
		case TUTORIAL_STATE.USE_FINGER_TO_PAN:
			ChangeState(TUTORIAL_STATE.FIRST_WAVE);
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_TOGGLE_PRE:
			ChangeState(TUTORIAL_STATE.HIGHLIGHT_TOGGLE);
			break;
		
		case TUTORIAL_STATE.SEND_IN_REINFORCEMENTS:
			ChangeState(TUTORIAL_STATE.CALL_IN_TROOPS);
			break;
		
		case TUTORIAL_STATE.CALL_IN_TROOPS:
			ChangeState(TUTORIAL_STATE.CALL_LEGIONARY);
			break;
		
		// A second exit from HIGHLIGHT_TOGGLE besides OnOfficerModeSwitched; this path goes
		// straight to the ability step and skips ARCHER_WAVE through SECOND_WAVE.
		case TUTORIAL_STATE.HIGHLIGHT_TOGGLE:
			ChangeState(TUTORIAL_STATE.HIGHLIGHT_ABILITY_HUD);
			break;
		
		case TUTORIAL_STATE.HIGHLIGHT_ABILITY_HUD:
			ChangeState(TUTORIAL_STATE.HIGHLIGHT_HOLD_THE_LINE);
			break;
		}
	}
	
	/// <summary>
	/// Only counts in HIGHLIGHT_TOGGLE: it releases the enemies, hides the box and starts the
	/// archer wave.
	/// </summary>
	public void OnOfficerModeSwitched()
	{
		if (_tutorialState == TUTORIAL_STATE.HIGHLIGHT_TOGGLE)
		{
			_enemiesCanMove = true;
			BattleModeHUD._pInstance._tutorialBoxWidget.TweenOut(false);
			ChangeState(TUTORIAL_STATE.ARCHER_WAVE);
		}
	}
	
	/// <summary>
	/// In CALL_LEGIONARY, marks the troop as picked, pans to the deploy view and moves the arrow
	/// from the stock button to the legionary deploy point.
	/// </summary>
	public void OnLegionaryButtonPressed()
	{
		if (_tutorialState == TUTORIAL_STATE.CALL_LEGIONARY)
		{
			_readyToDeployTroop = true;
			CameraManager.Instance.TweenTo(TUTORIAL_UNIT_DEPLOY_POS, 1f, Easing.EaseType.InOutQuad);
			
			// World point to game-camera viewport (0 to 1 on x and y), then viewport to a world
			// point of the UI camera; a point in the middle of the game view lands in the middle
			// of the UI view.
			Vector3 arrowPosition = legionaryDeployPos.position;
			Vector3 screenPosition = CameraManager.Instance.camera.WorldToViewportPoint(arrowPosition);
			Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(screenPosition);
			// The viewport z holds the distance from the game camera, so it is flattened to 0 to
			// keep the arrow on the UI plane.
			worldPosition.z = 0f;
			
			BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition;
		}
	}
	
	/// <summary>
	/// Advances only from CALL_LEGIONARY and clears pending placements and selections, so the next
	/// troop step starts with nothing chosen.
	/// </summary>
	public void OnLegionaryDeploy()
	{
		if (_tutorialState == TUTORIAL_STATE.CALL_LEGIONARY)
		{
			ChangeState(TUTORIAL_STATE.CALL_AUXILIARY);
			BattleModeHUD._pInstance.CancelAllExistingPlacements();
			TroopStockOverlay.Instance.ClearSelections();
		}
		// Outside the if, so any legionary deploy during the tutorial triggers a bar refresh on
		// the next frame.
		_wantBarRefresh = true;
	}
	
	/// <summary>
	/// Same as the legionary handler, but for CALL_AUXILIARY and the auxiliary deploy point.
	/// </summary>
	public void OnAuxiliaryButtonPressed()
	{
		if (_tutorialState == TUTORIAL_STATE.CALL_AUXILIARY)
		{
			_readyToDeployTroop = true;
			CameraManager.Instance.TweenTo(TUTORIAL_UNIT_DEPLOY_POS, 1f, Easing.EaseType.InOutQuad);
			
			Vector3 arrowPosition = auxiliaryDeployPos.position;
			Vector3 screenPosition = CameraManager.Instance.camera.WorldToViewportPoint(arrowPosition);
			Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(screenPosition);
			worldPosition.z = 0f;
			
			BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition;
		}
	}
	
	/// <summary>
	/// Advances only from CALL_AUXILIARY to CALL_VELITE; the refresh request is made in every
	/// state.
	/// </summary>
	public void OnAuxiliaryDeploy()
	{
		if (_tutorialState == TUTORIAL_STATE.CALL_AUXILIARY)
		{
			ChangeState(TUTORIAL_STATE.CALL_VELITE);
			BattleModeHUD._pInstance.CancelAllExistingPlacements();
			TroopStockOverlay.Instance.ClearSelections();
		}
		_wantBarRefresh = true;
	}
	
	/// <summary>
	/// Same as the legionary handler, but for CALL_VELITE and the velite deploy point.
	/// </summary>
	public void OnVeliteButtonPressed()
	{
		if (_tutorialState == TUTORIAL_STATE.CALL_VELITE)
		{
			_readyToDeployTroop = true;
			CameraManager.Instance.TweenTo(TUTORIAL_UNIT_DEPLOY_POS, 1f, Easing.EaseType.InOutQuad);
			
			Vector3 arrowPosition = veliteDeployPos.position;
			Vector3 screenPosition = CameraManager.Instance.camera.WorldToViewportPoint(arrowPosition);
			Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(screenPosition);
			worldPosition.z = 0f;
			
			BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition;
		}
	}
	
	/// <summary>
	/// Ends the troop steps by moving to SECOND_WAVE, which hides the arrow and box and releases
	/// the enemies.
	/// </summary>
	public void OnVeliteDeploy()
	{
		if (_tutorialState == TUTORIAL_STATE.CALL_VELITE)
		{
			ChangeState(TUTORIAL_STATE.SECOND_WAVE);
			BattleModeHUD._pInstance.CancelAllExistingPlacements();
			TroopStockOverlay.Instance.ClearSelections();
		}
		_wantBarRefresh = true;
	}
	
	/// <summary>
	/// Same as the other troop handlers, but for CALL_IN_PREMIUM_PIG and the pig deploy point.
	/// </summary>
	public void OnPremiumPigButtonPressed()
	{
		if (_tutorialState == TUTORIAL_STATE.CALL_IN_PREMIUM_PIG)
		{
			_readyToDeployTroop = true;
			CameraManager.Instance.TweenTo(TUTORIAL_UNIT_DEPLOY_POS, 1f, Easing.EaseType.InOutQuad);
			
			Vector3 arrowPosition = pigDeployPos.position;
			Vector3 screenPosition = CameraManager.Instance.camera.WorldToViewportPoint(arrowPosition);
			Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(screenPosition);
			worldPosition.z = 0f;
			
			BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition;
		}
	}
	
	/// <summary>
	/// Advances only from CALL_IN_PREMIUM_PIG: it hides the arrow, releases the enemies and enters
	/// WRAP_UP; unlike the troop deploys, it asks for no bar refresh.
	/// </summary>
	public void OnPremiumPigDeploy()
	{
		if (_tutorialState == TUTORIAL_STATE.CALL_IN_PREMIUM_PIG)
		{
			BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = false;
			_enemiesCanMove = true;
			ChangeState(TUTORIAL_STATE.WRAP_UP);
			BattleModeHUD._pInstance.CancelAllExistingPlacements();
			TroopStockOverlay.Instance.ClearSelections();
		}
	}
	
	/// <summary>
	/// Swaps the arrow that pointed at the ability button for a down-arrow over the Hold the Line
	/// deploy point; the projection is done once here and is not repeated per frame.
	/// </summary>
	public void OnHoldTheLineButtonPress()
	{
		if (_tutorialState == TUTORIAL_STATE.HIGHLIGHT_HOLD_THE_LINE)
		{
			Vector3 arrowPosition = holdTheLineDeployPos.position;
			Vector3 screenPosition = CameraManager.Instance.camera.WorldToViewportPoint(arrowPosition);
			Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(screenPosition);
			worldPosition.z = 0f;
			
			BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
			BattleModeHUD._pInstance._tutorialArrowHoldTheLine.enabled = false;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition;
		}
	}
	
	/// <summary>
	/// Arms the pig countdown; UpdateHoldTheLine moves to CALL_IN_PREMIUM_PIG WAIT_UNTIL_SHOW_PIG
	/// seconds later, while the enemies keep moving.
	/// </summary>
	public void OnHoldTheLineFormationMade()
	{
		if (_tutorialState == TUTORIAL_STATE.HIGHLIGHT_HOLD_THE_LINE)
		{
			BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = false;
			BattleModeHUD._pInstance._tutorialBoxWidget.TweenOut(false);
			_enemiesCanMove = true;
			_holdTheLineTimer = WAIT_UNTIL_SHOW_PIG;
		}
	}
	
	#endregion
	
	#region Private Methods
	
	/// <summary>
	/// Switches the box widget to its "Default" anchor set; TryChangeSet's result is not checked.
	/// </summary>
	private void SetTutorialBoxWidgetAnchorsToMid()
	{
		ScreenObjectTransitionWidget tutorialWidget = BattleModeHUD._pInstance._tutorialBoxWidget;
		tutorialWidget.TryChangeSet("Default");
	}
	
	private void SetTutorialBoxWidgetAnchorsToTop()
	{
		ScreenObjectTransitionWidget tutorialWidget = BattleModeHUD._pInstance._tutorialBoxWidget;
		tutorialWidget.TryChangeSet("Top");
	}
	
	/// <summary>
	/// Returns the localised text, or the key itself when the lookup gives null or empty, with the
	/// two escape sequences turned into a plain apostrophe.
	/// </summary>
	private string Localize(string key)
	{
		string localized = LocalisationFacade.Instance.GetString(key);
		if (localized == string.Empty || localized == null)
			return key;
		
		localized = localized.Replace ("%u2018", "'");
		localized = localized.Replace ("%u2019", "'");
		
		return localized;	
	}
	
	/// <summary>
	/// Opening state: enemies move and the camera is locked until USE_FINGER_TO_PAN unlocks it.
	/// </summary>
	private void StartWaitingForBarbarians()
	{
		_enemiesCanMove = true;
		_playerCanMoveCamera = false;
	}
	
	private void UpdateWaitingForBarbarians()
	{
		// For example, a state entered at Time.time 3.0 moves on at the first frame after 8.0,
		// freezing the enemies before the officer intro.
		if (Time.time - _stateStartTime > BARBARIAN_WAIT_DELAY)
		{
			_enemiesCanMove = false;
			ChangeState(TUTORIAL_STATE.OFFICER_INTRO);
		}
	}
	
	/// <summary>
	/// Shows the box at the top with the intro text and points down-arrows 0 and 1 at two units
	/// lifted two units up, using the same world-to-UI projection as the troop steps.
	/// </summary>
	private void StartOfficerIntro()
	{
		SetTutorialBoxWidgetAnchorsToTop();
		BattleModeHUD._pInstance._tutorialBoxWidget.TweenIn(false);
		BattleModeHUD._pInstance.EnableTutorialArrowBounces();
		BattleModeHUD._pInstance._tutorialBoxButton.isEnabled = true;
		
		BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
		BattleModeHUD._pInstance._tutorialDownArrows[1].enabled = true;
		
		Vector3 wPos0 = BattleGameplayController._pInstance._pCatoRef.transform.position + Vector3.up * 2f;
		Vector3 wPos1 = BattleGameplayController._pInstance._pMacroRef.transform.position + Vector3.up * 2f;
		
		Vector3 arrowPosition0 = CameraManager.Instance.camera.WorldToViewportPoint(wPos0);
		Vector3 arrowPosition1 = CameraManager.Instance.camera.WorldToViewportPoint(wPos1);

		Vector3 worldPosition0 = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(arrowPosition0);
		Vector3 worldPosition1 = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(arrowPosition1);
		
		worldPosition0.z = 0f;
		worldPosition1.z = 0f;
		
		BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition0;
		BattleModeHUD._pInstance._tutorialDownArrows[1].transform.position = worldPosition1;
		
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_OFFICER_INTRO_TEXT);
	}
	
	/// <summary>
	/// No per-frame work; within this class, only OnTutorialDismiss moves it on, to YOUR_OBJECTIVE.
	/// </summary>
	private void UpdateOfficerIntro()
	{
		
	}
	
	/// <summary>
	/// Pans to the enemy view; arrows 0 and 1, still on from the intro, are re-aimed by
	/// UpdateYourObjective while the pan runs.
	/// </summary>
	private void StartYourObjective()
	{
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_YOUR_OBJECTIVE_TEXT);
		CameraManager.Instance.TweenTo(TUTORIAL_BARBARIAN_CAMERA_POS, 1f, Easing.EaseType.InOutQuad);
	}
	
	/// <summary>
	/// Re-projects only while the camera counts as moving, because screen positions taken before or
	/// during the pan go stale as it moves.
	/// </summary>
	private void UpdateYourObjective()
	{
		if (CameraManager.Instance._pConsideredMoving)
		{
			// Capped at two because only arrows 0 and 1 are used: with one tribesman only arrow 0
			// moves, and with none no arrow moves.
			int numToShowArrowsFrom = Mathf.Min(TribeActorBase._pTribesmen.Count, 2);
			
			for (int i = 0; i < numToShowArrowsFrom; i++)
			{
				Vector3 wPos = TribeActorBase._pTribesmen[i].transform.position + Vector3.up * 2f;
				Vector3 arrowPosition = CameraManager.Instance.camera.WorldToViewportPoint(wPos);
				Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(arrowPosition);
				worldPosition.z = 0f;
				
				BattleModeHUD._pInstance._tutorialDownArrows[i].transform.position = worldPosition;
			}
		}
	}
	
	/// <summary>
	/// Unlocks camera panning and hides both down-arrows; it waits for a dismissal to reach
	/// FIRST_WAVE.
	/// </summary>
	private void StartUseFingerToPan()
	{
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_USE_FINGER_TO_PAN);
		_playerCanMoveCamera = true;
		
		BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = false;
		BattleModeHUD._pInstance._tutorialDownArrows[1].enabled = false;
	}
	
	private void UpdateUseFingerToPan()
	{
		
	}
	
	/// <summary>
	/// Refreshes the troop bar right away, hides the box and lets the first wave advance.
	/// </summary>
	private void StartFirstWave()
	{
		TroopStockOverlay.Instance.RefreshTutorialButtons();
		BattleModeHUD._pInstance._tutorialBoxWidget.TweenOut(false);
		_enemiesCanMove = true;
	}
	
	private void UpdateFirstWave()
	{
		// Sets the flag every frame once at least two enemies are down; the Update countdown then
		// fires the transition to HIGHLIGHT_TOGGLE_PRE once.
		if (BattleGameplayController._pInstance._pNumEnemiesDefeated >= 2)
		{
			_wantOfficerToggle = true;
		}
	}
	
	/// <summary>
	/// Entered from ARCHER_WAVE: pans to the deploy view, shows the box with the wave indicator
	/// arrow and freezes the enemies until the troop steps finish.
	/// </summary>
	private void StartSendInReinforcements()
	{
		CameraManager.Instance.TweenTo(TUTORIAL_UNIT_DEPLOY_POS, 1f, Easing.EaseType.InOutQuad);
		
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_SEND_IN_REINFORCEMENTS);
		BattleModeHUD._pInstance._tutorialBoxWidget.TweenIn(false);
		WaveHudIndicator.Instance._waveIndicatorTutorialArrow.enabled = true;
		BattleModeHUD._pInstance._tutorialBoxButton.isEnabled = true;
		
		_enemiesCanMove = false;
	}
	
	private void UpdateSendInReinforcements()
	{
		
	}
	
	/// <summary>
	/// Hides the wave indicator arrow and changes the text; the next dismissal leads to
	/// CALL_LEGIONARY.
	/// </summary>
	private void StartCallInTroops()
	{
		WaveHudIndicator.Instance._waveIndicatorTutorialArrow.enabled = false;
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_CALL_IN_TROOPS);
		
	}
	
	private void UpdateCallInTroops()
	{
		
	}
	
	/// <summary>
	/// Shows the tutorial HUD pieces, freezes the enemies and shows a dismissable box ahead of the
	/// toggle step.
	/// </summary>
	private void StartToggleHighlightPre()
	{
		BattleModeHUD._pInstance.ShowTutorialHud();
		TroopStockOverlay.Instance.ShowTutorialHud();
			
		_enemiesCanMove = false;
		
		BattleModeHUD._pInstance._tutorialBoxWidget.TweenIn(false);
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_OFFICER_TOGGLE_PRE);
		BattleModeHUD._pInstance._tutorialBoxButton.isEnabled = true;
	}
	
	private void UpdateToggleHighlightPre()
	{
		
	}
	
	/// <summary>
	/// Pans to the archer view and disables the dismiss button, so the step normally ends in
	/// OnOfficerModeSwitched; each switch button is enabled only if its officer is not defeated.
	/// </summary>
	private void StartToggleHighlight()
	{
		CameraManager.Instance.TweenTo(TUTORIAL_VIEW_ARCHER, 1f, Easing.EaseType.InOutQuad);
	
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_OFFICER_TOGGLE);
		BattleModeHUD._pInstance._tutorialBoxButton.isEnabled = false;
		_canUseToggle = true;
		
		BattleModeHUD._pInstance._tutorialArrowsToggleButtons[0].enabled = true;
		BattleModeHUD._pInstance._tutorialArrowsToggleButtons[1].enabled = true;
		
		BattleModeHUD._pInstance.catoSwitchModebutton.isEnabled = !BattleGameplayController._pInstance._pCatoDefeated;
		BattleModeHUD._pInstance.macroSwitchModeButton.isEnabled = !BattleGameplayController._pInstance._pMacroDefeated;
	}
	
	private void UpdateToggleHighlight()
	{
		
	}
	
	/// <summary>
	/// Hides the arrows that pointed at the toggle buttons; enemies were already released by
	/// OnOfficerModeSwitched.
	/// </summary>
	private void StartArcherWave()
	{
		BattleModeHUD._pInstance._tutorialArrowsToggleButtons[0].enabled = false;
		BattleModeHUD._pInstance._tutorialArrowsToggleButtons[1].enabled = false;
	}
	
	private void UpdateArcherWave()
	{
		// Moves to SEND_IN_REINFORCEMENTS once the defeated count reaches 3.
		if (BattleGameplayController._pInstance._pNumEnemiesDefeated >= 3)
		{
			ChangeState(TUTORIAL_STATE.SEND_IN_REINFORCEMENTS);
		}
	}
	
	/// <summary>
	/// Opens the legionary gate, refreshes the bar so the button appears, and parks arrow 0 on that
	/// stock button's anchor; without the button, _readyToDeployTroop keeps its earlier value.
	/// </summary>
	private void StartCallInLegionary()
	{
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_CALL_LEGIONARY);
		BattleModeHUD._pInstance._tutorialBoxButton.isEnabled = false;
		
		BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
		
		_canUseLegionary = true;
		
		TroopStockOverlay.Instance.RefreshTutorialButtons();
		
		TroopStockButton stockButton = TroopStockOverlay.Instance.FindTroopStockButton("LEGIONARY");
		
		if (stockButton)
		{
			_readyToDeployTroop = false;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = stockButton.tutorialButtonAnchor.position;
		}
	}
	
	/// <summary>
	/// Re-projects the arrow onto the legionary deploy point while the camera pans after the button
	/// press; before the press, the arrow stays where StartCallInLegionary put it.
	/// </summary>
	private void UpdateCallInLegionary()
	{
		if (CameraManager.Instance._pConsideredMoving && _readyToDeployTroop)
		{
			
			Vector3 arrowPosition = legionaryDeployPos.position;
			Vector3 screenPosition = CameraManager.Instance.camera.WorldToViewportPoint(arrowPosition);
			Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(screenPosition);
			worldPosition.z = 0f;
			
			BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition;
		}
	}
	
	/// <summary>
	/// Like StartCallInLegionary, but for the auxiliary button.
	/// </summary>
	private void StartCallInAuxiliary()
	{
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_CALL_AUXILIARY);
		
		_canUseAuxiliary = true;
		
		TroopStockOverlay.Instance.RefreshTutorialButtons();
		
		TroopStockButton stockButton = TroopStockOverlay.Instance.FindTroopStockButton("AUXILIARY");
		
		if (stockButton)
		{
			_readyToDeployTroop = false;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = stockButton.tutorialButtonAnchor.position;
		}
	}
	
	/// <summary>
	/// While the camera moves, follows the deploy point after the button press, or the stock button
	/// anchor before it.
	/// </summary>
	private void UpdateCallInAuxiliary()
	{
		if (CameraManager.Instance._pConsideredMoving)
		{
			if (_readyToDeployTroop)
			{
				Vector3 arrowPosition = auxiliaryDeployPos.position;
				Vector3 screenPosition = CameraManager.Instance.camera.WorldToViewportPoint(arrowPosition);
				Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(screenPosition);
				worldPosition.z = 0f;
			
				BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
				BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition;
			}
			else
			{
				TroopStockButton stockButton = TroopStockOverlay.Instance.FindTroopStockButton("AUXILIARY");
		
				if (stockButton)
					BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = stockButton.tutorialButtonAnchor.position;	
			}
		}
	}
	
	/// <summary>
	/// Like StartCallInLegionary, but looks up the velite button.
	/// </summary>
	private void StartCallInVelite()
	{
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_CALL_VELITE);
		
		_canUseVelite = true;
		
		TroopStockOverlay.Instance.RefreshTutorialButtons();
		
		TroopStockButton stockButton = TroopStockOverlay.Instance.FindTroopStockButton("VELITES");
		
		if (stockButton)
		{
			_readyToDeployTroop = false;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = stockButton.tutorialButtonAnchor.position;
		}
	}
	
	/// <summary>
	/// Same arrow tracking as UpdateCallInAuxiliary, against the velite deploy point and stock
	/// button.
	/// </summary>
	private void UpdateCallInVelite()
	{
		if (CameraManager.Instance._pConsideredMoving)
		{
			if (_readyToDeployTroop)
			{
				Vector3 arrowPosition = veliteDeployPos.position;
				Vector3 screenPosition = CameraManager.Instance.camera.WorldToViewportPoint(arrowPosition);
				Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(screenPosition);
				worldPosition.z = 0f;
			
				BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
				BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition;
			}
			else
			{
				TroopStockButton stockButton = TroopStockOverlay.Instance.FindTroopStockButton("VELITES");
		
				if (stockButton)
					BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = stockButton.tutorialButtonAnchor.position;	
			}
		}
	}
	
	/// <summary>
	/// Hides arrow and box and lets the second wave advance.
	/// </summary>
	private void StartSecondWave()
	{
		BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = false;
		BattleModeHUD._pInstance._tutorialBoxWidget.TweenOut(false);
		_enemiesCanMove = true;
	}
	
	private void UpdateSecondWave()
	{
		// Waits for six defeated enemies before highlighting the ability area.
		if (BattleGameplayController._pInstance._pNumEnemiesDefeated >= 6)
			ChangeState(TUTORIAL_STATE.HIGHLIGHT_ABILITY_HUD);
	}
	
	/// <summary>
	/// Freezes the enemies, shows a dismissable box and swaps the toggle arrows for the two
	/// ability-area arrows.
	/// </summary>
	private void StartHighlightAbility()
	{
		BattleModeHUD._pInstance._tutorialBoxWidget.TweenIn(false);
		BattleModeHUD._pInstance._tutorialBoxButton.isEnabled = true;
		_enemiesCanMove = false;
		
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_OFFICER_ABILITY);
		
		BattleModeHUD._pInstance._tutorialArrowsToggleButtons[0].enabled = false;
		BattleModeHUD._pInstance._tutorialArrowsToggleButtons[1].enabled = false;
		
		BattleModeHUD._pInstance._tutorialArrowsAbilityArea[0].enabled = true;
		BattleModeHUD._pInstance._tutorialArrowsAbilityArea[1].enabled = true;
	}
	
	private void UpdateHighlightAbility()
	{
		
	}
	
	/// <summary>
	/// Opens the ability gate, disables the dismiss button, and leaves a single arrow on the Hold
	/// the Line button; OnHoldTheLineButtonPress and OnHoldTheLineFormationMade drive the rest.
	/// </summary>
	private void StartHoldTheLine()
	{
		_canUseAbilities = true;
		// BeginTutorial switched the ability buttons off; the one this step points at comes back on.
		BattleModeHUD._pInstance.macroButtons[0].setEnabled(true);
		
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_HOLD_THE_LINE);
		BattleModeHUD._pInstance._tutorialBoxButton.isEnabled = false;
		
		BattleModeHUD._pInstance._tutorialArrowsAbilityArea[0].enabled = false;
		BattleModeHUD._pInstance._tutorialArrowsAbilityArea[1].enabled = false;
		
		BattleModeHUD._pInstance._tutorialArrowHoldTheLine.enabled = true;
	}
	
	private void UpdateHoldTheLine()
	{
		// Not armed until the formation is made; BeginTutorial also resets this sentinel.
		if (_holdTheLineTimer == -1)
			return;
		
		_holdTheLineTimer -= Time.deltaTime;
		// An overshoot still fires: for example 0.01 minus a 0.016 frame gives -0.006, which is at
		// most 0.
		if (_holdTheLineTimer <= 0)
		{
			ChangeState(TUTORIAL_STATE.CALL_IN_PREMIUM_PIG);
		}
		
	}
	
	/// <summary>
	/// Freezes the enemies, shows the pig text, opens the pig gate and parks arrow 0 on the pig
	/// stock button.
	/// </summary>
	private void StartCallInPremiumPig()
	{
		_enemiesCanMove = false;
		BattleModeHUD._pInstance._tutorialBoxLabel.text = Localize(TUTORIAL_USE_PREMIUM_PIG);
		BattleModeHUD._pInstance._tutorialBoxWidget.TweenIn(false);
		
		_canUsePigs = true;
		
		TroopStockOverlay.Instance.RefreshTutorialButtons();
		
		BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
		
		TroopStockButton stockButton = TroopStockOverlay.Instance.FindTroopStockButton("BURNING_PIGS");
		
		if (stockButton)
		{
			_readyToDeployTroop = false;
			BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = stockButton.tutorialButtonAnchor.position;
		}
	}
	
	/// <summary>
	/// Same arrow tracking as the troop steps, against the pig deploy point and the pig stock
	/// button.
	/// </summary>
	private void UpdateCallInPremiumPig()
	{
		if (CameraManager.Instance._pConsideredMoving)
		{
			if (_readyToDeployTroop)
			{
				Vector3 arrowPosition = pigDeployPos.position;
				Vector3 screenPosition = CameraManager.Instance.camera.WorldToViewportPoint(arrowPosition);
				Vector3 worldPosition = BattleModeHUD._pInstance.uiCameraRef.cachedCamera.ViewportToWorldPoint(screenPosition);
				worldPosition.z = 0f;
			
				BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = true;
				BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = worldPosition;
			}
			else
			{
				TroopStockButton stockButton = TroopStockOverlay.Instance.FindTroopStockButton("BURNING_PIGS");
		
				if (stockButton)
					BattleModeHUD._pInstance._tutorialDownArrows[0].transform.position = stockButton.tutorialButtonAnchor.position;	
			}
		}
	}
	
	/// <summary>
	/// Final state: hides the arrow and box and leaves the enemies free; no further transition
	/// exists.
	/// </summary>
	private void StartWrapUp()
	{
		BattleModeHUD._pInstance._tutorialDownArrows[0].enabled = false;
		BattleModeHUD._pInstance._tutorialBoxWidget.TweenOut(false);
		_enemiesCanMove = true;
	}
	
	private void UpdateWrapUp()
	{
		
	}
	
	#endregion
}
