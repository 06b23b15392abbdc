/*
 * Drives the in-battle heads-up display for two commanders, Cato and Macro: their health bars,
 * stance toggles and three ability buttons each, plus troop deployment, the gem counter and the
 * tutorial arrows. Buttons only arm a pending action by setting one of four placement flags, and
 * Update later turns the next untouched click on the battlefield into a physics raycast that
 * deploys a troop, plants a banner, fires a barrage or forms a line. The flags, the shared frame
 * delay and the ability button highlights are reset together by CancelAllExistingPlacements.
 * ShowScreen must run first, because it builds the particle pools and registers the static
 * instance through OnShowScreen.
 */
using UnityEngine;

public class BattleModeHUD : ProjectScreenBase
{
	public enum eCommanderMode { BLOCKER, MELEE };

	/// <summary>
	/// Number of Update calls to skip after a button arms a placement. Without this gap, the click
	/// that pressed the button could also be read as the battlefield tap.
	/// </summary>
	private const int DELAY_FRAMES = 2;
	/// <summary>
	/// Seconds used as the exit delay whenever the flow leaves from the battle HUD location itself.
	/// It replaces any delay the caller passes in.
	/// </summary>
	private const float END_GAME_DELAY_TIME = 3.0f;
	/// <summary>
	/// Each resource type gets this many particle systems, reused in rotation by
	/// GiveRandomResourceAtLocation.
	/// </summary>
	private const int PARTICLE_POOL_SIZE = 3;
	private const string POINTER_PREFAB = "Pointer";
	private const string HUD_LOCATION = "FrontEndFlow.BattleFlow.BattleModeHUD";

	public string modeBlockSpriteName = "special_defense";
	public string modeMeleeSpriteName = "special_attack";

	// basic member data
	private static BattleModeHUD _instance;

	/// <summary>
	/// Only one of these four flags is meant to be true at a time. Each arming method calls
	/// CancelAllExistingPlacements before setting its own flag.
	/// </summary>
	private bool _isPlacingTroops = false;
	private bool _isPlacingBanner = false;
	private bool _isPlacingBarrage = false;
	private bool _isCreatingFormation = false;

	/// <summary>
	/// Prefab name, TroopData and default behaviours for the troop being deployed. They are filled
	/// together by PrepareDeployTroop and read on each successful tap.
	/// </summary>
	private string _troopsToPlace = string.Empty;
	private eBehaviourProject _desiredSoldierAttackType;
	private eBehaviourProject _desiredSoldierMoveType;

	/// <summary>
	/// Current stance per commander, kept in step with the mode icon sprite. Both are reset to
	/// BLOCKER when the screen is shown before gameplay has started.
	/// </summary>
	private eCommanderMode _modeCato = eCommanderMode.BLOCKER;
	private eCommanderMode _modeMacro = eCommanderMode.BLOCKER;

	public UISprite modeIconCato;
	public UISprite modeIconMacro;

	public UISprite macroHealth;
	public UISprite catoHealth;

	public UISprite macroDeath;
	public UISprite catoDeath;

	public UISprite macroHealthFlash;
	public UISprite catoHealthFlash;

	public Color fullHealth;
	public Color noHealth;


	public GameObject particleRefCoins;
	public GameObject particleRefFood;
	public GameObject particleRefWood;

	public UICamera uiCameraRef;
	public UIButton[] allGameplayButtons;
	public RepeatingFracAnim[] tutorialArrowBounceAnims;
	public UIButton[] _purchaseGemButtons;
	public UIButton catoSwitchModebutton;
	public UIButton macroSwitchModeButton;
	public HealthBarManager _healthBarManager = null;

	private TroopData _requestedTroopData;

	/// <summary>
	/// Counts down once per Update before a tap can be acted on. It is set to DELAY_FRAMES by every
	/// method that arms a placement.
	/// </summary>
	private int _delayFrames = 0;
	/// <summary>
	/// Starts at 0, so a display value of 0 leaves the label's initial text in place until the
	/// value first changes.
	/// </summary>
	private int _cachedGemValue = 0;

	public AbilityButton[] catoButtons;
	public AbilityButton[] macroButtons;

	public UISprite[] catoAbilitySprites;
	public UISprite[] macroAbilitySprites;

	public UILabel currentGemLabel;

	public ScreenObjectTransitionWidget _tutorialBoxWidget;
	public UILabel _tutorialBoxLabel;
	public Transform _tutorialBoxAnchorMid;
	public Transform _tutorialBoxAnchorTop;
	public UIButton _tutorialBoxButton;

	public UISprite[] _tutorialDownArrows;
	public UISprite[] _tutorialArrowsToggleButtons;
	public UISprite[] _tutorialArrowsAbilityArea;
	public UISprite _tutorialArrowHoldTheLine;

	private ScreenObjectTransitionWidget[] _screenTransitionWidgets;

	/// <summary>
	/// Pools of DELAY-free, reusable effects created in ShowScreen, with one rotating index per
	/// pool below.
	/// </summary>
	private ParticleSystem[] _particlesCoins;
	private ParticleSystem[] _particlesFood;
	private ParticleSystem[] _particlesWood;

	private int _curParticleCoin = 0;
	private int _curParticleWood = 0;
	private int _curParticleFood = 0;

	public static BattleModeHUD _pInstance
	{
		get { return _instance; }
	}

	/// <summary>
	/// True only for commander abilities waiting for a tap. Troop placement is deliberately
	/// excluded.
	/// </summary>
	public bool _pIsPlacingAbility
	{
		get { return _isPlacingBanner || _isPlacingBarrage || _isCreatingFormation; }
	}

	/// <summary>
	/// The array index ties each button to its handler: cato 0/1/2 go with
	/// HealFriendlyTroopsButton, PlaceRallyBannerButton and FireArrowBarrageButton, and macro 0/1/2
	/// go with HoldTheLineButton, IncreaseATKButton and DecapitateButton. The same keys are also
	/// used as time event names.
	/// </summary>
	private void Start()
	{
		macroButtons[0]._abilityKey = "MacroSpecial1";
		macroButtons[1]._abilityKey = "MacroSpecial2";
		macroButtons[2]._abilityKey = "MacroSpecial3";

		catoButtons[0]._abilityKey = "CatoSpecial1";
		catoButtons[1]._abilityKey = "CatoSpecial2";
		catoButtons[2]._abilityKey = "CatoSpecial3";
	}

	protected override void Update()
	{
		// Placement input is handled before the base update runs.
		updateSpawning();

		// Update the current gem label whenever it changes
		if (_cachedGemValue != GameDefines.GlobalDefines.Gems._displayValue)
		{
			currentGemLabel.text = GameDefines.GlobalDefines.Gems._displayValue.ToString();
			_cachedGemValue = GameDefines.GlobalDefines.Gems._displayValue;
		}

		// Fades each damage flash at 3 alpha per second. A full flash of alpha 1 is gone after
		// about a third of a second.
		macroHealthFlash.alpha = Mathf.MoveTowards(macroHealthFlash.alpha, 0.0f, Time.deltaTime * 3.0f);
		catoHealthFlash.alpha = Mathf.MoveTowards(catoHealthFlash.alpha, 0.0f, Time.deltaTime * 3.0f);

		base.Update();
	}

	public override void PollUpdate()
	{
		updateAbilityButtons();

		// Gem purchase buttons are live only when billing is initialised, the device is online, no
		// overlay is showing and no tutorial is running. This is re-checked on every poll.
		bool enableGemButtons = Unibiller.Initialised
			&& ExternalMessageHandler.Instance._pIsOnline
		 && !ProjectScreenBase._pIsOverlayShowing
			&& InGameTutorial._pInstance == null;

		foreach (UIButton b in _purchaseGemButtons)
		{
			b.isEnabled = enableGemButtons;
		}
	}

	public override void ShowScreen()
	{
		macroDeath.gameObject.SetActive(false);
		catoDeath.gameObject.SetActive(false);
			
		// The pools are rebuilt on every ShowScreen call, and each pool holds PARTICLE_POOL_SIZE
		// instances of its reference prefab.
		_particlesCoins = new ParticleSystem[PARTICLE_POOL_SIZE];
		_particlesFood = new ParticleSystem[PARTICLE_POOL_SIZE];
		_particlesWood = new ParticleSystem[PARTICLE_POOL_SIZE];

		// Sets the flag that makes the loading screen pause.
		LoadingWQuote.DO_PAUSE_LOADING = true;

		for (int i = 0; i < PARTICLE_POOL_SIZE; i++)
		{
			GameObject particleObject = Instantiate(particleRefCoins) as GameObject;
			_particlesCoins[i] = particleObject.GetComponent<ParticleSystem>();

			particleObject = Instantiate(particleRefFood) as GameObject;
			_particlesFood[i] = particleObject.GetComponent<ParticleSystem>();

			particleObject = Instantiate(particleRefWood) as GameObject;
			_particlesWood[i] = particleObject.GetComponent<ParticleSystem>();
		}

		// All tutorial pointers start hidden. The tutorial turns them on later through
		// EnableTutorialArrowBounces and the public arrow arrays.
		_tutorialBoxWidget.SetToTweenInStartPos();
		for (int i = 0, len = tutorialArrowBounceAnims.Length; i < len; i++)
		{
			tutorialArrowBounceAnims[i].enabled = false;
		}
		for (int i = 0, len = _tutorialDownArrows.Length; i < len; i++)
		{
			_tutorialDownArrows[i].enabled = false;
		}
		for (int i = 0, len = _tutorialArrowsAbilityArea.Length; i < len; i++)
		{
			_tutorialArrowsAbilityArea[i].enabled = false;
		}
		for (int i = 0, len = _tutorialArrowsToggleButtons.Length; i < len; i++)
		{
			_tutorialArrowsToggleButtons[i].enabled = false;
		}
		_tutorialArrowHoldTheLine.enabled = false;
		WaveHudIndicator.Instance._waveIndicatorTutorialArrow.enabled = false;

		foreach (UIButton b in _purchaseGemButtons)
		{
			b.isEnabled = false;
		}

		// With no tutorial, the normal base transition runs. With a tutorial, every child
		// transition widget is parked at its start position and the show callbacks are called
		// directly, so the HUD stays hidden until ShowTutorialHud tweens it in.
		if (InGameTutorial._pInstance == null)
		{
			catoSwitchModebutton.isEnabled = true;
			macroSwitchModeButton.isEnabled = true;
			base.ShowScreen();
		}
		else
		{
			catoSwitchModebutton.isEnabled = false;
			macroSwitchModeButton.isEnabled = false;
			// The only place this array is filled, so ShowTutorialHud works only after a
			// tutorial-mode ShowScreen.
			_screenTransitionWidgets = GetComponentsInChildren<ScreenObjectTransitionWidget>();
			for (int i = 0, len = _screenTransitionWidgets.Length; i < len; i++)
			{
				_screenTransitionWidgets[i].SetToTweenInStartPos();
			}
			OnShowScreen();
			OnScreenShowComplete();
			InGameTutorial._pInstance.BeginTutorial();
		}

		WaveHudIndicator.Instance.Refresh();

		// Clears any placement left armed from a previous battle.
		CancelAllExistingPlacements();
	}

	public void EnableTutorialArrowBounces()
	{
		// Element 0 stands for the state of the whole set, so repeated calls do not re-enable
		// animations that are already running.
		if (tutorialArrowBounceAnims[0].enabled)
		{
			return;
		}
		for (int i = 0, len = tutorialArrowBounceAnims.Length; i < len; i++)
		{
			tutorialArrowBounceAnims[i].enabled = true;
		}
	}

	public void DisableTutorialArrowBounces()
	{
		if (!tutorialArrowBounceAnims[0].enabled)
		{
			return;
		}
		for (int i = 0, len = tutorialArrowBounceAnims.Length; i < len; i++)
		{
			tutorialArrowBounceAnims[i].enabled = false;
		}
	}

	public void ShowTutorialHud()
	{
		for (int i = 0, len = _screenTransitionWidgets.Length; i < len; i++)
		{
			// Only widgets whose first property set asks for auto tween-in are animated. Any
			// others stay at their start position.
			if (_screenTransitionWidgets[i].propertySets[0].autoTweenInOnScreenTransition)
			{
				_screenTransitionWidgets[i].TweenIn(false);
			}
		}
	}

	// ProjectScreenBase
	override protected void OnShowScreen()
	{
		// Registers the static instance read through _pInstance. GiveRandomResourceAtLocation and
		// OnStartGameplay depend on it.
		_instance = this;

		// Before gameplay starts, both stances are reset to BLOCKER and all gameplay buttons stay
		// disabled until OnStartGameplay turns them on.
		if (!BattleGameplayController._pInstance._pGameplayStarted)
		{
			_modeMacro = eCommanderMode.BLOCKER;
			_modeCato = eCommanderMode.BLOCKER;
			modeIconCato.spriteName = modeBlockSpriteName;
			modeIconMacro.spriteName = modeBlockSpriteName;
			SetGameplayButtonsEnabled(false);
		}
	}

	override protected void OnScreenShowComplete()
	{
		// Tells the gameplay controller that the HUD has finished showing. In tutorial mode this
		// runs straight from ShowScreen.
		BattleGameplayController._pInstance.OnHUDScreenReady();
	}

	public void OnGameWon()
	{
		SetGameplayButtonsEnabled(false);

		// Make the surviving troops disperse:
		if (!SkirmishManager.Instance._pIsSkirmishMode)
		{
			BattleGameplayController._pInstance.ReturnTroopsToPool();
		}

		// The tutorial check comes first, so a tutorial battle ends on TutorialComplete even when
		// skirmish mode is set.
		if (InGameTutorial._pInstance != null)
		{
			DialogeOverlay._nextDialogue = "TutorialEnd";
			navigate("TutorialComplete", false);
		}
		else if (SkirmishManager.Instance._pIsSkirmishMode)
		{
			navigate("WaveComplete", false);
		}
		else
		{
			navigate("Victory", false);
		}
	}

	public void OnGameLost()
	{
		SetGameplayButtonsEnabled(false);
		BattleGameplayController._pInstance.ReturnTroopsToPool();

		if (InGameTutorial._pInstance != null)
		{
			DialogeOverlay._nextDialogue = "TutorialEnd";
			navigate("TutorialComplete", false);
		}
		else if (SkirmishManager.Instance._pIsSkirmishMode)
		{
			navigate("SkirmishResults", false);
		}
		else
		{
			navigate("Defeat", false);
		}
	}

	public void OnCatoDeath()
	{
		catoDeath.gameObject.SetActive(true);
		DisableCatoButtons();
	}

	public void OnMacroDeath()
	{
		macroDeath.gameObject.SetActive(true);
		DisableMacroButtons();
	}

	public override float ExitScreen(string flowLinkOnComplete, float additionalDelay)
	{
		// Leaving from any other location uses the base timing. Leaving from the battle HUD waits
		// END_GAME_DELAY_TIME, so passing 0.5 still gives an exit delay of 3 seconds.
		if (Facades<FlowFacade>.Instance.CurrentLocation != HUD_LOCATION)
		{
			return base.ExitScreen(flowLinkOnComplete, additionalDelay);
		}
		
		base.ExitScreen(flowLinkOnComplete, END_GAME_DELAY_TIME);
		return END_GAME_DELAY_TIME;
	}

	public override float getExitTime()
	{
		// Must stay consistent with ExitScreen, so callers see the same delay that ExitScreen
		// applies.
		return Facades<FlowFacade>.Instance.CurrentLocation != HUD_LOCATION
			? base.getExitTime()
			: END_GAME_DELAY_TIME;
	}

	public void OnTutorialDismiss()
	{
		if (InGameTutorial._pInstance == null)
		{
			return;
		}
		InGameTutorial._pInstance.OnTutorialDismiss();
		SoundGUIPress();
	}

	public void OnAddGemsPressed()
	{
		// Uses the same conditions as PollUpdate, plus a check that the game is not paused. A tap
		// that reaches this method while those conditions fail does nothing.
		bool enableGemButtons = Unibiller.Initialised
			&& ExternalMessageHandler.Instance._pIsOnline
		&& !ProjectScreenBase._pIsOverlayShowing
			&& InGameTutorial._pInstance == null
			&& !BattleGameplayController._pInstance._pPaused;

		if (!enableGemButtons)
		{
			return;
		}

		// Gameplay buttons are disabled before entering the shop flow. OnResumeGameplay turns them
		// back on.
		SetGameplayButtonsEnabled(false);

		SoundGUIPress();
		BattleGameplayController._pInstance.OnShopButton();
		navigate("BattleShopFlow", true);
	}

	public void SetCatoHealth()
	{
		float amount = 0f;

		// Without a controller or commander, the amount stays 0 and the bar shows empty.
		if (BattleGameplayController._pInstance != null && BattleGameplayController._pInstance._pCatoRef != null)
		{
			amount = BattleGameplayController._pInstance._pCatoRef._pHealth / BattleGameplayController._pInstance._pCatoRef._pHealthMax;
		}

		catoHealth.fillAmount = amount;
		// The bar color is blended by the health fraction. At 0.25 it sits one quarter of the way
		// from noHealth to fullHealth.
		catoHealth.color = Color.Lerp(noHealth, fullHealth, amount);
		catoHealthFlash.fillAmount = amount;
	}

	public void SetMacroHealth()
	{
		float amount = 0f;

		if (BattleGameplayController._pInstance != null && BattleGameplayController._pInstance._pMacroRef != null)
		{
			amount = BattleGameplayController._pInstance._pMacroRef._pHealth / BattleGameplayController._pInstance._pMacroRef._pHealthMax;
		}

		macroHealth.fillAmount = amount;
		macroHealth.color = Color.Lerp(noHealth, fullHealth, amount);
		macroHealthFlash.fillAmount = amount;
	}

	public void OnCatoTakeDamage()
	{
		SetCatoHealth();
		// The flash takes the bar's new color, and Update then fades its alpha to zero.
		catoHealthFlash.color = catoHealth.color;
	}

	public void OnMacroTakeDamage()
	{
		SetMacroHealth();
		macroHealthFlash.color = macroHealth.color;
	}

	public void OnCatoSwitchMode()
	{
		// Stance changes are ignored before gameplay starts, after this commander is defeated, or
		// while paused. In those cases no sound plays and the tutorial is not notified.
		if (BattleGameplayController._pInstance == null) return;
		if (!BattleGameplayController._pInstance._pGameplayStarted) return;
		if (BattleGameplayController._pInstance._pCatoDefeated) return;
		if (BattleGameplayController._pInstance._pPaused) return;

		// A two-state toggle. The icon, the stored mode and the commander's behaviour change
		// together.
		if (_modeCato == eCommanderMode.BLOCKER)
		{
			_modeCato = eCommanderMode.MELEE;
			modeIconCato.spriteName = modeMeleeSpriteName;
			BattleGameplayController._pInstance._pCatoRef.SwitchToMeleeBehaviour();
		}
		else
		{
			_modeCato = eCommanderMode.BLOCKER;
			modeIconCato.spriteName = modeBlockSpriteName;
			BattleGameplayController._pInstance._pCatoRef.SwitchToBlockerBehaviour();
		}

		if (InGameTutorial._pInstance != null)
		{
			InGameTutorial._pInstance.OnOfficerModeSwitched();
		}

		SoundGUIPress();
	}

	public void OnMacroSwitchMode()
	{
		if (BattleGameplayController._pInstance == null) return;
		if (!BattleGameplayController._pInstance._pGameplayStarted) return;
		if (BattleGameplayController._pInstance._pMacroDefeated) return;
		if (BattleGameplayController._pInstance._pPaused) return;

		if (_modeMacro == eCommanderMode.BLOCKER)
		{
			_modeMacro = eCommanderMode.MELEE;
			modeIconMacro.spriteName = modeMeleeSpriteName;
			BattleGameplayController._pInstance._pMacroRef.SwitchToMeleeBehaviour();
		}
		else
		{
			_modeMacro = eCommanderMode.BLOCKER;
			modeIconMacro.spriteName = modeBlockSpriteName;
			BattleGameplayController._pInstance._pMacroRef.SwitchToBlockerBehaviour();
		}
		if (InGameTutorial._pInstance != null)
		{
			InGameTutorial._pInstance.OnOfficerModeSwitched();
		}

		SoundGUIPress();
	}

	public void PauseButton()
	{
		SoundGUIPress();
		// The button sound plays even if gameplay has not started and nothing else happens.
		if (BattleGameplayController._pInstance._pGameplayStarted)
		{
			BattleGameplayController._pInstance.OnPauseButton();
			navigate("Pause", false);
			SetGameplayButtonsEnabled(false);
		}
	}

	public void OnStartGameplay()
	{
		SetGameplayButtonsEnabled(true);
		// Setting this flag is what allows the stance toggles, troop deployment and pausing to
		// work.
		BattleGameplayController._pInstance._pGameplayStarted = true;

		ChallengeManager.BattleInfo currentBattleInfo = ChallengeManager._pInstance.GetCurrentBattleInfo();

		if (currentBattleInfo != null)
		{
			// Stores how many challenges were complete before this battle, so the results screen
			// can compare against it later.
			Victory_Defeat.NUM_CHALLENGES_PRIOR = currentBattleInfo._pNumChallengesComplete;
		}

		// Per-battle tallies start empty.
		GameDefines.GlobalDefines.TROOPS_LOST.Clear();
		GameDefines.GlobalDefines.ENEMIES_KILLED.Clear();

		_pInstance.SetCatoHealth();
		_pInstance.SetMacroHealth();
	}

	public void OnResumeGameplay()
	{
		SetGameplayButtonsEnabled(true);

		// In a tutorial, gem purchase stays off even after the gameplay buttons are re-enabled.
		if (InGameTutorial._pInstance != null)
		{
			foreach (UIButton b in _purchaseGemButtons)
			{
				b.isEnabled = false;
			}
		}
	}

	public void HealFriendlyTroopsButton()
	{
		// While a CatoSpecial1 time event exists, which the code treats as the cooldown, using the
		// ability costs 5 gems. If the subtraction fails, nothing happens. When no event exists,
		// it is free.
		if (TimeManager.Instance.HasTimeEvent("CatoSpecial1") 
			&& !GameDefines.GlobalDefines.Gems.SubtractFromCurrency(5))
		{
			return;
		}
		// Gem spending is reported only on the charged path, which reaches here only after a
		// successful subtraction.
		if (ChallengeManager._pInstance != null && TimeManager.Instance.HasTimeEvent("CatoSpecial1")) ChallengeManager._pInstance.OnGemsSpent(5);
		
		if (ChallengeManager._pInstance != null)
		{
			ChallengeManager._pInstance.OnOfficerAbilityUsed();
		}

		BattleGameplayController._pInstance.RequestAquilifer();
		catoButtons[0].lockButtonFor(30);
		_pInstance.SetCatoHealth();
		_pInstance.SetMacroHealth();
	}

	public void PlaceRallyBannerButton()
	{
		// Pressing the button again while a banner is armed cancels it instead.
		if (_isPlacingBanner)
		{
			CancelAllExistingPlacements();
			return;
		}

		// Only one rally banner can exist at a time.
		if (CombatSimulation.Instance._pCurrentRallyBanner != null)
		{
			return;
		}

		// This only checks the gem balance. The 7 gems are charged in updateSpawning when the
		// banner is actually placed.
		if (TimeManager.Instance.HasTimeEvent("CatoSpecial2") && !AbilityButton.hasEnoughGems("CatoSpecial2"))
		{
			return;
		}

		CancelAllExistingPlacements();
		catoButtons[1].UpdateHighlight(true);
		_isPlacingBanner = true;
		// The arming sequence is: clear other placements, highlight this button, set the flag,
		// then start the guard frames.
		_delayFrames = DELAY_FRAMES;
		SoundGUIPress();
	}

	public void FireArrowBarrageButton()
	{
		// Works the same way as the banner. A second press cancels, only one barrage can exist at
		// a time, and the 20 gem charge happens at placement.
		if (_isPlacingBarrage)
		{
			CancelAllExistingPlacements();
			return;
		}

		if (CombatSimulation.Instance._pCurrentArrowBarrage != null)
		{
			return;
		}

		if (TimeManager.Instance.HasTimeEvent("CatoSpecial3") && !AbilityButton.hasEnoughGems("CatoSpecial3"))
		{
			return;
		}

		CancelAllExistingPlacements();
		catoButtons[2].UpdateHighlight(true);
		_isPlacingBarrage = true;
		_delayFrames = DELAY_FRAMES;
		SoundGUIPress();
	}

	public void HoldTheLineButton()
	{
		if (_isCreatingFormation)
		{
			CancelAllExistingPlacements();
			return;
		}

		// Only the balance is checked here. The 2 gem charge, or 0 during a tutorial, is applied
		// when the formation is placed.
		if (TimeManager.Instance.HasTimeEvent("MacroSpecial1") && !AbilityButton.hasEnoughGems("MacroSpecial1"))
		{
			return;
		}

		if (InGameTutorial._pInstance != null)
		{
			InGameTutorial._pInstance.OnHoldTheLineButtonPress();
		}
		Debug.Log("--- hold the line! ---");

		CancelAllExistingPlacements();
		macroButtons[0].UpdateHighlight(true);
		macroButtons[0].updateEnabledState();
		_isCreatingFormation = true;
		_delayFrames = DELAY_FRAMES;
		SoundGUIPress();
	}

	public void IncreaseATKButton()
	{
		// The bonus is already at its maximum, so no gems are taken and nothing changes.
		if (BattleGameplayController._pInstance._pCurrentAttackBonus == 3f)
		{
			return;
		}

		// While MacroSpecial2 is on cooldown, using the ability costs 10 gems, taken at the moment
		// of the press.
		if (TimeManager.Instance.HasTimeEvent("MacroSpecial2")
			&& !GameDefines.GlobalDefines.Gems.SubtractFromCurrency(10))
		{
			return;
		}
		if (ChallengeManager._pInstance != null && TimeManager.Instance.HasTimeEvent("MacroSpecial2")) ChallengeManager._pInstance.OnGemsSpent(10);

		// Pressing this ability drops any pending placement.
		CancelAllExistingPlacements();

		if (ChallengeManager._pInstance != null)
		{
			ChallengeManager._pInstance.OnOfficerAbilityUsed();
		}

		if (SFXTriggerManager.Instance != null)
		{
			// The shared dummy object is moved to Cato's position so the AttackBoost effect plays
			// there.
			GameObject dummy = BattleGameplayController._pInstance._pDummyObject;
			dummy.transform.position = BattleGameplayController._pInstance._pCatoRef.transform.position;
			SFXTriggerManager.Instance.Fire("AttackBoost", dummy);
		}

		BattleGameplayController._pInstance._pCurrentAttackBonus = 3f;
		macroButtons[1].lockButtonFor(315);
	}

	public void DecapitateButton()
	{
		if (BattleGameplayController._pInstance._pMacroDefeated)
		{
			return;
		}

		// A spin already in progress blocks a new one before any gems are involved.
		if (BattleGameplayController._pInstance._pMacroRef._pSwirlAttack)
		{
			return;
		}

		CancelAllExistingPlacements();

		Macro currentMacro = BattleGameplayController._pInstance._pMacroRef;

		// These alive checks come before the gem charge, so gems are never taken for a commander
		// who cannot spin.
		if (currentMacro == null) return;
		if (!currentMacro._pIsAlive) return;
		if (currentMacro._pIsDying) return;

		// The 15 gems are subtracted only once Macro is known to be alive to spin.
		if (TimeManager.Instance.HasTimeEvent("MacroSpecial3")
			&& !GameDefines.GlobalDefines.Gems.SubtractFromCurrency(15))
		{
			return;
		}
		if (ChallengeManager._pInstance != null && TimeManager.Instance.HasTimeEvent("MacroSpecial3")) ChallengeManager._pInstance.OnGemsSpent(15);

		if (ChallengeManager._pInstance != null)
		{
			ChallengeManager._pInstance.OnOfficerAbilityUsed();
		}

		BattleGameplayController._pInstance._pMacroRef.SwitchToWhirlwindBehaviour();
		SoundGUIPress();
		macroButtons[2].lockButtonFor(3600);
	}

	public void PrepareDeployTroop(TroopData data)
	{
		// Troop buttons do nothing before OnStartGameplay.
		if (!BattleGameplayController._pInstance._pGameplayStarted)
		{
			return;
		}

		CancelAllExistingPlacements();

		// In a tutorial, the troop name sends a selection event. Names outside these four send
		// nothing.
		if (InGameTutorial._pInstance != null)
		{
			if (data._name == "LEGIONARY")
			{
				InGameTutorial._pInstance.OnLegionaryButtonPressed();
			}
			else if (data._name == "AUXILIARY")
			{
				InGameTutorial._pInstance.OnAuxiliaryButtonPressed();
			}
			else if (data._name == "VELITES")
			{
				InGameTutorial._pInstance.OnVeliteButtonPressed();
			}
			else if (data._name == "BURNING_PIGS")
			{
				InGameTutorial._pInstance.OnPremiumPigButtonPressed();
			}
		}

		_isPlacingTroops = true;
		_troopsToPlace = data._prefabName;
		_requestedTroopData = data;
		_delayFrames = DELAY_FRAMES;

		// Each deployed troop uses the default behaviours from the troop type's combat stats.
		_desiredSoldierAttackType = data._combatStats.defaultAttackBehaviour;
		_desiredSoldierMoveType = data._combatStats.defaultMoveBehaviour;
	}

	public void CancelDeployTroop(TroopData data)
	{
		if (!BattleGameplayController._pInstance._pGameplayStarted)
		{
			return;
		}

		// Clears the prefab name, the stock button highlight and any selections, along with all
		// placement flags.
		_troopsToPlace = string.Empty;
		TroopStockOverlay.Instance.changeHighlightOnButton(data._name, false);
		CancelAllExistingPlacements();
		TroopStockOverlay.Instance.ClearSelections();
	}

	public void OnNextSkirmishWave()
	{
		SetGameplayButtonsEnabled(true);
	}

	private void SetGameplayButtonsEnabled(bool enabled)
	{
		// Health bar tracking follows the enabled state, so it stops when buttons are disabled for
		// pause, shop or game end.
		if (_healthBarManager != null)
		{
			if (enabled)
			{
				_healthBarManager.startTrackingHealth();
			}
			else
			{
				_healthBarManager.stopTrackingHealth();
			}
		}

		for (int i = 0, len = allGameplayButtons.Length; i < len; i++)
		{
			// Empty slots in the inspector array are skipped.
			if (allGameplayButtons[i] == null) continue;
			allGameplayButtons[i].isEnabled = enabled;
		}

		macroButtons[0].setEnabled(enabled);
		macroButtons[1].setEnabled(enabled);
		macroButtons[2].setEnabled(enabled);

		catoButtons[0].setEnabled(enabled);
		catoButtons[1].setEnabled(enabled);
		catoButtons[2].setEnabled(enabled);

		// A defeated commander's buttons are switched off after the loop above, so they stay off.
		if (BattleGameplayController._pInstance != null)
		{
			if (BattleGameplayController._pInstance._pCatoDefeated) DisableCatoButtons();
			if (BattleGameplayController._pInstance._pMacroDefeated) DisableMacroButtons();
		}
	}

	private void DisableCatoButtons()
	{
		for (int i = 0, len = catoButtons.Length; i < len; i++)
		{
			catoButtons[i].setEnabled(false);
		}
		catoSwitchModebutton.isEnabled = false;
	}

	private void DisableMacroButtons()
	{
		for (int i = 0, len = macroButtons.Length; i < len; i++)
		{
			macroButtons[i].setEnabled(false);
		}
		macroSwitchModeButton.isEnabled = false;
	}

	/// <summary>
	/// Called every poll so each ability button can refresh its own enabled state.
	/// </summary>
	private void updateAbilityButtons()
	{
		macroButtons[0].updateEnabledState();
		macroButtons[1].updateEnabledState();
		macroButtons[2].updateEnabledState();

		catoButtons[0].updateEnabledState();
		catoButtons[1].updateEnabledState();
		catoButtons[2].updateEnabledState();
	}

	public void CancelAllExistingPlacements()
	{
		_isPlacingTroops = false;
		_isPlacingBanner = false;
		_isPlacingBarrage = false;
		_isCreatingFormation = false;

		// All six highlights are cleared whether or not that ability was the one armed.
		catoButtons[0].UpdateHighlight(false);
		catoButtons[1].UpdateHighlight(false);
		catoButtons[2].UpdateHighlight(false);
		macroButtons[0].UpdateHighlight(false);
		macroButtons[1].UpdateHighlight(false);
		macroButtons[2].UpdateHighlight(false);
	}

	public void GiveRandomResourceAtLocation(Vector3 loc)
	{
		// Unity's integer Random.Range excludes the maximum. The amount is 1 to 4, and type is 0
		// to 99: 0 to 32 gives coins, 33 to 65 gives food, and 66 to 99 gives wood, for 33, 33 and
		// 34 outcomes.
		int resourceAmount = Random.Range(1, 5);
		int type = Random.Range(0, 100);
		// Converts the world position through the game camera's viewport into the UI camera's
		// world space, then flattens z, so the particle shows up over the matching screen spot.
		Vector3 viewPos = CameraManager.Instance.camera.WorldToViewportPoint(loc);
		Vector3 uiWorldPoint = _instance.uiCameraRef.cachedCamera.ViewportToWorldPoint(viewPos);
		uiWorldPoint.z = 0;

		if (type < 33)
		{
			GameDefines.GlobalDefines.Denarii.AddToCurrency(resourceAmount);
			_particlesCoins[_curParticleCoin].transform.position = uiWorldPoint;
			_particlesCoins[_curParticleCoin].Play();
			// Round-robin reuse: the index wraps from 2 back to 0, so a fourth quick pickup
			// restarts the first effect.
			_curParticleCoin++;
			if (_curParticleCoin >= PARTICLE_POOL_SIZE) _curParticleCoin = 0;
		}
		else if (type < 66)
		{
			GameDefines.GlobalDefines.Food.AddToCurrency(resourceAmount);
			_particlesFood[_curParticleFood].transform.position = uiWorldPoint;
			_particlesFood[_curParticleFood].Play();
			_curParticleFood++;
			if (_curParticleFood >= PARTICLE_POOL_SIZE) _curParticleFood = 0;
		}
		else
		{
			GameDefines.GlobalDefines.Wood.AddToCurrency(resourceAmount);
			_particlesWood[_curParticleWood].transform.position = uiWorldPoint;
			_particlesWood[_curParticleWood].Play();
			_curParticleWood++;
			if (_curParticleWood >= PARTICLE_POOL_SIZE) _curParticleWood = 0;
		}
	}

	private void updateSpawning()
	{
		// Once the game is finished, or both commanders are defeated, every pending placement is
		// cleared on every frame and no tap is processed.
		if (BattleGameplayController._pInstance != null && BattleGameplayController._pInstance._pGameplayFinished)
		{
			CancelAllExistingPlacements();
			return;
		}

		if (BattleGameplayController._pInstance != null && BattleGameplayController._pInstance._pCatoDefeated && BattleGameplayController._pInstance._pMacroDefeated)
		{
			CancelAllExistingPlacements();
			return;
		}

		//there is currently nothing pending
		if (!_isPlacingTroops
		    && !_isPlacingBanner
		    && !_isPlacingBarrage
		    && !_isCreatingFormation
		    && CombatSimulation.Instance._camForRayCast != null)
		{
			return;
		}

		// Guard frames are used to prevent the deploy button and touch input being interpreted as double clicks
		if (_delayFrames > 0)
		{
			_delayFrames--;
			return;
		}

		// A tap counts only on mouse release over no UI widget, and only when the camera is not
		// considered altered. This keeps drags and camera moves from placing things.
		if (UICamera.hoveredObject == null && Input.GetKeyUp(KeyCode.Mouse0) && !CameraManager.Instance._pConsideredAltered)
		{
			Ray ray = CombatSimulation.Instance._camForRayCast.ScreenPointToRay(Input.touches[0].position);
			RaycastHit hit = new RaycastHit();

			// The raycast reaches at most 100 units. A miss consumes the tap but leaves the
			// placement armed.
			if (Physics.Raycast(ray, out hit, 100f))
			{
				//then we are creating troops
				if (_isPlacingTroops)
				{
					CombatSimulation.Instance.PlaceNewTroop(hit.point, _troopsToPlace, _desiredSoldierAttackType, _desiredSoldierMoveType, _requestedTroopData, true);

					if (ChallengeManager._pInstance != null)
					{
						// Challenges are told whether the deployed troop is premium.
						bool isPremium = (_requestedTroopData._troopDisplayStatus == TroopData.eTroopDisplayStatus.PREMIUM);
						ChallengeManager._pInstance.OnSoldierDeployed(isPremium);
					}

					if (InGameTutorial._pInstance != null)
					{
						if (_requestedTroopData._name == "LEGIONARY")
						{
							InGameTutorial._pInstance.OnLegionaryDeploy();
						}
						else if (_requestedTroopData._name == "AUXILIARY")
						{
							InGameTutorial._pInstance.OnAuxiliaryDeploy();
						}
						else if (_requestedTroopData._name == "VELITES")
						{
							InGameTutorial._pInstance.OnVeliteDeploy();
						}
						else if (_requestedTroopData._name == "BURNING_PIGS")
						{
							InGameTutorial._pInstance.OnPremiumPigDeploy();
						}
					}

					GameObject pointer = PrepopulatedObjectPool.Instance.getObject(POINTER_PREFAB);
					if (pointer != null)
					{
						pointer.transform.position = hit.point;
					}
					// Stock is deducted after placement. When it reaches 0, placement ends and the
					// stock overlay selection is cleared, the same as in CancelDeployTroop.
					TroopManager.Instance.DeductTroop(_requestedTroopData);
					if (_requestedTroopData._pNumStock == 0)
					{
						_troopsToPlace = string.Empty;
						TroopStockOverlay.Instance.changeHighlightOnButton(_requestedTroopData._name, false);
						CancelAllExistingPlacements();
						TroopStockOverlay.Instance.ClearSelections();
					}
				}
				else if (_isPlacingBanner)
				{
					if (ChallengeManager._pInstance != null)
					{
						ChallengeManager._pInstance.OnOfficerAbilityUsed();
					}

					GameObject pointer = PrepopulatedObjectPool.Instance.getObject(POINTER_PREFAB);
					if (pointer != null)
					{
						pointer.transform.position = hit.point;
					}
					CombatSimulation.Instance.PlaceNewBanner(hit.point);
					// Ability placements are single use. The flags are cleared before the gem
					// charge and the button lock.
					CancelAllExistingPlacements();
					// The banner's 7 gem cost is charged here, and only if the CatoSpecial2
					// cooldown event exists. The press itself only checked the balance.
					bool onCooldown = TimeManager.Instance.HasTimeEvent("CatoSpecial2");
					if (onCooldown)
					{
						// it wasn't obvious to player that all ability use was charging resource cost only once for cooldown
						// only charge resources if on cooldown, so it was obvious
						GameDefines.GlobalDefines.Gems.SubtractFromCurrency(7);
						if (ChallengeManager._pInstance != null) ChallengeManager._pInstance.OnGemsSpent(7);
					}
					catoButtons[1].lockButtonFor(300);
				}
				else if (_isPlacingBarrage)
				{
					if (ChallengeManager._pInstance != null)
					{
						ChallengeManager._pInstance.OnOfficerAbilityUsed();
					}

					GameObject pointer = PrepopulatedObjectPool.Instance.getObject(POINTER_PREFAB);
					if (pointer != null)
					{
						pointer.transform.position = hit.point;
					}
					CombatSimulation.Instance.PlaceNewBarrage(hit.point);
					CancelAllExistingPlacements();
					// The barrage's 20 gem cost is charged here under the same rule, keyed on
					// CatoSpecial3.
					bool onCooldown = TimeManager.Instance.HasTimeEvent("CatoSpecial3");
					if (onCooldown)
					{
						// it wasn't obvious to player that all ability use was charging resource cost only once for cooldown
						// only charge resources if on cooldown, so it was obvious
						GameDefines.GlobalDefines.Gems.SubtractFromCurrency(20);
						if (ChallengeManager._pInstance != null) ChallengeManager._pInstance.OnGemsSpent(20);
					}
					catoButtons[2].lockButtonFor(3600);
				}
				else if (_isCreatingFormation)
				{
					if (ChallengeManager._pInstance != null)
					{
						ChallengeManager._pInstance.OnOfficerAbilityUsed();
					}

					if (InGameTutorial._pInstance != null)
					{
						InGameTutorial._pInstance.OnHoldTheLineFormationMade();
					}

					GameObject pointer = PrepopulatedObjectPool.Instance.getObject(POINTER_PREFAB);
					if (pointer != null)
					{
						pointer.transform.position = hit.point;
					}
					// The formation is built at the tapped point by the gameplay controller, not
					// by the combat simulation.
					BattleGameplayController._pInstance.CreateFormationAt(hit.point);
					_isCreatingFormation = false;
					CancelAllExistingPlacements();
					// The cost is 2 gems while MacroSpecial1 is on cooldown. During a tutorial it
					// drops to 0, and 0 is also what gets reported as spent.
					bool onCooldown = TimeManager.Instance.HasTimeEvent("MacroSpecial1");
					if (onCooldown)
					{
						// it wasn't obvious to player that all ability use was charging resource cost only once for cooldown
						// only charge resources if on cooldown, so it was obvious
						// If tutorial is active don't subtract anything from gem currency, this should only happen once
						GameDefines.GlobalDefines.Gems.SubtractFromCurrency((InGameTutorial._pInstance != null ? 0 : 2));
						if (ChallengeManager._pInstance != null) ChallengeManager._pInstance.OnGemsSpent((InGameTutorial._pInstance != null ? 0 : 2));
					}
					macroButtons[0].lockButtonFor(5);
				}
			}
		}
	}
}
