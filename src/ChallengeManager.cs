/*
 * Tracks per-level challenge goals during a battle, decides which goals were met, and saves the
 * completion flags. SelectChallenge picks a battle by levelID, BeginChallenge resets the counters,
 * and gameplay code feeds the On* hooks while the battle runs. EndChallenge then checks the first
 * three challenge entries of the selected battle and saves. Completion flags are stored as one
 * JSON string through ObscuredPrefs and read back in startInitialising. Best scores are stored as
 * separate per-level keys, read back in Awake.
 */
using UnityEngine;

public class ChallengeManager : InitialisationObject {
	/// <summary>
	/// Key of the single JSON string holding every battle's completion flags.
	/// </summary>
	public const string CHALLENGE_SAVE_KEY = "CHALLENGE_DATA";

	public enum eChallengeType {
		WIN_BATTLE,
		KEEP_BOTH_ALIVE,
		KILL_FRENZY,

		DONT_LOSE_SOLDIERS,
		MINIMAL_SOLDIERS_USED,
		USE_SPECIFIC_NUMBER_OFFICER_ABILITIES,
		SPEND_MINIMUM_GEMS,
		USE_PREMIUM_UNIT,
		USE_BALLISTA,
		DEFEAT_ENEMY_WITH_BACON,
		DEFEAT_ENEMY_WITH_PRAETORIAN
	}

	[System.Serializable]
	public class ChallengeInfo {
		public eChallengeType challengeType;
		public string challengeIcon;
		public string challengeLocalisationString;
		/// <summary>
		/// param1 is the threshold each challenge type compares against; param2 is read only for
		/// KILL_FRENZY, as the combo window in seconds.
		/// </summary>
		public int param1;
		public int param2;

		/// <summary>
		/// _hasCompleted persists across battles; _hasCompletedTransient is true only if the entry
		/// was marked since the last clearTransient, i.e. during the current battle.
		/// </summary>
		private bool _hasCompleted;
		private bool _hasCompletedTransient;

		/// <summary>
		/// Public, so Unity serializes it; it mirrors _hasCompleted but is not read by this class.
		/// </summary>
		public bool _debugCompleted = false;

		public bool _pHasCompleted {
			get {
				return _hasCompleted;
			}
		}

		public bool _pHasCompletedTransient {
			get {
				return _hasCompletedTransient;
			}
		}

		public void MarkAsCompleted() {
			_hasCompleted = true;
			_debugCompleted = true;
			_hasCompletedTransient = true;
		}

		/// <summary>
		/// Clears every flag; LoadChallengeData calls this when a stored value is false.
		/// </summary>
		public void MarkAsFailed() {
			_hasCompleted = false;
			_debugCompleted = false;
			_hasCompletedTransient = false;
		}

		public void clearTransient() {
			_hasCompletedTransient = false;
		}

	}

	[System.Serializable]
	public class BattleInfo {
		/// <summary>
		/// Formatted with levelID, so a levelID of "L1" gives the key "Best_Score_L1".
		/// </summary>
		private const string SAVE_KEY = "Best_Score_{0}";

		public string levelID;
		public string battleInfoLocalisationString;
		public ChallengeInfo[] challengeInfo;

		private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _bestScore;

		//PROPERTIES
		//-------------------------------------------------------------------------------------------
		public int _pNumChallengesComplete{
			get {
				// A null or empty array gives 0, and null entries are skipped rather than counted.
				if(challengeInfo==null || challengeInfo.Length==0) return 0;
				int count = 0;
				for(int i=0; i<challengeInfo.Length; ++i){
					if(challengeInfo[i]==null) continue;
					if(challengeInfo[i]._pHasCompleted){
						++count;
					}
				}
				return count;
			}
		}

		public int _pNumChallengesCompleteTransient{
			get {
				if(challengeInfo==null || challengeInfo.Length==0) return 0;
				int count = 0;
				for(int i=0; i<challengeInfo.Length; ++i){
					if(challengeInfo[i]==null) continue;
					if(challengeInfo[i]._pHasCompletedTransient){
						++count;
					}
				}
				return count;
			}
		}

		public void ClearTransient() {
			// Only the transient flag is cleared; persistent completion is left untouched.
			for(int i=0; i<challengeInfo.Length; ++i) {
				if(challengeInfo[i]==null) continue;
				challengeInfo[i].clearTransient();
			}
		}

		public void loadScore() {
			// Falls back to 0 when no score has been stored for this level.
			_bestScore = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(string.Format(SAVE_KEY, levelID), 0);
		}

		public int _pBestScore{
			get{
				return (int)_bestScore;
			}
			// Writes storage on every assignment without comparing to the old value, so the caller
			// decides whether a score is a new best.
			set{
				_bestScore = value;
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(string.Format(SAVE_KEY, levelID), value);
			}
		}
		//-------------------------------------------------------------------------------------------
	}

	//STATICS
	//------------------------------------
	private static ChallengeManager _instance;
	//------------------------------------
	
	//EXPOSED MEMBERS
	//------------------------------------
	public BattleInfo[] battleInfo;
	//------------------------------------
	
	//PRIVATE MEMBERS
	//------------------------------------
	private int _currentChallengeSet;

	private float _challengeTimer;

	private int _numSoldiersLost;
	private int _numSoldiersDeployed;
	private int _numBallistasDeployed;
	private int _gemsSpent;
	private bool _usedPremium;
	private int _officerAbilitiesUsed;
	private int _numUnitsDefeatedByPig;
	private int _numUnitsDefeatedByPraetorian;
	/// <summary>
	/// Seconds left in the current kill-frenzy window; zero or negative means no combo is running.
	/// </summary>
	private float _comboTime;
	private int _comboKills;
	/// <summary>
	/// Latches true once the combo target is reached and stays true until BeginChallenge.
	/// </summary>
	private bool _metComboRequirement;
	//------------------------------------
	
	//PROPERTIES
	//-------------------------------------------------------------------------------------------
	public static ChallengeManager _pInstance{
		get{
			return _instance;
		}
	}

	public int _pCurrentChallengeSet{
		get{
			return _currentChallengeSet;
		}
	}

	//-------------------------------------------------------------------------------------------
	
	
	protected override void Awake(){
		InitialisationFacade.Instance.addToQueue(this);
		// Keeps the manager and its counters alive across scene loads.
		DontDestroyOnLoad(gameObject);

		// Set on every Awake, so the most recently awoken instance is the one returned by
		// _pInstance.
		_instance = this;


		for(int j = 0; j < battleInfo.Length; j++) {
			if (battleInfo[j] == null) {
				continue;
			}
			battleInfo[j].loadScore();
		}
	}

	private void Update() {
		// While the battle is paused, neither timer advances, so a combo window cannot run out
		// during a pause.
		if(BattleGameplayController._pInstance != null && BattleGameplayController._pInstance._pPaused) {
			return;
		}

		_challengeTimer += Time.deltaTime;
		// Allowed to go below zero; OnEnemyDefeated only tests for <= 0.
		_comboTime -= Time.deltaTime;
	}
	
	public override void startInitialising(){		
		LoadChallengeData();
		
		// Loading is synchronous, so the state is marked finished right after it.
		_currentState = InitialisationState.FINISHED;
	}

	/// <summary>
	/// Meant to run after SelectChallenge; it clears transient flags on every battle, not just the
	/// selected one.
	/// </summary>
	public void BeginChallenge() {
		Debug.Log("<color=green>Begun Challenge: " + GetCurrentBattleInfo().levelID + "</color>");
		_challengeTimer = 0;
		_numSoldiersLost = 0;
		_numSoldiersDeployed = 0;
		_gemsSpent = 0;
		_usedPremium = false;
		_officerAbilitiesUsed = 0;
		_numUnitsDefeatedByPig = 0;
		_numBallistasDeployed = 0;
		_numUnitsDefeatedByPraetorian = 0;
		_comboTime = 0;
		_comboKills = 0;
		_metComboRequirement = false;

		for(int j = 0; j < battleInfo.Length; j++) {
			if (battleInfo[j] == null) {
				continue;
			}
			battleInfo[j].ClearTransient();
		}
	}

	/// <summary>
	/// Only ever marks challenges completed, never failed, so completions from earlier attempts
	/// survive. KEEP_BOTH_ALIVE and KILL_FRENZY are the only types that do not require battleWon.
	/// </summary>
	public void EndChallenge(bool battleWon = true) {
		Debug.Log("<color=green>Ending Challenge: " + GetCurrentBattleInfo().levelID + "</color>");

		eChallengeType type;
		ChallengeManager.BattleInfo battleInfo = GetCurrentBattleInfo();

		// Expects the selected battle to have at least three challenge entries.
		for (int i = 0; i < 3; ++i) {
			type = battleInfo.challengeInfo[i].challengeType;

			bool challengeMet = false;
			switch (type) {
				case ChallengeManager.eChallengeType.DONT_LOSE_SOLDIERS:
					// Inclusive limit: with param1 = 2, losing 2 soldiers still counts, but losing
					// 3 does not.
					if(battleWon && _numSoldiersLost <= battleInfo.challengeInfo[i].param1) {
						challengeMet = true;
					}
					break;

				case ChallengeManager.eChallengeType.KEEP_BOTH_ALIVE:
					if(BattleGameplayController._pInstance._pCatoDefeated==false && BattleGameplayController._pInstance._pMacroDefeated==false) {
						challengeMet = true;
					}
					break;

				case ChallengeManager.eChallengeType.KILL_FRENZY:
					if (_metComboRequirement) {
						challengeMet = true;
					}
					break;

				case ChallengeManager.eChallengeType.MINIMAL_SOLDIERS_USED:
					// Strict limit: with param1 = 5, deploying exactly 5 soldiers fails.
					if(battleWon && _numSoldiersDeployed < battleInfo.challengeInfo[i].param1) {
						challengeMet = true;
					}
					break;
				case ChallengeManager.eChallengeType.SPEND_MINIMUM_GEMS:
					if(battleWon && _gemsSpent < battleInfo.challengeInfo[i].param1) {
						challengeMet = true;
					}
					break;
				case ChallengeManager.eChallengeType.USE_PREMIUM_UNIT:
					if(battleWon && _usedPremium != false) {
						challengeMet = true;
					}
					break;
				case ChallengeManager.eChallengeType.USE_SPECIFIC_NUMBER_OFFICER_ABILITIES:
					// Exact match: with param1 = 2, using 3 abilities fails just as using 1 does.
					if(battleWon && _officerAbilitiesUsed == battleInfo.challengeInfo[i].param1) {
						challengeMet = true;
					}
					break;
				case ChallengeManager.eChallengeType.WIN_BATTLE:
					if(battleWon) {
						challengeMet = true;
					}
					break;

				case ChallengeManager.eChallengeType.USE_BALLISTA:
					// At-least test: with param1 = 2, deploying 2 or more ballistas succeeds.
					if(battleWon && _numBallistasDeployed >= battleInfo.challengeInfo[i].param1) {
						challengeMet = true;
					}
					break;
				case ChallengeManager.eChallengeType.DEFEAT_ENEMY_WITH_BACON:
					if(battleWon && _numUnitsDefeatedByPig >= battleInfo.challengeInfo[i].param1) {
						challengeMet = true;
					}
					break;
				case ChallengeManager.eChallengeType.DEFEAT_ENEMY_WITH_PRAETORIAN:
					if(battleWon && _numUnitsDefeatedByPraetorian >= battleInfo.challengeInfo[i].param1) {
						challengeMet = true;
					}
					break;
			}

			if(challengeMet) {
				battleInfo.challengeInfo[i].MarkAsCompleted();
			}
		}

		// Saves after every battle so new completions are stored at once.
		SaveChallengeData();
	}

	public void SaveChallengeData() {
		int battleCount = battleInfo.Length;
		// The saved shape is a JSON array of objects like {"name": levelID, "vals": [bool, ...]},
		// with vals in challenge-index order.
		LitJson.JsonData root = new LitJson.JsonData();
		
		for(int i=0; i<battleCount; ++i) {
			int challengeCount = battleInfo[i].challengeInfo.Length;
			LitJson.JsonData subData = new LitJson.JsonData();
			subData["name"] = battleInfo[i].levelID;
			subData["vals"] = new LitJson.JsonData();
			
			for (int j = 0; j < challengeCount; ++j) {
				subData["vals"].Add( battleInfo[i].challengeInfo[j]._pHasCompleted );
			}
			
			root.Add(subData);
		}
		
		SavePref(CHALLENGE_SAVE_KEY, root.ToJson());
	}
	
	public void LoadChallengeData() {
		string data = LoadPref(CHALLENGE_SAVE_KEY);
		Debug.Log("LoadData:" + data);
		
		// A null result means nothing has been saved yet, so every flag keeps its default.
		if(data != null) {
			LitJson.JsonReader jReader = new LitJson.JsonReader(data);
			LitJson.JsonData  jdata = LitJson.JsonMapper.ToObject(jReader);
			
			int battleCount = jdata.Count;
			for(int i=0; i<battleCount; ++i){
				string name = (string)jdata[i]["name"];
				// Stored entries whose name matches no current levelID are skipped.
				BattleInfo battleInfo = GetBattleInfo(name);
				if(battleInfo!=null){
					int challengeCount = jdata[i]["vals"].Count;
					// Bounded by both lengths: extra stored values are ignored, and entries past
					// the stored count keep their current state.
					for(int j=0; j<challengeCount && j<battleInfo.challengeInfo.Length; ++j){
						if((bool)jdata[i]["vals"][j]==true){
							battleInfo.challengeInfo[j].MarkAsCompleted();
						} else {
							battleInfo.challengeInfo[j].MarkAsFailed();
						}
					}
				}
			}
		}
	}

	public BattleInfo GetBattleInfo(string id){
		for(int i=0; i<battleInfo.Length; ++i){
			// Returns the first battle with a matching levelID, or null if none matches.
			if(battleInfo[i].levelID==id) {
				return battleInfo[i];
			}
		}
		return null;
	}

	public int getTotalChallengesComplete(){
		int count = 0;
		for(int i=0; i<battleInfo.Length; ++i) {
			// Skips null battles and battles with a null or empty challenge array; only persistent
			// flags are counted.
			if(battleInfo[i] == null || battleInfo[i].challengeInfo == null || battleInfo[i].challengeInfo.Length == 0) continue;
			for(int j=0; j<battleInfo[i].challengeInfo.Length; ++j) {
				if(battleInfo[i].challengeInfo[j] == null || !battleInfo[i].challengeInfo[j]._pHasCompleted) {
					continue;
				}
				++count;
			}
		}
		return count;
	}

	
	private void SavePref( string key, string value ) {
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(key, value);
	}

	private string LoadPref( string key ) {
		// Returns null instead of a default string so LoadChallengeData can tell that no data was
		// ever saved.
		if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(key)) {
			return null;
		}
		return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(key);
	}
	
	
	//METHODS
	//-------------------------------------------------------------------------------------------
	public BattleInfo GetCurrentBattleInfo() {
		// The index comes from SelectChallenge and is 0 if nothing was selected.
		return battleInfo[_currentChallengeSet];
	}

	//Challenge goals
	//--
	public void OnSoldierLost() {
		_numSoldiersLost++;
	}

	/// <summary>
	/// The first kill only opens a window of param2 seconds and sets the count to 0. Later kills
	/// inside the window raise the count, and kills do not extend the window. With param1 = 3 and
	/// param2 = 5, four kills within 5 seconds meet the goal. If the battle has no KILL_FRENZY
	/// entry, the window never opens and no kills are counted.
	/// </summary>
	public void OnEnemyDefeated() {
		//Start a combo after an enemy dies
		if(_comboTime <= 0) {
			//If combo is over or not started, check if there is any kill frenzy challenges on the level
			ChallengeManager.BattleInfo battleInfo = GetCurrentBattleInfo();
			for (int i = 0; i < 3; ++i) {
				if (battleInfo.challengeInfo[i].challengeType == ChallengeManager.eChallengeType.KILL_FRENZY) {
					// If several entries are KILL_FRENZY, the last one's window length wins.
					_comboTime = battleInfo.challengeInfo[i].param2;
					_comboKills = 0;
				}
			}
		}
		else {
			//If combo is ongoing, count up the hits
			++_comboKills;

			//Check if we've just met the combo requirement
			ChallengeManager.BattleInfo battleInfo = GetCurrentBattleInfo();
			for (int i = 0; i < 3; ++i) {
				if (battleInfo.challengeInfo[i].challengeType == ChallengeManager.eChallengeType.KILL_FRENZY) {
					if(_comboKills >= battleInfo.challengeInfo[i].param1) {
						_metComboRequirement = true;
					}
				}
			}
		}
	}

	public void OnOfficerAbilityUsed() {
		_officerAbilitiesUsed++;
	}

	public void OnBallistaDeployed() {
		_numBallistasDeployed++;
	}

	public void OnEnemyDefeatedByPig() {
		_numUnitsDefeatedByPig++;
	}

	public void OnEnemyDefeatedByPraetorian() {
		_numUnitsDefeatedByPraetorian++;
	}

	public void OnSoldierDeployed(bool isPremium = false) {
		// Once any premium unit is deployed, the flag stays true until BeginChallenge.
		_usedPremium |= isPremium;
		_numSoldiersDeployed++;
	}

	public void OnGemsSpent(int amount) {
		_gemsSpent += amount;
	}
	//--
	
	public void SelectChallenge(string challenge) {
		// The first matching levelID wins. If none matches, a warning is logged and the previous
		// selection is kept.
		for(int i=0; i<battleInfo.Length; ++i) {
			if(battleInfo[i].levelID==challenge) {
				Debug.Log("<color=green>Selected Challenge: " + challenge + "</color>");
				_currentChallengeSet = i;
				return;
			}
		}
		Debug.LogWarning("Couldn't Find Challenge Set: " + challenge);
	}
	//-------------------------------------------------------------------------------------------
}
