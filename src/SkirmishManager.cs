/*
 * Loads each level's best skirmish score from ObscuredPrefs into an array that runs parallel to
 * ChallengeManager's battleInfo, and saves new records back. It also builds random per-wave
 * rewards on demand and caches them in a list. Repeated queries therefore return the same rewards
 * until ClearData empties the cache.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class SkirmishManager : InitialisationObject
{
	/// <summary>
	/// The level ID fills {0}, so each level has its own saved key.
	/// </summary>
	private const string BEST_SCORE_SAVE_KEY = "Skirmish_{0}";
	
	private static SkirmishManager _instance;
	public static SkirmishManager Instance
	{ 
		get { return _instance; }
	}
	
	/// <summary>
	/// Index i holds the score for battleInfo[i]. startInitialising fills it, and it must run
	/// before getBestSkirmish or setBestSkirmish.
	/// </summary>
	ObscuredInt[] _bestSkirmishs;

	int _currentWave;
	bool _isSkirmishMode;
	
	public bool 	_pIsSkirmishMode	{ get { return _isSkirmishMode; } set { _isSkirmishMode = value; } }
	public int 		_pCurrentWave 		{ get { return _currentWave; } set { _currentWave = value; } }
	
	
	public class WaveReward
	{
		public Currencies 	_type;
		public int 			_ammount;
	}
	
	/// <summary>
	/// Entry waveNum - 1 holds the reward for wave waveNum. The list only grows, except through
	/// ClearData.
	/// </summary>
	List<WaveReward> _waveRewards = new List<WaveReward>();
	
	
	
	void Awake()
	{
		base.Awake();
		_instance = this;
		DontDestroyOnLoad( gameObject );
	}

	void OnDestroy()
	{
		_instance = null;
	}
	
	public override void startInitialising()
	{
		// Load the saved skirmish progress
		_bestSkirmishs = new ObscuredInt[ ChallengeManager._pInstance.battleInfo.Length ];
		
		for( int i = 0, iEnd = _bestSkirmishs.Length; i < iEnd; ++i )
		{
			_bestSkirmishs[ i ] = ObscuredPrefs.GetInt( string.Format( BEST_SCORE_SAVE_KEY, ChallengeManager._pInstance.battleInfo[ i ].levelID ), 0 );
		}
		
		// Loading is synchronous, so the state is marked finished within this same call.
		_currentState = InitialisationState.FINISHED;
	}
	
	/// <summary>
	/// Drops the cached rewards, so the next query rolls new random ones.
	/// </summary>
	public void ClearData()
	{
		_waveRewards.Clear();
	}
	
	public WaveReward getRewardFor( int waveNum )
	{
		ensureRewardsUpTo( waveNum );

		// Waves count from 1: wave 3 reads index 2.
		return _waveRewards[ waveNum - 1 ];		
	}
	
	public int getCurrencySumOf( Currencies currencyType, int upToWave )
	{
		ensureRewardsUpTo( upToWave );
		int total = 0;
		for( int i = 0, iEnd = _waveRewards.Count; i < iEnd; ++i )
		{
			// The list can be longer than upToWave from earlier calls. With 10 cached and upToWave
			// 4, only indices 0 to 3 are summed.
			if( _waveRewards[ i ]._type != currencyType || i >= upToWave ) continue;
			total += _waveRewards[ i ]._ammount;
		}
		
		return total;
	}
	
	public int getBestSkirmish( string levelID )
	{
		for( int i = 0, iEnd = ChallengeManager._pInstance.battleInfo.Length; i < iEnd; ++i )
		{
			if (ChallengeManager._pInstance.battleInfo[i].levelID != levelID) continue;
			
			return _bestSkirmishs[i];
		}
		
		return 0;
	}
	
	public void setBestSkirmish( string levelID, int value )
	{
		for( int i = 0, iEnd = ChallengeManager._pInstance.battleInfo.Length; i < iEnd; ++i )
		{
			if (ChallengeManager._pInstance.battleInfo[i].levelID != levelID) continue;
			
			// Only a strictly higher value is stored and written to prefs. An equal or lower value
			// returns without saving.
			if( _bestSkirmishs[ i ] >= value ) return;
			
			// Else its new record
			_bestSkirmishs[ i ] = value;
			ObscuredPrefs.SetInt( string.Format( BEST_SCORE_SAVE_KEY, levelID ), value );
		}

	}
	
	void ensureRewardsUpTo( int waveNum )
	{
		if( _waveRewards.Count >= waveNum ) return;
		
		// Generate the rewards as needed lazily
		for ( int i = _waveRewards.Count; i < waveNum; ++i )
		{
			_waveRewards.Add( generateNewRewardFor( i + 1 ) );
		}
	}
	
	WaveReward generateNewRewardFor( int waveNum )
	{
		WaveReward reward = new WaveReward();
		
		// Prime the pump to decide what we want
		if( waveNum % 5 == 0 )
		{
			reward._type = Currencies.GEMS;	
		}
		else
		{
			BuildingData woodBuilding = BuildingManager.Instance.getBuilding( GameDefines.BuildingDefines.WOOD_BUILDING );
			// At wood level 0, Range(0, 66) gives 0 to 65, so wood is never chosen. Otherwise 0 to
			// 99 gives 33 denarii, 33 food and 34 wood values.
			int denominator = woodBuilding._buildingLevel > 0 ? 100 : 66;
			int bias = UnityEngine.Random.Range( 0, denominator );
			if( bias < 33 )
			{
				reward._type = Currencies.DENARII;
			}
			else if( bias < 66 )
			{
				reward._type = Currencies.FOOD;
			}
			else
			{
				reward._type = Currencies.WOOD;				
			}
		}
		
		int difficulty = 1;
		float lootMultipler = 1.0f;
		// Without a battle controller, difficulty stays 1 and the multiplier stays 1.
		if( BattleGameplayController._pInstance != null )
		{
			// Want to see what the hardest wave in this level was
			difficulty = BattleGameplayController._pInstance.GetDifficultyForWave( waveNum );	
			lootMultipler = BattleGameplayController._pInstance.skirmishModeLootMultiplier;
		}
		
		// Generate the amount
		if( reward._type == Currencies.GEMS )
		{
			int minAmount = 5;
			int maxAmount = 50;
			
			// Difficulty 20 gives 20/40 = 0.5, and Lerp(5, 50, 0.5) = 27.5, which is cast down to
			// 27.
			int gemDiffuclty = Mathf.Clamp( difficulty, 0, 40 );
			
			float diffPrc = gemDiffuclty / 40.0f;
			
			reward._ammount = (int) Mathf.Lerp( minAmount, maxAmount, diffPrc );
		}
		else
		{
			int minAmount = 20;
			int maxAmount = 400;
			
			int resourceDiff = Mathf.Clamp( difficulty, 0, 30 );
			
			float diffPrc = resourceDiff / 30.0f;
			
			// Difficulty 15 gives 0.5, and Lerp(20, 400, 0.5) = 210. That is multiplied by the
			// loot multiplier and cast down. The int Random.Range after it adds -5 to 4, because
			// its upper bound is exclusive.
			int hardResult = (int) (Mathf.Lerp( minAmount, maxAmount, diffPrc ) * lootMultipler);
			
			// Add a bit of randomness in there..
			int result = hardResult + UnityEngine.Random.Range( -5, 5 );
			
			Debug.Log( "Wave Difficulty was: " + difficulty + " for wave: " + waveNum + " diffuculty Peak = " + resourceDiff + " loot multiplier = " + lootMultipler + " hardAmount = " + hardResult );
			
			reward._ammount = result;
		}
		
		return reward;		
	}
}
