/*
 * Keeps tutorial progress as one int in PlayerPrefs. Below 19 is the battle tutorial, 19 to 49 is
 * the fort tutorial, and 50 or more means done. At startup it loads the index, grants starting
 * currency on first boot, and sets flow variables for the start screens from the index and the
 * time check. Every change through setTutorialIndex, incrementTutorialIndex or finishedCombat is
 * saved at once.
 */
using UnityEngine;

public class TutorialManager : InitialisationObject
{
	private const string TUTORIAL_INDEX_KEY = "TutorialIndex";
	private const string TUTORIAL_BATTLE_LEVEL = "Level_FO00OF";
	private const int END_OF_BATTLE_TUTORIAL_INDEX = 19;
	private const int END_OF_TUTORIAL_INDEX = 50;
	
	private static TutorialManager _instance;
	public static TutorialManager Instance
	{ 
		get { return _instance; }
	}
	
	int _tutorialIndex = 0;
	
	public int _pCurrentTutorialIndex { get { return _tutorialIndex; } }
	
	/// <summary>
	/// True for indices 19 through 49.
	/// </summary>
	public bool _pIsInFortTutorial
	{ get { return _tutorialIndex >= END_OF_BATTLE_TUTORIAL_INDEX && _tutorialIndex < END_OF_TUTORIAL_INDEX; } }
	

	/// <summary>
	/// Also true for 0, the value before first boot has run.
	/// </summary>
	public bool _pIsInBattleTutorial
	{ get { return _tutorialIndex < END_OF_BATTLE_TUTORIAL_INDEX; } }
	
	public int 		_pTutorialIndex 			{ get { return _tutorialIndex; } }

	public bool _pIsTutorialCompleted
	{ get { return _tutorialIndex >= END_OF_TUTORIAL_INDEX; }}

	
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
		base.startInitialising();
		
		// This is read once here and decides whether the tutorial battle route is used.
		bool isTimeValidated = TimeManager.Instance._pHasValidatedTime;
		
		if( PlayerPrefs.HasKey( TUTORIAL_INDEX_KEY ) )
		{
			_tutorialIndex = PlayerPrefs.GetInt( TUTORIAL_INDEX_KEY );
		}
		
		// A missing key or a saved 0 counts as first boot. onFirstBoot saves 1, so the grant
		// happens once per saved progress.
		if( _tutorialIndex == 0 )
		{
			onFirstBoot();	
		}
		
		Debug.Log( "Current tutorial index [" + _tutorialIndex + "]" );
		
		_currentState = InitialisationState.FINISHED;
		
		// startingScreenByIndex can also set UpgradeBuildingOverlay.BUILDING_ID as a side effect.
		FlowFacade.SetFlowVariable( "BaseBuildingStartScreen", startingScreenByIndex( _tutorialIndex ) );
		
		// Without validated time, even a battle-tutorial player gets LevelSelect, and the main
		// screen is ConnectionLost.
		if( _pIsInBattleTutorial && isTimeValidated )
		{
			configureNavigationForTutorialBattle();
		}
		else
		{
			FlowFacade.SetFlowVariable( "MainStartScreen", isTimeValidated ? "Facebook" : "ConnectionLost" );
			FlowFacade.SetFlowVariable( "BattleStartScreen", "LevelSelect" );
		}
	}
	
	/// <summary>
	/// Points the flow straight into the tutorial level and sets the static SKIP_TO_COMBAT flag.
	/// </summary>
	public void configureNavigationForTutorialBattle()
	{
		FlowFacade.SetFlowVariable( "MainStartScreen", "BattleFlow" );
		FlowFacade.SetFlowVariable( "BattleStartScreen", "DialogueOverlayTutorial" );
		FlowFacade.SetFlowVariable( "LevelSelected", TUTORIAL_BATTLE_LEVEL );
		BattleObjectives.SKIP_TO_COMBAT = true;
	}
	
	public void finishedCombat()
	{
		// protection from the scripts
		if( _tutorialIndex > END_OF_BATTLE_TUTORIAL_INDEX )
		{
			return;
		}
		
		// Any index up to 19 becomes 19, which moves the player into the fort tutorial. An index
		// of exactly 19 is saved again unchanged.
		_tutorialIndex = END_OF_BATTLE_TUTORIAL_INDEX; 
		saveTutorialIndex(); 
	}
	
	/// <summary>
	/// There is no range check, and the value is saved immediately.
	/// </summary>
	public void setTutorialIndex( int newIndex )
	{ 
		_tutorialIndex = newIndex;
		saveTutorialIndex();
	}
	
	public void incrementTutorialIndex()
	{
		setTutorialIndex( _tutorialIndex + 1 );
	}
	
	void onFirstBoot()
	{
		// The grants come to 125 denarii (500·0.25 = 125), 100 food and 25 gems.
		GameDefines.GlobalDefines.Denarii.AddToCurrency( toNearest( 500,  0.25f, 25f ) );
		GameDefines.GlobalDefines.Food.AddToCurrency( toNearest( 400,  0.25f, 25f ) );
		GameDefines.GlobalDefines.Gems.AddToCurrency( toNearest( 100,  0.25f, 25f ) );
		
		_tutorialIndex = 1;
		
		saveTutorialIndex();
	}
	
	/// <summary>
	/// Rounds baseValue·decimalModifier up to a multiple of roundingValue. For example, 90·0.25 =
	/// 22.5, 22.5/25 = 0.9, ceil gives 1, so the result is 25.
	/// </summary>
	int toNearest( int baseValue, float decimalModifier, float roundingValue )
	{
		return Mathf.CeilToInt( ( baseValue * decimalModifier ) / roundingValue ) * (int)roundingValue;
	}	
	
	void saveTutorialIndex()
	{
		PlayerPrefs.SetInt( TUTORIAL_INDEX_KEY, _tutorialIndex );
	}
	
	/// <summary>
	/// Indices not listed fall to BaseBuilding. The upgrade cases set the static BUILDING_ID before
	/// returning.
	/// </summary>
	string startingScreenByIndex( int tutorialIndex )
	{
		switch( tutorialIndex )
		{
		case 22 :
		case 29 :
		case 36 :
		case 37 :
		case 43 :
		case 44 :
			return "BuildingOverlay";
		
		case 23 :
			// Index 23 opens the upgrade overlay on the food building.
			UpgradeBuildingOverlay.BUILDING_ID = GameDefines.BuildingDefines.FOOD_BUILDING;
			return "UpgradeBuildingOverlay";
		
		case 30 :
			UpgradeBuildingOverlay.BUILDING_ID = GameDefines.BuildingDefines.DENARII_BUILDING;
			return "UpgradeBuildingOverlay";
		
		case 38 :
			UpgradeBuildingOverlay.BUILDING_ID = GameDefines.BuildingDefines.BARRACKS_BUILDING;
			return "UpgradeBuildingOverlay";
		
		case 45 :
			UpgradeBuildingOverlay.BUILDING_ID = GameDefines.BuildingDefines.RALLY_BUILDING;
			return "UpgradeBuildingOverlay";
		
		case 26 :
		case 33 :
		case 40 :
		case 47 :
			return "FinishBuildingOverlay";
		
		default :
			return "BaseBuilding";
		}
	}
}
