/*
 * Runs one battle scene: it tracks enemy and hero deaths to decide a win or a loss, spawns enemy
 * waves from WaveSpawnInfo entries, pauses through Time.timeScale, refunds troops when the battle
 * ends, and gathers living Romans into a grid formation. In skirmish mode, Awake builds the first
 * wave and Update waits for CombatSimulation before starting combat. Each enemy death then
 * re-polls the wave table, whose entries fire when the defeat count equals their trigger.
 * CreateFormationAt lays out melee rows and then archer rows on the grid. The join and evaluate
 * callbacks lock the formation once every unit arrives, and Update counts the hold down and
 * dispels it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BattleGameplayController : MonoBehaviour
{
	/// <summary>
	/// Pairs one actor with the world position it must run to. CreateFormationAt fills the list of
	/// these, and Update, the join callbacks and OnDrawGizmos read it.
	/// </summary>
	public class FormationInfo
	{
		public ActorBaseProject		_actor;
		public Vector3				_formationPosition;
	}

	/// <summary>
	/// Seconds a fully assembled formation is held. It is also the timeout after which a formation
	/// that is still forming is dispelled, and the height of the debug lines drawn by
	/// ValidateRowLength.
	/// </summary>
	public const float			FORMATION_HOLD_DURATION			= 10f;
	/// <summary>
	/// OnEnemyDeath declares a win once the defeat count reaches this. GenerateSkirmishWave
	/// overwrites it with the wave's total enemy count.
	/// </summary>
	public int					numEnemiesToClearLevel			= 1;
	public int					skirmishModeDifficulty			= 1;
	public int					skirmishDifficultyIncreaseRate	= 1;
	public float 				skirmishModeLootMultiplier		= 1f;
	public string				levelMusic						= string.Empty;
	public string				levelIntroDialogue				= "Level_02";
	public string				enemyType						= "ENEMY_ENGLISH_BARBARIAN";
	public Transform			catoStartPoint;
	public Transform			macroStartPoint;
	public Transform			aquiliferStartPoint;
	public Transform			offscreenPlayerSpawnPoint;
	public Transform[]			enemySpawnPoints;
	public Transform[]			enemyOffScreenPoints;
	public GridManager			gridManagerRef;
	public Challenge[]			challenges;
	public WaveSpawnInfo[] 		waveSpawnInfo;
	public Material				holdTheLineMaterial;
	
	private static BattleGameplayController _instance;
	
	private Cato				_catoRef;
	private Macro				_macroRef;

	private int					_numEnemiesDefeated;
	private bool				_catoDefeated;
	private bool				_macroDefeated;
	
	private bool				_isPaused;
	private bool				_gameStarted;
	private bool				_gameFinished;
	
	/// <summary>
	/// Round-robin index into enemySpawnPoints. It is never reset, so a new skirmish wave keeps
	/// cycling from where the last spawn left off.
	/// </summary>
	private int					_currentSpawnPoint;

	// FORMATION
	private bool						_isHoldingFormation;
	/// <summary>
	/// World position passed to CreateFormationAt. It is used only for the gizmo sphere.
	/// </summary>
	private Vector3						_formationRoot;
	/// <summary>
	/// Grid indices (x, y) chosen by FindNearestValidNode, held in a Vector3 with z unused.
	/// </summary>
	private Vector3						_formationNearestValidPos;
	/// <summary>
	/// Countdown set to FORMATION_HOLD_DURATION when the formation locks. Update decrements it and
	/// flashes the area in the last second. While nothing sets it, it stays at or below zero.
	/// </summary>
	private float						_formationHoldingDuration;
	/// <summary>
	/// The current formation, with melee entries first and archer entries after. It is cleared on
	/// every new formation and when the hold ends.
	/// </summary>
	private List<FormationInfo>			_formationInfo					= new List<FormationInfo>();
	/// <summary>
	/// Reusable GameObject whose position is moved so that SFX triggers fire at a given point.
	/// </summary>
	private GameObject					_dummyObject;
	/// <summary>
	/// Plane primitive that marks the formation area. It is hidden until a formation is laid out.
	/// </summary>
	private GameObject					_holdTheLineArea;
	
	/// <summary>
	/// Hidden serialized fields written only by OnDrawGizmos in edit mode. Their values therefore
	/// come from the scene as saved in the editor.
	/// </summary>
	[HideInInspector][SerializeField]private Vector3			_catoStartGridPos;
	[HideInInspector][SerializeField]private Vector3			_macroStartGridPos;
	
	#region PRIVATE

	private bool				_combatInitialised;
	/// <summary>
	/// True from CreateFormationAt until the hold ends. Together with _formationStartTime it lets
	/// Update dispel a formation that never fully assembles.
	/// </summary>
	private bool				_formationForming;
	private float				_formationStartTime;
	/// <summary>
	/// Seconds left on the current attack bonus. Setting _pCurrentAttackBonus resets it to 15, and
	/// Update zeroes the bonus when it runs out.
	/// </summary>
	private float				_attackBonusTimeRemaining;
	private float				_lastAttackTimeoutUpdate;
	private bool				_attackTimeoutFX;
	private float				_currentAttackBonus;
	/// <summary>
	/// Set in Start in skirmish mode only, so Update calls OnInitialiseCombat on the first frame
	/// that CombatSimulation.Instance exists.
	/// </summary>
	private bool				_awaitCombatSimulator;
	/// <summary>
	/// Skirmish difficulty captured in Awake before any wave changes skirmishModeDifficulty.
	/// GetDifficultyForWave grows from it.
	/// </summary>
	private int					_baseDifficulty;
	/// <summary>
	/// Set by ReturnTroopsToPool. It stops both a second return and the backup refund in
	/// onDestroyed.
	/// </summary>
	private bool				_returnedTroopsToPool;
	private bool				_hasDoneDestroyed;

	#endregion
	
	#region PUBLIC
	
	/// <summary>
	/// Prefab names of backup units. onDestroyed looks up each entry and adds one troop per entry,
	/// so duplicate names are refunded more than once.
	/// </summary>
	public List<string>																			_backupUnitsDeployed			= new List<string>();
	#endregion
	
	
	/// <summary>
	/// Count of defeated troops keyed by the name passed to ReportTroopDefeated.
	/// </summary>
	private Dictionary<string,int> 												_unitsLost						= new Dictionary<string, int>();
	
	public static BattleGameplayController _pInstance { get { return _instance; } }
	public float _pAttackBonusTimeRemaining { get { return _attackBonusTimeRemaining; } }
	/// <summary>
	/// Drives a blink while the bonus runs out. It is recomputed only when the remaining time has
	/// changed since the last read, so several reads in one frame get the same answer. Sin(t * 25)
	/// &gt; 0 flips about every 0.126 s: at t = 0.1 the angle is 2.5 rad, which is positive, and at
	/// t = 0.2 it is 5 rad, which is negative.
	/// </summary>
	public bool _pAttackBonusTimeoutFX
	{
		get
		{
			if (_lastAttackTimeoutUpdate != _attackBonusTimeRemaining)
			{
				_lastAttackTimeoutUpdate 	= _attackBonusTimeRemaining;
				_attackTimeoutFX = Mathf.Sin(_pInstance._pAttackBonusTimeRemaining * 25f) > 0;
			}
			return _attackTimeoutFX;
		}
	}

	public float _pCurrentAttackBonus
	{
		get { return _currentAttackBonus; }
		set
		{
			_currentAttackBonus = value;
			
			// Each assignment, even of the same value, restarts the 15-second bonus window. Update
			// clears the bonus when the window runs out.
			_attackBonusTimeRemaining	= 15f;
		}
	}
	
	public int _pNumEnemiesDefeated			{ get { return _numEnemiesDefeated; } }
	public bool _pCatoDefeated				{ get { return _catoDefeated; } }
	public Cato _pCatoRef					{ get { return _catoRef; } set { _catoRef = value; } }
	public bool _pMacroDefeated				{ get { return _macroDefeated; } }
	public Macro _pMacroRef					{ get { return _macroRef; } set { _macroRef = value; } }
	public Vector3 _pCatoStartGridPos		{ get { return _catoStartGridPos; } }
	public Vector3 _pMacroStartGridPos		{ get { return _macroStartGridPos; } }
	public bool _pGameplayStarted			{ get { return _gameStarted; } set { _gameStarted = value; } }
	public bool _pGameplayFinished			{ get { return _gameFinished; } }
	public bool _pPaused					{ get { return _isPaused; } }
	public GameObject _pDummyObject			{ get { return _dummyObject; } }
	public Dictionary<string, int> _pUnitsLost					{ get { return _unitsLost; } }
	
	void Awake()
	{
		_macroDefeated 	= false;
		_catoDefeated 	= false;
		// The static accessor returns whichever instance ran Awake last.
		_instance 		= this;
		_gameStarted	= false;
		
		_dummyObject				= new GameObject("dummyObject");
		
		// The plane is created at runtime and hidden. CreateFormationAt positions, scales and
		// shows it, and Update flashes and hides it.
		_holdTheLineArea			= GameObject.CreatePrimitive(PrimitiveType.Plane);
		_holdTheLineArea.renderer.material = holdTheLineMaterial;
		_holdTheLineArea.renderer.enabled = false;
		DialogeOverlay._nextDialogue = levelIntroDialogue;

		// Skirmish setup starts at wave 1 and keeps the inspector difficulty as the base. It then
		// generates the first wave table, which replaces any waveSpawnInfo set in the inspector.
		if (SkirmishManager.Instance._pIsSkirmishMode)
		{
			SkirmishManager.Instance._pCurrentWave = 1;
			SkirmishManager.Instance.ClearData();
			_baseDifficulty = skirmishModeDifficulty;
			GenerateSkirmishWave();

            // Logs the difficulty curve for waves 1 to 9 and changes no state.
            for ( int i = 1; i < 10; ++i )
            {
                Debug.Log( "Wave:" + i + " = difficulty: " + GetDifficultyForWave( i ) );
            }
		}
	}

	void Start()
	{
		if (levelMusic != string.Empty)
		{
			SoundManager.PlayConnection(levelMusic, false, 0);
		}
		
		// Combat cannot start here because CombatSimulation may not exist yet, so Update polls for
		// it.
		if (SkirmishManager.Instance._pIsSkirmishMode)
		{
			_awaitCombatSimulator = true;
		}
	}

	void OnDestroy()
	{
		onDestroyed();
	}

	/// <summary>
	/// Runs once per component, guarded by _hasDoneDestroyed. Time.timeScale goes back to 1 even if
	/// a pause left it at 0. The backup refund runs only when ReturnTroopsToPool has not already
	/// run and a TroopManager still exists.
	/// </summary>
	public void onDestroyed()
	{
		if (_hasDoneDestroyed)
			return;

		_hasDoneDestroyed = true;
		Time.timeScale = 1f;

		if (_returnedTroopsToPool || TroopManager.Instance == null)
			return;
		
		Debug.Log("Saving troops from backup. ["+_backupUnitsDeployed.Count+"]");
		
		TroopData troop = null;
		
		for (int i = 0, iLen = _backupUnitsDeployed.Count; i < iLen; ++i)
		{
			Debug.Log("Saving ["+_backupUnitsDeployed[i]+"]");
			// Entries whose prefab name resolves to no troop are skipped without a refund.
			troop = TroopManager.Instance.getTroopByPrefabName(_backupUnitsDeployed[i]);
			if (troop == null)
				continue;
			
			TroopManager.Instance.InstantlyAddTroop(troop, 1);
		}
	}
	
	void Update()
	{
		// OnInitialiseCombat is triggered automatically only in skirmish mode, after
		// CombatSimulation appears, and only once.
		if (_awaitCombatSimulator && CombatSimulation.Instance != null)
		{
			_pInstance.OnInitialiseCombat();
			_awaitCombatSimulator = false;
		}
		
		if (_attackBonusTimeRemaining > 0)
		{
			_attackBonusTimeRemaining -= Time.deltaTime;
			if (_attackBonusTimeRemaining <= 0)
			{
				_currentAttackBonus = 0;
			}
		}
		
		// A held formation always counts down. A formation still forming is also forced into the
		// countdown once it is older than FORMATION_HOLD_DURATION.
		bool shouldClearHoldingFormation = _isHoldingFormation;
		if (_formationForming)
		{
			// If the formation never locked, the hold duration is already at or below zero, so a
			// timed-out formation is dispelled on that same frame.
			if (Time.time - _formationStartTime > FORMATION_HOLD_DURATION)
			{
				shouldClearHoldingFormation = true;
			}
		}
		
		// If we're in tutorial mode with enemies bailed, we don't want this code to run
		if (InGameTutorial._pInstance != null && !InGameTutorial._pInstance._pEnemiesCanMove)
		{
			shouldClearHoldingFormation = false;
		}
		
		if (shouldClearHoldingFormation)
		{
			_formationHoldingDuration -= Time.deltaTime;
			
			// During the final second the area blinks with a period of 0.25 s. At 0.9 s, 0.9 * 4 =
			// 3.6 and the fraction 0.6 hides it. At 0.8 s, 3.2 gives 0.2 and shows it.
			if (_formationHoldingDuration <= 1.0f)
			{
				float timeScale = _formationHoldingDuration * 4.0f;
				float flashAmt = timeScale - Mathf.Floor(timeScale);
				_holdTheLineArea.renderer.enabled = flashAmt < 0.5f;
			}
			
			if (_formationHoldingDuration <= 0)
			{
				_formationForming = false;
				
				// Clear the roman states
				int count = _formationInfo.Count;
				// Resets both flags on every listed actor before the list is cleared. Without this
				// they would keep running to, or standing at, their old spots.
				for (int i = 0; i < count; ++i)
				{
					_formationInfo[i]._actor._pIsJoiningFormation = false;
					_formationInfo[i]._actor._pHoldingFormation = false;
				}
				
				_holdTheLineArea.renderer.enabled = false;
				
				Debug.Log ("Formation Dispelled");
				_isHoldingFormation = false;
				_formationInfo.Clear ();
			}
		}
	}
	
	/// <summary>
	/// The first report for a name stores 1, and later reports increment it.
	/// </summary>
	public void ReportTroopDefeated(string troopDefeated)
	{
		if (_unitsLost.ContainsKey(troopDefeated))
			++_unitsLost[troopDefeated];
		else
			_unitsLost[troopDefeated] = 1;
	}

	public void PrepareDeployTroop(TroopData data)
	{
		BattleModeHUD._pInstance.PrepareDeployTroop(data);
	}

	public void CancelDeployTroop(TroopData data)
	{
		BattleModeHUD._pInstance.CancelDeployTroop(data);
	}

	/// <summary>
	/// Only the first call starts gameplay on the HUD. Repeat calls do nothing while _gameStarted
	/// stays true.
	/// </summary>
	public void OnHUDScreenReady()
	{
		if (_gameStarted == false)
		{
			_gameStarted = true;
			BattleModeHUD._pInstance.OnStartGameplay();
		}
	}
	
	/// <summary>
	/// Always pauses, unlike OnPauseButton, which toggles. Unpause is the matching resume.
	/// </summary>
	public void OnShopButton()
	{
		_isPaused = true;
		Debug.Log("Timescale = 0");
		Time.timeScale = 0f;
	}
	
	/// <summary>
	/// Toggles the pause and the time scale together, without notifying the HUD as Unpause does.
	/// </summary>
	public void OnPauseButton()
	{
		_isPaused = !_isPaused;
		Time.timeScale = (_isPaused == true) ? 0f : 1f;
	}
	
	public void Unpause()
	{
		_isPaused = false;
		Time.timeScale = 1f;
		
		if (BattleModeHUD._pInstance != null)
			BattleModeHUD._pInstance.OnResumeGameplay();
	}
	
	/// <summary>
	/// Spawns the aquilifer at the grid cell nearest its start point, using the default attack and
	/// move behaviours from its troop data.
	/// </summary>
	public void RequestAquilifer()
	{
		Vector3 gridPos 	= gridManagerRef.getNearestGridPositionToWorldPos(aquiliferStartPoint.position);
		
		TroopData data = TroopManager.Instance.getTroop("AQUILIFER");
		
		Soldier.CreateActor(data._prefabName, gridPos, Quaternion.identity, data._combatStats.defaultAttackBehaviour, data._combatStats.defaultMoveBehaviour, data);

	}

	/// <summary>
	/// The wave table is polled before the win check, so a wave whose trigger equals this defeat
	/// count spawns even on the final kill.
	/// </summary>
	public void OnEnemyDeath()
	{
		++_numEnemiesDefeated;
		WaveHudIndicator.Instance.Refresh();
		PollWaveSpawn();
		
		if (_numEnemiesDefeated >= numEnemiesToClearLevel)
		{
			OnGameWon();
		}
	}

	public void OnGameWon()
	{
		_gameFinished = true;
		BattleModeHUD._pInstance.OnGameWon();
		// Challenges end on a win only outside skirmish mode, but OnGameLost below ends them in
		// every mode.
		if (ChallengeManager._pInstance != null && !SkirmishManager.Instance._pIsSkirmishMode) ChallengeManager._pInstance.EndChallenge(true);
	}
	
	public void OnGameLost()
	{
		Debug.Log("Game Lost");
		_gameFinished = true;
		BattleModeHUD._pInstance.OnGameLost();
		if (ChallengeManager._pInstance != null) ChallengeManager._pInstance.EndChallenge(false);
	}
	
	/// <summary>
	/// The battle is lost only when both Cato and Macro have died, in either order. OnMacroDeath
	/// mirrors this method.
	/// </summary>
	public void OnCatoDeath()
	{
		Debug.Log("Cato Defeated!");
		_catoDefeated = true;
		
		if (_macroDefeated)
			OnGameLost();
	}
	
	public void OnMacroDeath()
	{
		Debug.Log("Macro Defeated!");
		
		_macroDefeated = true;
		if (_catoDefeated)
			OnGameLost();
	}
	
	/// <summary>
	/// Idempotent through _combatInitialised. It begins the challenge outside skirmish mode, starts
	/// offense, spawns every wave entry triggered at zero defeats, and resets the time scale to 1.
	/// </summary>
	public void OnInitialiseCombat()
	{
		if (_combatInitialised)
			return;

		_combatInitialised = true;
		if (ChallengeManager._pInstance != null && !SkirmishManager.Instance._pIsSkirmishMode) ChallengeManager._pInstance.BeginChallenge();
		CombatSimulation.Instance.StartCombatOffense();
		
		PollWaveSpawn();
		
		Time.timeScale = 1f;
	}
	
	/// <summary>
	/// Grows linearly from the base captured in Awake. With a base of 3 and a rate of 2, wave 4
	/// gives 3 + 3 * 2 = 9.
	/// </summary>
	public int GetDifficultyForWave(int wave)
	{
		return (_baseDifficulty + ( ( wave - 1 ) * skirmishDifficultyIncreaseRate ) );
	}
	
	/// <summary>
	/// Every entry whose trigger equals the current defeat count spawns, so two entries with the
	/// same trigger spawn together. Because the check is for equality, a count that skips past a
	/// trigger never spawns that entry.
	/// </summary>
	private void PollWaveSpawn()
	{
		if (waveSpawnInfo == null)
			return;
		
		int count = waveSpawnInfo.Length;
		for (int i = 0; i < count; ++i)
		{
			if (waveSpawnInfo[i].spawnAtEnemyDefeat == _numEnemiesDefeated)
			{
				for (int j = 0; j < waveSpawnInfo[i].numToSpawn; ++j)
				{
					// Spawn points are used in turn and wrap to 0 after the last one. With 3
					// points, 5 enemies use points 0, 1, 2, 0 and 1.
					Vector3 worldPos 			= enemySpawnPoints[_currentSpawnPoint].position;
					Vector3 gridPos 			= gridManagerRef.getNearestGridPositionToWorldPos(worldPos);
					
					++_currentSpawnPoint;
					if (_currentSpawnPoint >= enemySpawnPoints.Length)
						_currentSpawnPoint 	= 0;
					
					ActorBase enemy 			= CombatSimulation.Instance.PlaceNewTroop(gridPos, CombatSimulation.Instance.enemyPrefabName, waveSpawnInfo[i].attackBehaviour, 
					                                                       waveSpawnInfo[i].moveBehaviour, null, waveSpawnInfo[i].spawnsOffScreen);
					
					// The placed troop must be an ActorBaseProject for the cast. Base health sets
					// both the maximum and the current health.
					ActorBaseProject enemyBP 	= (ActorBaseProject)enemy;
					
					enemy._healthMaxBase 		= waveSpawnInfo[i].baseHealth;
					enemy._pHealth 				= waveSpawnInfo[i].baseHealth;
					enemyBP.baseDamage 			= waveSpawnInfo[i].baseDamage;
				}
			}
		}
	}
	
	/// <summary>
	/// Runs at most once. In tutorial mode it first reads stock levels and ends the tutorial, then,
	/// once only, adds stock equal to those levels. When the freebie was already given, the early
	/// return also skips the survivor refund below.
	/// </summary>
	public void ReturnTroopsToPool()
	{
		if (_returnedTroopsToPool)
			return;
		
		_returnedTroopsToPool = true;
		
		// If we're in tutorial mode, we want to say thanks to the player
		if (TroopManager.IS_TUTORIAL_MODE)
		{	
			// These counts are read before endTutorialMode runs, so the freebie uses the stock
			// held during the tutorial.
			int numLegionary 	= TroopManager.Instance.getTroop("LEGIONARY")._pNumStock;
			int numVelites 		= TroopManager.Instance.getTroop("VELITES")._pNumStock;
			int numAuxiliary 	= TroopManager.Instance.getTroop("AUXILIARY")._pNumStock;
			
			if (InGameTutorial._pInstance != null)
			{
				TutorialManager.Instance.finishedCombat();
				
				TroopManager.Instance.endTutorialMode();
			}
			
			if (TroopManager.HAS_GOTTEN_TUTORIAL_FREEBIE)
				return;

			TroopManager.Instance.InstantlyAddTroop("LEGIONARY", numLegionary);
			TroopManager.Instance.InstantlyAddTroop("VELITES", numVelites);
			TroopManager.Instance.InstantlyAddTroop("AUXILIARY", numAuxiliary);
			TroopManager.Instance.GotTutorialFreebie();
		}
		
		// Every surviving Roman with troop data goes back to stock as one unit, except Cato and
		// Macro.
		List<RomanActorBase> romans = RomanActorBase._pRomans;
		
		int count = romans.Count;
		for (int i = 0; i < count; ++i)
		{
			if (romans[i] == null)
				continue;
			
			if (romans[i]._pTroopData == null)
				continue;
			
			if (romans[i]._pIsDying || !romans[i]._pIsAlive)
				continue;
			
			if (romans[i]._pActorType == ActorBaseProject.EActorType.CATO) 			continue;
			if (romans[i]._pActorType == ActorBaseProject.EActorType.MACRO) 			continue;
			
			Debug.Log ("-------- Returning a troop: "+romans[i]._pTroopData._name+" ---------");
			romans[i]._pTroopData.AddTroop(1);
		}
	}

	/// <summary>
	/// Restores half of each unit's missing health, skipping the aquilifer and dead or dying units.
	/// At 30 of 100, the gap of 70 heals 35 and leaves 65.
	/// </summary>
	public void HealPlayerUnits()
	{		
		List<RomanActorBase> romans = RomanActorBase._pRomans;
		
		int count = romans.Count;
		for (int i = 0; i < count; ++i)
		{			
			if (romans[i]._pActorType == ActorBaseProject.EActorType.AQUILIFER) 	continue;
			if (!romans[i]._pIsAlive || romans[i]._pIsDying) 						continue;
			
			float currentHealth = romans[i]._pHealth;
			float maxHealth = romans[i]._pHealthMax;
			
			float gap = maxHealth - currentHealth;
			float amtToHeal = gap * 0.5f;
			romans[i]._pHealth = currentHealth + amtToHeal;
			
			romans[i].OnHeal(amtToHeal);
		}
	}
	
	/// <summary>
	/// Marks the formation as forming, then clears the previous layout. Living soldiers and archers
	/// are sorted by type and a start node is chosen that fits the grid. Melee rows run from that
	/// node, archer rows go behind the last melee row, each actor is sent to its slot, and the
	/// highlight plane is sized to the slots.
	/// </summary>
	public void CreateFormationAt(Vector3 position)
	{
		Debug.Log ("--------Create Formation: "+position+" ------");

		_formationForming 		= true;
		_formationStartTime 	= Time.time;
		
		if (SFXTriggerManager.Instance != null)
		{
			_pDummyObject.transform.position = position;
			SFXTriggerManager.Instance.Fire("CreateFormation", _pDummyObject);
		}

		// Clearing the list does not reset the flags of actors from the previous formation.
		_formationInfo.Clear ();
		
		_isHoldingFormation 		= false;
		_formationRoot 				= position;
		// Grid indices: y steps along a row, and each new row is one x lower.
		Vector2 rootNode 			= gridManagerRef.getNearestGridIndiciesToWorldPos(_formationRoot);
		
		List<RomanActorBase> enabledRomanActors = RomanActorBase._pRomans;
		int unitCount 				= enabledRomanActors.Count;
		
		List<RomanActorBase> soldiers = new List<RomanActorBase>();
		List<RomanActorBase> archers  = new List<RomanActorBase>();
		
		Vector3 formationMin		= Vector3.zero;
		Vector3 formationMax		= Vector3.zero;
		
		// This will be all our romans, but sorted by type
		for (int i = 0; i < unitCount; ++i)
		{
			if (!enabledRomanActors[i]._pIsAlive || enabledRomanActors[i]._pIsDying) continue;	
			
			// Avoidance priority 99 is set on every living Roman, including types placed in
			// neither list.
			enabledRomanActors[i]._pNavMeshAgent.avoidancePriority = 99;
			
			switch (enabledRomanActors[i]._pActorType)
			{
			case ActorBaseProject.EActorType.SOLIDER:
				soldiers.Add(enabledRomanActors[i]);
				break;
			case ActorBaseProject.EActorType.ARCHER:
				archers.Add(enabledRomanActors[i]);
				break;
			}
		}
		
		int unitSeperation 		= 2;
		int maxRowLength		= 5;
		
		int numMelee			= soldiers.Count;
		int numArchers			= archers.Count;
		int numSoldiers			= numMelee;
		
		// Cato and Macro are added to the melee count but not to the soldier list.
		// AddMeleeToFormation gives them fixed slots instead.
		bool catoAlive	= (_catoRef != null && _catoRef._pIsAlive && !_catoRef._pIsDying);
		bool macroAlive	= (_macroRef != null && _macroRef._pIsAlive && !_macroRef._pIsDying);
		
		if (catoAlive) numSoldiers += 1;
		if (macroAlive) numSoldiers += 1;
		
		int totalUnits			= numSoldiers + numArchers;
		
		// Zero point assumes that the leader is in the center.  If we're not, we need to tweak this
		Vector3 currentNode		= rootNode;
		// Shifts the start half a row to one side so the root ends up near the middle of the first
		// row, units standing unitSeperation cells apart. Example: 8 melee and a row length of 5
		// shift by min(4, 2) * 2 = 4 cells.
		currentNode.y 			-= Mathf.Min( (numMelee / 2), (maxRowLength / 2) ) * unitSeperation;
		// Clamps the start to the grid and pushes it far enough along x for every row to fit
		// behind it. Only the plain melee count limits the row width here.
		currentNode				= CheckFormationMapBounds(currentNode, numMelee, maxRowLength, unitSeperation, totalUnits);

		// We need to also check that our map width is OK for our limited size
		
		currentNode				= FindNearestValidNode(currentNode, numSoldiers, numArchers, totalUnits, maxRowLength, unitSeperation);
		// FindNearestValidNode works on a Vector2, so z is dropped and comes back as 0.
		_formationNearestValidPos = currentNode;
		
		// Both melee and archer rows restart from this y when they wrap.
		int baseYpos			= (int)currentNode.y;
		
		// Melee
		currentNode = AddMeleeToFormation(currentNode, numSoldiers, unitSeperation, maxRowLength, baseYpos, macroAlive, catoAlive, soldiers);
		
		// Archers
		currentNode.x			-= 1;
		// Archers start one row behind the node where melee placement stopped, back at the base y.
		currentNode.y			= baseYpos;
		
		if (numArchers > 0)
		{
			currentNode = AddArchersToFormation(currentNode, numArchers, unitSeperation, maxRowLength, baseYpos, archers);
		}

		// Finally, set the FormationInfo in the Actors to make the units run to the formation positions
        for (int i = _formationInfo.Count, j = 0; j < i; ++j)
        {
            // Setting the joining flag and target here, after both layouts finish, sends every
            // unit off at once.
            _formationInfo[j]._actor._pIsJoiningFormation = true;
            _formationInfo[j]._actor._pFormationLocation = _formationInfo[j]._formationPosition;
        }

		// Find our formation bounds!
		for (int i = _formationInfo.Count, j = 0; j < i; ++j)
		{
			// The first entry seeds both bounds, so the else-if pairs can never skip a needed
			// update.
			if (j == 0)
			{
				formationMin	= _formationInfo[j]._formationPosition;
				formationMax	= _formationInfo[j]._formationPosition;
			}
			
			if (_formationInfo[j]._formationPosition.x < formationMin.x)
			{
				formationMin.x = _formationInfo[j]._formationPosition.x;
			}
			else if (_formationInfo[j]._formationPosition.x > formationMax.x)
			{
				formationMax.x = _formationInfo[j]._formationPosition.x;
			}
			
			if (_formationInfo[j]._formationPosition.z < formationMin.z)
			{
				formationMin.z = _formationInfo[j]._formationPosition.z;
			}
			else if (_formationInfo[j]._formationPosition.z > formationMax.z)
			{
				formationMax.z = _formationInfo[j]._formationPosition.z;
			}
		}

		// Add a little bit 'cos of the units' radius
		formationMin.x	-= 1f;
		formationMin.z	-= 1f;
		
		formationMax.x	+= 1f;
		formationMax.z	+= 1f;

		Vector3 holdAreaSize		= formationMax - formationMin;
		Vector3 holdAreaCenter		= formationMin + holdAreaSize * 0.5f;
		holdAreaCenter.y			+= 0.1f;	// Up off the ground

		// The plane's x and z extents go into its local x and y scale, with z flattened, to match
		// the 90-degree rotation.
		_holdTheLineArea.transform.eulerAngles 	= new Vector3(90, 0, 0);
		_holdTheLineArea.transform.position		= holdAreaCenter;
		
		Vector3 scale							= holdAreaSize;
		scale.y									= holdAreaSize.z;
		scale.z									= 0;
		_holdTheLineArea.transform.localScale	= scale;

		// Shader steps come from the area size. An area 10 wide gives (1 - 0.1) * 0.5 = 0.45.
		_holdTheLineArea.renderer.material.SetFloat("_StepX", (1f - (1f / holdAreaSize.x)) * 0.5f);
		_holdTheLineArea.renderer.material.SetFloat("_StepY", (1f - (1f / holdAreaSize.z)) * 0.5f);
		_holdTheLineArea.renderer.enabled		= true;
	}
	
	// Used to get a rough middle position for checking the rally sizes
	public Vector2 FindNearestValidNode(Vector2 rootNode, int numMelee, int numArchers, int totalUnits, int maxRowLength, int unitSeperation)
	{
		// Checks that all units fit in rows starting from the given node and returns a node
		// shifted forward along x by any rows that had to go in front. If the rows cannot be
		// worked out, it returns the original rootNode.
		bool recalc				= false;
		Vector2 retValue 		= rootNode;
		Vector2 currentNode 	= rootNode;
		int rallySize			= gridManagerRef.GetMaxRallySize((int)currentNode.x, (int)currentNode.y);
		
		// A cell with no rally space triggers a search in rings 1 to 4 cells away, keeping the
		// first hit.
		if (rallySize == 0)
		{
			bool foundValidNode	= false;

			for (int i = 1; i < 5; ++i)
			{
				Vector2 possibleNode = currentNode;
				if (FindNodeBySearchingOutwards(currentNode, out possibleNode, out rallySize, i))
				{
					currentNode		= possibleNode;
					foundValidNode	= true;
					break;
				}
			}
			
			if (!foundValidNode)
			{
				// We failed to find a node somewhere nearby, so we're stuck with a halfhearted initial formation
				recalc = true;
				Debug.LogError("Couldn't find a valid node");
			}
			
			retValue				= currentNode;
		}
		
		// This is only a dry run of row filling; nothing is placed. The numMelee passed in already
		// counts Cato and Macro.
		int unitsToPlaceForced		= totalUnits;
		int meleeToPlaceForced		= numMelee;
		int archerToPlaceForced		= numArchers;
		
		bool foundMapEdge 			= false;
		int baseYPos				= (int)retValue.y;
		int numXRows				= 0;

		// Caps the simulation at 32 rows.
		int MAX_LOOP 				= 32;
		
		while (unitsToPlaceForced > 0 && !recalc && MAX_LOOP > 0)
		{	
			--MAX_LOOP;
			
			int rallySizeTarget 	= maxRowLength;
			rallySize				= gridManagerRef.GetMaxRallySize((int)currentNode.x, (int)currentNode.y);
			// Row length in slots is rally cells divided by spacing, capped at maxRowLength. Ten
			// rally cells at spacing 2 give 5 slots.
			int length				= Mathf.FloorToInt( rallySize / unitSeperation);

			if (length < rallySizeTarget)
			{
				rallySizeTarget 	= length;
			}
			
			int backwardsSpace = gridManagerRef.GetBackwardsSpaceSize((int)currentNode.x, (int)currentNode.y);
			
			// The first empty row flips the search to grow forward from one row in front of the
			// start. A second empty row abandons the search.
			if (length == 0 && !foundMapEdge)
			{
				foundMapEdge 			= true;
				currentNode.x 			= retValue.x+1;
				currentNode.y			= baseYPos;
				++numXRows;
			}
			else if (length == 0 && foundMapEdge)
			{
				recalc = true;
				break;
			}
			else
			{
				// We're going to have to adjust our preferred widths, in order to make it all fit in.  Hey, at least we tried.
				if (meleeToPlaceForced > 0)
				{
					// Each row holds one unit type, melee first. Twelve melee in 5-slot rows take
					// rows of 5, 5 and 2.
					int thisRow 			= Mathf.Clamp(rallySizeTarget, 0, meleeToPlaceForced);
					meleeToPlaceForced 		-= thisRow;
					unitsToPlaceForced 		-= thisRow;
				} 
				else if (archerToPlaceForced > 0)
				{
					int thisRow 			= Mathf.Clamp(rallySizeTarget, 0, archerToPlaceForced);
					archerToPlaceForced 	-= thisRow;
					unitsToPlaceForced -= thisRow;				
				}
				
				if (unitsToPlaceForced > 0)
				{				
					// Running out of space behind also flips the search forward, but only once.
					if (backwardsSpace == 0 && !foundMapEdge)
					{
						foundMapEdge 			= true;
						currentNode.x 			= retValue.x+1;
						currentNode.y			= baseYPos;
						++numXRows;
					}
					else
					{
						// Need to change the formation position
						if (!foundMapEdge)
						{
							// Before the flip, rows step backwards. After it they step forwards,
							// and each forward row adds to the final shift.
							currentNode.x 	-= 1;
							currentNode.y 	= baseYPos;
						}
						else
						{
							currentNode.x 	+= 1;
							currentNode.y 	= baseYPos;
							++numXRows;
						}
					}
				}
			}
		}
		
		if (MAX_LOOP <= 0)
		{
			Debug.LogError("We had to bail out of a while loop early, as we thought it might've gone on forever...");
		}
		
		if (recalc)
		{
			Debug.LogWarning("Invalidated - we couldn't pre-calculate exact positions, formation might not be guaranteed");
			return rootNode;
		}

		// Twelve units that hit the back edge after one row and then need two rows in front return
		// retValue.x + 2.
		Vector2 newRootNode = retValue;
		newRootNode.x += numXRows;
		
		return newRootNode;
	}
	
	/// <summary>
	/// For each distance, it tests the two x neighbours, then the two y neighbours, then the four
	/// diagonals, and keeps the first cell that exists and has rally space. Exists is checked
	/// before every GetMaxRallySize query.
	/// </summary>
	private bool FindNodeBySearchingOutwards(Vector2 currentNode, out Vector2 targetNode, out int rallySizeOut, int searchDist = 1)
	{
		Debug.Log("Searching "+searchDist+" nodes away from: "+currentNode);
		
		int rallySize = 0;
		if (gridManagerRef.Exists((int)currentNode.x - searchDist, (int)currentNode.y))
		{
			rallySize		= gridManagerRef.GetMaxRallySize((int)currentNode.x - searchDist, (int)currentNode.y);
			if (rallySize != 0)
			{
				currentNode.x -= searchDist;
			}
		}
		if (rallySize == 0 && gridManagerRef.Exists((int)currentNode.x + searchDist, (int)currentNode.y))
		{
			rallySize		= gridManagerRef.GetMaxRallySize((int)currentNode.x + searchDist, (int)currentNode.y);
			if (rallySize != 0)
			{
				currentNode.x += searchDist;
			}
		}
		if (rallySize == 0 && gridManagerRef.Exists((int)currentNode.x, (int)currentNode.y - searchDist))
		{
			rallySize		= gridManagerRef.GetMaxRallySize((int)currentNode.x, (int)currentNode.y - searchDist);
			if (rallySize != 0)
			{
				currentNode.y -= searchDist;
			}
		}
		if (rallySize == 0 && gridManagerRef.Exists((int)currentNode.x, (int)currentNode.y + searchDist))
		{
			rallySize		= gridManagerRef.GetMaxRallySize((int)currentNode.x, (int)currentNode.y + searchDist);
			if (rallySize != 0)
			{
				currentNode.y += searchDist;
			}
		}

		// Corners
		if (rallySize == 0 && gridManagerRef.Exists((int)currentNode.x + searchDist, (int)currentNode.y + searchDist))
		{
			// A hit stops the later checks because they all require rallySize to still be 0.
			rallySize		= gridManagerRef.GetMaxRallySize((int)currentNode.x + searchDist, (int)currentNode.y + searchDist);
			if (rallySize != 0)
			{
				currentNode.x += searchDist;
				currentNode.y += searchDist;
			}
		}
		
		if (rallySize == 0 && gridManagerRef.Exists((int)currentNode.x - searchDist, (int)currentNode.y - searchDist))
		{
			rallySize		= gridManagerRef.GetMaxRallySize((int)currentNode.x - searchDist, (int)currentNode.y - searchDist);
			if (rallySize != 0)
			{
				currentNode.x -= searchDist;
				currentNode.y -= searchDist;
			}
		}

		if (rallySize == 0 && gridManagerRef.Exists((int)currentNode.x + searchDist, (int)currentNode.y - searchDist))
		{
			rallySize		= gridManagerRef.GetMaxRallySize((int)currentNode.x + searchDist, (int)currentNode.y - searchDist);
			if (rallySize != 0)
			{
				currentNode.x += searchDist;
				currentNode.y -= searchDist;
			}
		}
		
		if (rallySize == 0 && gridManagerRef.Exists((int)currentNode.x - searchDist, (int)currentNode.y + searchDist))
		{
			rallySize		= gridManagerRef.GetMaxRallySize((int)currentNode.x - searchDist, (int)currentNode.y + searchDist);
			if (rallySize != 0)
			{
				currentNode.x -= searchDist;
				currentNode.y += searchDist;
			}
		}
		
		// On failure targetNode is the unchanged input and the size is 0.
		if (rallySize == 0)
		{
			rallySizeOut 	= 0;
			targetNode 		= currentNode;
			return false;
		}
		
		rallySizeOut 	= rallySize;
		targetNode 		= currentNode;
		return true;
	}
	
	/// <summary>
	/// Resets the defeat count and raises the wave number, then sets difficulty from the wave
	/// curve. It rebuilds the wave table, clears the finished flag and spawns the zero-defeat
	/// entries at once.
	/// </summary>
	public void StartNextSkirmishWave()
	{
		_numEnemiesDefeated = 0;
		++SkirmishManager.Instance._pCurrentWave;

		skirmishModeDifficulty = GetDifficultyForWave( SkirmishManager.Instance._pCurrentWave );

		GenerateSkirmishWave();
		WaveHudIndicator.Instance.Refresh();
		_gameFinished = false;
		PollWaveSpawn();
		BattleModeHUD._pInstance.OnNextSkirmishWave();
	}
	
	/// <summary>
	/// Dead joiners stay in the list. EvaluateAllActorsInFormation skips dead and dying actors, so
	/// the rest can still lock.
	/// </summary>
	public void OnFormationJoinerSlain(ActorBaseProject actor)
	{
		Debug.Log("A Joiner was slain!!!");
		
		EvaluateAllActorsInFormation();
	}
	
	/// <summary>
	/// Drops the stuck actor's entry and clears its flags, so the remaining units can lock without
	/// it.
	/// </summary>
	public void OnFormationJoinerStuck(ActorBaseProject actor)
	{
		int count = _formationInfo.Count;
		for (int i = 0; i < count; ++i)
		{
			if (_formationInfo[i]._actor == actor)
			{
				actor._pIsJoiningFormation = false;
				actor._pHoldingFormation = false;
				
				_formationInfo.RemoveAt(i);
				break;
			}
		}
		
		EvaluateAllActorsInFormation();
	}
	
	public void OnUnitJoinedFormation(ActorBaseProject actor)
	{
		EvaluateAllActorsInFormation();
	}
	
	/// <summary>
	/// Compares squared distances. Returns pos itself when no point is within the squared-distance
	/// threshold of 9999999 (about 3162 units) or the array is empty.
	/// </summary>
	public Vector3 GetNearestEnemyOffscreenPoint(Vector3 pos)
	{
		int locationCount 		= enemyOffScreenPoints.Length;
		float currentShortest 	= 9999999f;
		Vector3 shortestPoint 	= pos;
		
		for (int i = 0; i < locationCount; ++i)
		{
			float dist = (pos - enemyOffScreenPoints[i].position).sqrMagnitude;
			if (dist < currentShortest)
			{
				currentShortest 	= dist;
				shortestPoint 		= enemyOffScreenPoints[i].position;
			}
		}
		
		return shortestPoint;
	}
	
	/// <summary>
	/// The formation locks when every living listed actor has reached its spot. An empty list
	/// counts as assembled. Locking again is skipped while already holding, so the countdown is not
	/// restarted.
	/// </summary>
	private void EvaluateAllActorsInFormation()
	{	
		int count = _formationInfo.Count;
		
		bool holdFormation = true;
		for (int i = 0; i < count; ++i)
		{
			if (_formationInfo[i]._actor == null) 					continue;
			if (_formationInfo[i]._actor._pIsDying) 				continue;
			if (!_formationInfo[i]._actor._pIsAlive) 					continue;
				
			if (!_formationInfo[i]._actor._pHasReachedFormationLocation)
			{
				holdFormation = false;
				break;
			}
		}
		
		// If the whole formation has gone together again, we lock them there for a short period
		if (holdFormation && !_isHoldingFormation)
		{
			// Sets the hold flag on every entry, living or not.
			for (int i = 0; i < count; ++i)
			{
				_formationInfo[i]._actor._pHoldingFormation = true;
			}
			
			_isHoldingFormation = true;
			_formationHoldingDuration = FORMATION_HOLD_DURATION;
		}
	}
	
	/// <summary>
	/// Clamps both indices to at least 0. If a row would run past _numRows, y is pulled back by the
	/// overshoot: y = 20 with 5 slots at spacing 2 reaches 30, and with 28 rows it moves to 18. x
	/// is then raised to the number of rows needed, so 12 units in rows of 5 need x of at least 3.
	/// </summary>
	private Vector3 CheckFormationMapBounds(Vector3 currentNode, int numSoliders, int maxRowLength, int unitSeperation, int totalUnits)
	{
		// old rallyMIN
		if (currentNode.y <= 0)
		{
			currentNode.y = 0;
		}

		// new rallyMIN
		if (currentNode.x <= 0)
		{
			currentNode.x = 0;
		}
		
		// old rallyMAX
		int formationYMax = (int)(currentNode.y + Mathf.Min( numSoliders, maxRowLength) * unitSeperation);
		if (formationYMax >= gridManagerRef._numRows)
		{
			int diffToMin = formationYMax - gridManagerRef._numRows;
			currentNode.y -= diffToMin;
		}
		
		// new rallyMAX

		int numXRows = Mathf.CeilToInt((float)totalUnits / maxRowLength);
		int diffToMax = ((int)currentNode.x - numXRows);
		if (diffToMax <= 0)
		{
			currentNode.x = numXRows;
		}
		
		return currentNode;
	}
	
	/// <summary>
	/// Fills melee slots along y and wraps one row back when a row fills. If a row has no walkable
	/// width, it returns Vector3.zero without adding the current slot. Otherwise it returns the
	/// node after the last slot.
	/// </summary>
	private Vector3 AddMeleeToFormation(Vector3 currentNode, int numMelee, int unitSeperation, int maxRowLength, int baseYPos, bool macroAlive, bool catoAlive, List<RomanActorBase> soldiers)
	{
		List<RomanActorBase> assignedActors	= new List<RomanActorBase>();
		bool hasAssignedCato				= false;
		int rowStart						= 0;

		int unitCounter						= 0;

		int rallySizeTarget 				= maxRowLength;
		// Row width is the rally space in slots, found by searching when zero, capped at
		// maxRowLength and then cut to the walkable cells in a line.
		int rallySize						= Mathf.FloorToInt(gridManagerRef.GetMaxRallySize((int)currentNode.x, (int)currentNode.y) / unitSeperation);
		
		if (rallySize == 0)
		{
			currentNode = TryFindAnyValidNodeInRow(currentNode, unitSeperation, out rallySize);
		}
		
		if (rallySize < rallySizeTarget)
		{
			rallySizeTarget 				= rallySize;
		}
		
		rallySizeTarget = ValidateRowLength(currentNode, unitSeperation, rallySizeTarget);
		
		for (int i = 0; i < numMelee; ++i)
		{
			FormationInfo info 					= new FormationInfo();
			info._formationPosition				= gridManagerRef.getGridPosition((int)currentNode.x, (int)currentNode.y);
			
			// Macro takes the first slot. Cato takes the earlier of the last slot overall or the
			// last slot of the first row. With 8 melee in 5-wide rows, Macro is at slot 0 and Cato
			// at slot 4.
			if (i == 0 && macroAlive)
			{
				info._actor = _macroRef;
			}
			else if ((i == numMelee-1 || i == rallySizeTarget-1) && catoAlive && !hasAssignedCato)	// Cheeky bugger way to roll this over when used in small formations with Macro
			{
				hasAssignedCato			= true;
				info._actor 			= _catoRef;
			}
			else
			{
				// Each remaining slot gets the nearest soldier not yet used in this call.
				info._actor					= FindAndAssignNearestUnitToPosition(soldiers, info._formationPosition, ref assignedActors);
				++unitCounter;
			}

			currentNode.y 			+= unitSeperation;
			
			if (rallySizeTarget == 0)
			{
				Debug.LogError("Div/0: Current Node = "+currentNode+" on unit["+i+"]");
				return Vector3.zero;
			}
			
			// Wraps to a new row behind this one when a row fills, unless this was the last unit.
			// Example: rows of 5 then 3 wrap after units 4 and 7.
			if (((i - rowStart) % rallySizeTarget) == (rallySizeTarget-1) && i != numMelee-1)
			{
				currentNode.x 			-= 1;
				currentNode.y 			= baseYPos;
				rowStart				= i + 1;
				
				rallySizeTarget 		= maxRowLength;
				rallySize				= Mathf.FloorToInt(gridManagerRef.GetMaxRallySize((int)currentNode.x, (int)currentNode.y) / unitSeperation);
				
				if (rallySize == 0)
				{
					currentNode = TryFindAnyValidNodeInRow(currentNode, unitSeperation, out rallySize);
				}
				
				if (rallySize < rallySizeTarget)
				{
					rallySizeTarget 	= rallySize;
				}
				
				rallySizeTarget			= ValidateRowLength(currentNode, unitSeperation, rallySizeTarget);
			}
			
			_formationInfo.Add (info);
		}
		
		return currentNode;
	}
	
	/// <summary>
	/// Counts consecutive slots from the node, spaced unitSeperation apart along y, that exist and
	/// are walkable, up to maxRowLength. If the fourth of five slots is blocked, it returns 3.
	/// </summary>
	private int ValidateRowLength(Vector3 currentNode, int unitSeperation, int maxRowLength)
	{
		int validRowLength = 0;
		
		Vector3 currentValidationNode = currentNode;
		
		for (int i = 0; i < maxRowLength; ++i)
		{
			bool isValid = gridManagerRef.Exists((int)currentValidationNode.x, (int)currentValidationNode.y) && gridManagerRef.IsWalkable((int)currentValidationNode.x, (int)currentValidationNode.y);
			if (!isValid)
				return validRowLength;
			
			Vector3 debugPos = gridManagerRef.getGridPosition((int)currentValidationNode.x, (int)currentValidationNode.y);
			
			// Draws debug-only magenta lines for each valid slot.
			Debug.DrawLine(debugPos, debugPos + Vector3.up * FORMATION_HOLD_DURATION, Color.magenta);
			
			++validRowLength;
			currentValidationNode.y		+= unitSeperation;
		}
		
		return validRowLength;
	}
	
	/// <summary>
	/// Places archers like the melee rows, without any fixed slots. It also wraps after a row fills
	/// when the last archer completes that row, so the returned node can be a fresh row behind.
	/// </summary>
	private Vector3 AddArchersToFormation(Vector3 currentNode, int numArchers, int unitSeperation, int maxRowLength, int baseYPos, List<RomanActorBase> archers)
	{
		List<RomanActorBase> assignedActors	= new List<RomanActorBase>();
		int rowStart						= 0;
		
		int rallySizeTarget 				= maxRowLength;
		int rallySize						= Mathf.FloorToInt(gridManagerRef.GetMaxRallySize((int)currentNode.x, (int)currentNode.y) / unitSeperation);
		
		if (rallySize == 0)
		{
			currentNode = TryFindAnyValidNodeInRow(currentNode, unitSeperation, out rallySize);
		}
		
		if (rallySize < rallySizeTarget)
		{
			rallySizeTarget 				= rallySize;
		}
		
		rallySizeTarget			= ValidateRowLength(currentNode, unitSeperation, rallySizeTarget);
		
		for (int i = 0; i < numArchers; ++i)
		{
			FormationInfo info 					= new FormationInfo();
			info._formationPosition				= gridManagerRef.getGridPosition((int)currentNode.x, (int)currentNode.y);
			info._actor							= FindAndAssignNearestUnitToPosition(archers, info._formationPosition, ref assignedActors);
			
			currentNode.y 						+= unitSeperation;
			
			if (rallySizeTarget == 0)
			{
				Debug.LogError("Div/0: Current Node = "+currentNode+" on unit["+i+"]");
				return Vector3.zero;
			}
			
			if (((i - rowStart) % rallySizeTarget) == (rallySizeTarget-1))
			{
				// Where does the archer fit into the rallySize
				currentNode.x 			-= 1;
				currentNode.y 			= baseYPos;
				rowStart				= i + 1;
				
				rallySizeTarget 	= maxRowLength;
				rallySize			= Mathf.FloorToInt(gridManagerRef.GetMaxRallySize((int)currentNode.x, (int)currentNode.y) / unitSeperation);
				
				if (rallySize == 0)
				{
					currentNode = TryFindAnyValidNodeInRow(currentNode, unitSeperation, out rallySize);
				}
				
				if (rallySize < rallySizeTarget)
				{
					rallySizeTarget = rallySize;
				}
				
				rallySizeTarget			= ValidateRowLength(currentNode, unitSeperation, rallySizeTarget);
			}
			
			_formationInfo.Add (info);
		}
		
		return currentNode;
	}
	
	/// <summary>
	/// Tries 5 offsets forward in y at spacing steps, then 5 backward, then moves one row back in x
	/// and repeats. It stops once x reaches 0. From y = 10 at spacing 2 it tries 12, 14, 16, 18, 20
	/// and then 8, 6, 4, 2, 0. If nothing is found, the size is 0 and the node ends at x = 0.
	/// </summary>
	private Vector3 TryFindAnyValidNodeInRow(Vector3 rootNode, int unitSeperation, out int newFormationSize)
	{
		int rallySize 		= 0;
		int yOffsetAttempts = 5;
		
		Vector3 newRootNode	= rootNode;
		bool found			= false;
		while(newRootNode.x > 0 && !found)
		{
			newRootNode.y		= rootNode.y;
			yOffsetAttempts 	= 5;
			for ( ; yOffsetAttempts > 0; --yOffsetAttempts)
			{
				newRootNode.y += unitSeperation;
				rallySize			= Mathf.FloorToInt(gridManagerRef.GetMaxRallySize((int)newRootNode.x, (int)newRootNode.y) / unitSeperation);
				if (rallySize != 0)
				{
					yOffsetAttempts 	= 0;
					found				= true;
				}
			}
			
			if (!found)
			{
				newRootNode.y		= rootNode.y;
				yOffsetAttempts 	= 5;
				for ( ; yOffsetAttempts > 0; --yOffsetAttempts)
				{
					newRootNode.y 		-= unitSeperation;
					rallySize			= Mathf.FloorToInt(gridManagerRef.GetMaxRallySize((int)newRootNode.x, (int)newRootNode.y) / unitSeperation);
					if (rallySize != 0)
					{
						yOffsetAttempts 	= 0;
						found				= true;
					}
				}
			}
			
			if (!found)
			{
				--newRootNode.x;
			}
		}
		
		newFormationSize 	= rallySize;
		return newRootNode;
	}
	
	/// <summary>
	/// Linear scan for the closest candidate not in assignedUnits, by squared distance. Because the
	/// comparison is &lt;=, a tie goes to the later candidate. The pick is added to assignedUnits
	/// so later calls with the same list skip it.
	/// </summary>
	private RomanActorBase FindAndAssignNearestUnitToPosition(List<RomanActorBase> possibleUnits, Vector3 pos, ref List<RomanActorBase> assignedUnits)
	{
		float currentShortest 	= float.MaxValue;
		int lowestValueIndex 	= 0;
		
		int totalUnits			= possibleUnits.Count;
		
		for (int i = 0; i < totalUnits; ++i)
		{
			if (assignedUnits.Contains(possibleUnits[i]))
				continue;
			
			float dist = (possibleUnits[i].transform.position - pos).sqrMagnitude;
			
			if (dist <= currentShortest)
			{
				currentShortest = dist;
				lowestValueIndex = i;
			}
		}
		
		assignedUnits.Add(possibleUnits[lowestValueIndex]);
		
		return possibleUnits[lowestValueIndex];
	}
	
	/// <summary>
	/// Builds the wave table for the current difficulty and rolls new sizes for each sub-wave. Each
	/// sub-wave after the first spawns one defeat before the earlier enemies are all cleared. With
	/// sub-waves of 2, 3 and 4, triggers are 0, 1 and 4, and 9 defeats clear the level.
	/// </summary>
	public void GenerateSkirmishWave()
	{
		int numSubWaves = CalculateNumSubWaves();
		int onEnemyDefeat = 0;
		
		List<WaveSpawnInfo> waves = new List<WaveSpawnInfo>();
		
		for (int i = 0; i < numSubWaves; ++i)
		{
			int archerWaveSize 		= CalculateArcherWaveSize();
			int meleeWaveSize 		= CalculateMeleeWaveSize();
			
			// Archers
			if (archerWaveSize != 0)
			{
				WaveSpawnInfo archerInfo 		= new WaveSpawnInfo();
				archerInfo.attackBehaviour 		= eBehaviourProject.WELRALIA_ATTACK_RANGED;
				archerInfo.moveBehaviour 		= eBehaviourProject.WELRALIA_MOVE_BLOCKER;
				archerInfo.baseDamage 			= CalculateArcherDamage();
				archerInfo.baseHealth 			= CalculateArcherHealth();
				archerInfo.numToSpawn 			= archerWaveSize;
				
				if (i == 0)
				{
					archerInfo.spawnAtEnemyDefeat 	= 0;
				}
				else
				{
					// onEnemyDefeat still holds the total of the earlier sub-waves here, since it
					// is raised only after both entries are added.
					archerInfo.spawnAtEnemyDefeat 	= (onEnemyDefeat - 1);
				}
				archerInfo.spawnsOffScreen		= true;
				
				waves.Add(archerInfo);
			}
			
			// Melee
			if (meleeWaveSize != 0)
			{
				WaveSpawnInfo meleeInfo 		= new WaveSpawnInfo();
				meleeInfo.attackBehaviour 		= eBehaviourProject.WELRALIA_ATTACK_MELEE;
				meleeInfo.moveBehaviour 		= eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE;
				meleeInfo.baseDamage 			= CalculateMeleeDamage();
				meleeInfo.baseHealth 			= CalculateMeleeHealth();
				meleeInfo.spawnsOffScreen		= true;
				meleeInfo.numToSpawn 			= meleeWaveSize;
				
				if (i == 0)
				{
					meleeInfo.spawnAtEnemyDefeat 	= 0;
				}
				else
				{
					meleeInfo.spawnAtEnemyDefeat 	= (onEnemyDefeat-1);
				}
				
				waves.Add(meleeInfo);
			}
			
			onEnemyDefeat			+= meleeWaveSize;
			onEnemyDefeat			+= archerWaveSize;
		}
		
		numEnemiesToClearLevel = onEnemyDefeat;
		waveSpawnInfo = waves.ToArray();
	}
	
	/// <summary>
	/// The thresholds are checked in rising order and the last one met wins. Unity's integer
	/// Random.Range excludes its maximum, so difficulty 15 to 19 gives 4 or 5 sub-waves.
	/// </summary>
	private int CalculateNumSubWaves()
	{
		int numSubWaves = 3;
		if (skirmishModeDifficulty >= 5) 	numSubWaves = UnityEngine.Random.Range(3, 4);
		if (skirmishModeDifficulty >= 10) 	numSubWaves = UnityEngine.Random.Range(3, 5);
		if (skirmishModeDifficulty >= 15) 	numSubWaves = UnityEngine.Random.Range(4, 6);
		if (skirmishModeDifficulty >= 20) 	numSubWaves = UnityEngine.Random.Range(5, 8);
		return numSubWaves;
	}
	
	private int CalculateArcherWaveSize()
	{
		int archerWaveSize = 0;
		if (skirmishModeDifficulty >= 5) 	archerWaveSize = UnityEngine.Random.Range(0, 1);
		if (skirmishModeDifficulty >= 10) 	archerWaveSize = UnityEngine.Random.Range(1, 3);
		if (skirmishModeDifficulty >= 15) 	archerWaveSize = UnityEngine.Random.Range(2, 4);
		if (skirmishModeDifficulty >= 20) 	archerWaveSize = UnityEngine.Random.Range(3, 5);
		
		return archerWaveSize;
	}
	
	/// <summary>
	/// Difficulty 12 uses Range(4, 6), which gives 4 or 5 melee.
	/// </summary>
	private int CalculateMeleeWaveSize()
	{
		int meleeWaveSize = UnityEngine.Random.Range(2, 3);
		if (skirmishModeDifficulty >= 5) 	meleeWaveSize = UnityEngine.Random.Range(3, 5);
		if (skirmishModeDifficulty >= 10) 	meleeWaveSize = UnityEngine.Random.Range(4, 6);
		if (skirmishModeDifficulty >= 15) 	meleeWaveSize = UnityEngine.Random.Range(5, 7);
		if (skirmishModeDifficulty >= 20) 	meleeWaveSize = UnityEngine.Random.Range(6, 8);
		
		return meleeWaveSize;
	}
	
	/// <summary>
	/// Above difficulty 20, damage becomes difficulty / 10 in integer division, so 25 gives 2 and
	/// 30 gives 3.
	/// </summary>
	private int CalculateArcherDamage()
	{		
		int archerDamage = 2;
		if (skirmishModeDifficulty > 20) 	archerDamage = ( skirmishModeDifficulty / 10 );
		
		return archerDamage;
	}
	
	/// <summary>
	/// Above difficulty 20, health grows by one for each level past 19, so 25 gives 46. The melee
	/// health below follows the same rule from 50.
	/// </summary>
	private int CalculateArcherHealth()
	{
		int archerHealth = 40;
		if (skirmishModeDifficulty > 20) 	archerHealth = 40 + (skirmishModeDifficulty - 19);
		
		return archerHealth;
	}
	
	/// <summary>
	/// Above difficulty 20, damage becomes difficulty / 2, so 25 gives 12.
	/// </summary>
	private int CalculateMeleeDamage()
	{
		int meleeDamage = 10;
		if (skirmishModeDifficulty > 20) 	meleeDamage = ( skirmishModeDifficulty / 2 );
		
		return meleeDamage;
	}
	
	private int CalculateMeleeHealth()
	{
		int meleeHealth = 50;
		if (skirmishModeDifficulty > 20) 	meleeHealth = 50 + (skirmishModeDifficulty - 19);
		
		return meleeHealth;
	}
	
	/// <summary>
	/// Draws the current formation and chosen node in every mode. Spawn and start-point gizmos draw
	/// only in edit mode, which is also the only place the Cato and Macro start grid positions are
	/// stored.
	/// </summary>
	void OnDrawGizmos()
	{		
		if (gridManagerRef == null) return;
		
		// Show the desired formation, and each units 
		if (_formationInfo != null)
		{
			Gizmos.color = Color.blue;
			for (int i = 0; i < _formationInfo.Count; ++i)
			{
				Gizmos.DrawLine(_formationInfo[i]._actor.transform.position, _formationInfo[i]._formationPosition);
				Gizmos.DrawSphere(_formationInfo[i]._formationPosition, 0.2f);
			}
		}
		
		Gizmos.color 					= Color.cyan;
		// The stored node is grid indices, so it is converted back to a world position before
		// drawing.
		Vector3 nearestValidPosition	= gridManagerRef.getGridPosition((int)_formationNearestValidPos.x, (int)_formationNearestValidPos.y);
		Gizmos.DrawSphere(nearestValidPosition, 0.5f);
		
		Gizmos.color 					= Color.blue;
		Gizmos.DrawSphere(_formationRoot, 0.5f);
	
		// Don't run this in play mode
		if (Application.isPlaying)
			return;
		
		Gizmos.color = Color.yellow;
		
		if (catoStartPoint != null)
		{
			Gizmos.DrawSphere(catoStartPoint.position, 0.5f);
			
			Vector3 nearestGridPos	= gridManagerRef.getNearestGridPositionToWorldPos(catoStartPoint.position);

			Gizmos.DrawLine(catoStartPoint.position, nearestGridPos);
			_catoStartGridPos = nearestGridPos;
		}
		
		if (macroStartPoint != null)
		{
			Gizmos.DrawSphere(macroStartPoint.position, 0.5f);
			
			Vector3 nearestGridPos	= gridManagerRef.getNearestGridPositionToWorldPos(macroStartPoint.position);

			Gizmos.DrawLine(macroStartPoint.position, nearestGridPos);
			_macroStartGridPos = nearestGridPos;
		}
		
		if (aquiliferStartPoint != null)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawSphere(aquiliferStartPoint.position, 0.5f);
			
			Vector3 nearestGridPos	= gridManagerRef.getNearestGridPositionToWorldPos(aquiliferStartPoint.position);
			
			Gizmos.DrawLine(aquiliferStartPoint.position, nearestGridPos);
		}
		
		if (offscreenPlayerSpawnPoint != null)
		{
			Gizmos.color = Color.gray;
			Gizmos.DrawSphere(offscreenPlayerSpawnPoint.position, 0.5f);
		}
		
		if (enemySpawnPoints != null)
		{
			int spawnCount = enemySpawnPoints.Length;
			
			Gizmos.color = Color.red;
			for (int i = 0; i < spawnCount; ++i)
			{
				Gizmos.DrawSphere(enemySpawnPoints[i].position, 0.5f);
				
				Vector3 nearestGridPos	= gridManagerRef.getNearestGridPositionToWorldPos(enemySpawnPoints[i].position);
				
				Gizmos.DrawLine(enemySpawnPoints[i].position, nearestGridPos);
			}
			
			if (enemyOffScreenPoints != null)
			{
				// Then we draw the offscreen points
				Gizmos.color = Color.black;
				
				for (int i = 0; i < enemyOffScreenPoints.Length; ++i)
				{
					Gizmos.DrawSphere(enemyOffScreenPoints[i].position, 0.5f);
				}
				
				// Each spawn point is linked to its nearest offscreen point, chosen the same way
				// as at runtime.
				for (int i = 0; i < spawnCount; ++i)
				{					
					// Each enemy chooses the offscreen point closest to their spawn point
					Vector3 offscreenStart = GetNearestEnemyOffscreenPoint(enemySpawnPoints[i].position);
					
					Gizmos.DrawLine(offscreenStart, enemySpawnPoints[i].position);
				}	
			}
		}
	}
}
