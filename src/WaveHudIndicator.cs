using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// HUD showing the enemies still alive from spawned waves and the size of the next wave.
/// </summary>
public class WaveHudIndicator : ProjectScreenBase 
{
    private static WaveHudIndicator _instance;
	public static WaveHudIndicator Instance
    { 
        get { return _instance; }
    }

	public UIWidget _waveIndicatorTutorialArrow;
	public UISprite[] _additionalWaves;
	public UILabel _currentWaveLabel;
	public UILabel _nextWaveLabel;
	
	public UISprite[] _allMainTabSprites;
	
	public UISprite _enemyIndicatorIcon;
	public UISprite _nextEnemyIndicatorIcon;
	
	void Awake()
    {
        _instance = this;
    }
	
	void OnDestroy()
    {
        _instance = null;
    }
	
	protected override void OnShowScreen()
	{
		// The tutorial arrow is hidden every time the screen opens, before Refresh rebuilds the
		// rest from the battle controller.
		Instance._waveIndicatorTutorialArrow.enabled = false;
		Refresh();
	}
	
	public void Refresh()
	{
		// 1st thing. Get the current wave number from the battle controter
		int numWaves = BattleGameplayController._pInstance != null ? BattleGameplayController._pInstance.waveSpawnInfo.Length : 0;
		int numEnemiesDefeated = BattleGameplayController._pInstance != null ? BattleGameplayController._pInstance._pNumEnemiesDefeated : 0;
		
		// Spawn entries sharing one spawnAtEnemyDefeat threshold count as a single wave.
		List<int> waveKillNumbersEncounted = new List<int>();
		int resultWave = 0;
		// Starts above any threshold so the first unreached one replaces it.
		int closestWaveToResult = 9999;
		int testnumAtKill = 0;
		int numDefeated = 0;
		int numDefeatedForNextWave = 0;
			
		int numTimesDefeated = 0;
		
		// First we need to find the wave that the user is at now
		if( BattleGameplayController._pInstance != null )
		{
			if( !_enemyIndicatorIcon.enabled )
			{
				_enemyIndicatorIcon.enabled = true;
			}
			_enemyIndicatorIcon.spriteName = BattleGameplayController._pInstance.enemyType;	
			_nextEnemyIndicatorIcon.spriteName = BattleGameplayController._pInstance.enemyType;	
		}
		
		// Worked example: thresholds 0(5), 0(3), 8(4), 12(6) with 10 defeated give 3 distinct
		// waves, 2 reached, testnumAtKill 12 so 2 left to kill, and 6 in the next wave.
		for( int i = 0; i < numWaves; ++i )
		{
			int waveAtKill = BattleGameplayController._pInstance.waveSpawnInfo[i].spawnAtEnemyDefeat;	
			
			if( !waveKillNumbersEncounted.Contains( waveAtKill ) )
			{
				// First time at this wave, so add it
				if( waveAtKill <= numEnemiesDefeated )
				{
					numTimesDefeated++;
				}
				waveKillNumbersEncounted.Add( waveAtKill );
			}
			
			
			// testnumAtKill sums every reached entry, not just the latest wave, so subtracting
			// kills leaves the spawned enemies not yet defeated.
			if( waveAtKill <= numEnemiesDefeated )
			{
				if( waveAtKill > resultWave )
				{
					resultWave = waveAtKill;
					numDefeated = BattleGameplayController._pInstance.waveSpawnInfo[ i ].numToSpawn;	
				}
				else if( resultWave == waveAtKill )
				{
					numDefeated += BattleGameplayController._pInstance.waveSpawnInfo[ i ].numToSpawn;	
				}
				testnumAtKill += BattleGameplayController._pInstance.waveSpawnInfo[ i ].numToSpawn;
			}
			
			// Only the lowest unreached threshold is kept; entries sharing it add together.
			if( waveAtKill > numEnemiesDefeated )
			{
				if( closestWaveToResult > waveAtKill )
				{
					closestWaveToResult = waveAtKill;
					numDefeatedForNextWave = BattleGameplayController._pInstance.waveSpawnInfo[ i ].numToSpawn;	
				}
				else if( closestWaveToResult == waveAtKill )
				{
					numDefeatedForNextWave += BattleGameplayController._pInstance.waveSpawnInfo[ i ].numToSpawn;	
				}
			}
		}
		
		// We have the screen wave number now count how many on screen are earlier or equal to that and modify our indicators...
		int numWavesInSubManager = waveKillNumbersEncounted.Count;
		
		// Distinct waves not yet reached, plus one below; in the example 3 - 2 + 1 = 2.
		int numLeft = numWavesInSubManager - numTimesDefeated;
		
		int additionalWavesCount = _additionalWaves.Length;
		int mainTabWavesCount = _allMainTabSprites.Length;
		
		// Adding one here for the fact that '0' actually IS a wave, but array positions start at 0
		numLeft = numLeft + 1;
		
		if( numLeft <= 0 )
		{
			// We are on the last wave, so lets turn off everything 
			for( int i = 0; i < additionalWavesCount; ++i )
			{
				_additionalWaves[ i ].enabled = false;
			}
			for( int i = 0; i < mainTabWavesCount; ++i )
			{
				_allMainTabSprites[ i ].enabled = false;
			}
			_nextWaveLabel.enabled = false;
			_enemyIndicatorIcon.enabled = false;
		}
		else if( numLeft <= 1 )
		{
			// numLeft 1 means every wave has spawned, so there is no next wave and no extra wave
			// sprites.
			for( int i = 0; i < additionalWavesCount; ++i )
			{
				_additionalWaves[ i ].enabled = i < (numLeft-1);
			}
			for( int i = 0; i < mainTabWavesCount; ++i )
			{
				_allMainTabSprites[ i ].enabled = true;
			}
			_nextWaveLabel.enabled = false;
			_nextEnemyIndicatorIcon.enabled = false;
			
			int numLeftToKill = testnumAtKill - numEnemiesDefeated;
						
			_currentWaveLabel.text = numLeftToKill.ToString();
		}
		else 
		{
			// One extra sprite per unreached wave; numLeft 2 enables only index 0.
			for( int i = 0; i < additionalWavesCount; ++i )
			{
				_additionalWaves[ i ].enabled = i < (numLeft-1);
			}
			for( int i = 0; i < mainTabWavesCount; ++i )
			{
				_allMainTabSprites[ i ].enabled = true;
			}
			_nextEnemyIndicatorIcon.enabled = true;
			_nextWaveLabel.enabled = true;
			// Always turn on the second label
			_nextWaveLabel.text = numDefeatedForNextWave.ToString();
			
			int numLeftToKill = testnumAtKill - numEnemiesDefeated;
			
			_currentWaveLabel.text = numLeftToKill.ToString();
		}
		
	}
}
