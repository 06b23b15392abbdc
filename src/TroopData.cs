using UnityEngine;
using GameDefines;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One kind of troop: its data, the player's stock of it, and its training timer (a TimeManager
/// event whose key ends with the troop id).
/// </summary>
public class TroopData
{
	private const string STOCK_KEY = "TroopStock_";
	private const string TRAINING_KEY = "Training_";

	/// <summary>
	/// STANDARD and PREMIUM troops share the RallyPoint cap, ARTILLERY has the UnitEnhancer cap.
	/// </summary>
	public enum eTroopDisplayStatus
	{
		STANDARD,
		PREMIUM,
		ARTILLERY
	}

	public enum eItems
	{
		BOW,
		SHIELD,
		SPEAR,
		STAFF,
		AXE,
		ROUND_SHIELD,
		BARBARIAN_SHIELD,
		SWORD
	}

	public class CombatStats
	{
		public int _hitPoints;
		public int _attack;
		public eBehaviourProject defaultAttackBehaviour;
		public eBehaviourProject defaultMoveBehaviour;
		public string deathSoundGroup = string.Empty;
		public string takeHitSoundGroup = string.Empty;
		public string onMeleeSoundGroup = string.Empty;
		public eItems[] attachedItems = new eItems[0];
	}

	/// <summary>
	/// The cost of one troop; the gems are paid on top of the resources.
	/// </summary>
	public class TroopCost
	{
		public int _denariiCost;
		public int _foodCost;
		public int _woodCost;
		public int _alternativeGemCost;
		public int _trainingSeconds;
	}

	public string _name;
	public string _prefabName;
	public string _smallIconName;
	public eTroopDisplayStatus _troopDisplayStatus;
	public CombatStats _combatStats;
	public TroopCost _troopCost;
	public BuildingData.Requirement[] _buildingRequirements = new BuildingData.Requirement[0];
	public int _lastTrainingIndex;

	/// <summary>
	/// The stock given while the battle tutorial runs.
	/// </summary>
	public int _tutorialStock;

	private int _stock;
	private int _tutorialStockLeft;

	public int _pNumStock
	{
		get { return TroopManager.IS_TUTORIAL_MODE ? _tutorialStockLeft : _stock; }
	}

	public string _pTrainingTimeEvent
	{
		get { return TRAINING_KEY + _name; }
	}

	public bool _pIsTraining
	{
		get { return TimeManager.Instance.HasTimeEvent(_pTrainingTimeEvent); }
	}

	public string _pLocalisedName
	{
		get { return TroopManager.Instance.getLocalisedTroopName(_name); }
	}

	public bool _pAreTrainingBuildingRequirementsSatisfied
	{
		get { return getNameOfBuildingFromRequirementsNotMet() == null; }
	}

	public bool _pIsUnderTypeBasedUnitCap
	{
		get
		{
			int count = TroopManager.Instance.getNumTroopsByType(eTroopDisplayStatus.ARTILLERY);
			if (_troopDisplayStatus != eTroopDisplayStatus.ARTILLERY)
			{
				count = TroopManager.Instance.getNumTroopsByType(eTroopDisplayStatus.STANDARD) + TroopManager.Instance.getNumTroopsByType(eTroopDisplayStatus.PREMIUM);
			}
			return count < TroopManager.Instance.getTroopCapacityByType(_troopDisplayStatus);
		}
	}

	public bool _pCanPlayerAffordTraining
	{
		get
		{
			return _troopCost != null
				&& GlobalDefines.Denarii._displayValue >= _troopCost._denariiCost
				&& GlobalDefines.Food._displayValue >= _troopCost._foodCost
				&& GlobalDefines.Wood._displayValue >= _troopCost._woodCost
				&& GlobalDefines.Gems._displayValue >= _troopCost._alternativeGemCost;
		}
	}

	/// <summary>
	/// Elapsed fraction of the training, exactly -1 when the troop is not training.
	/// </summary>
	public float getTrainingProgress()
	{
		return TimeManager.Instance.GetDecimalProgress(_pTrainingTimeEvent);
	}

	/// <summary>
	/// Id of the first required building below its level, or null.
	/// </summary>
	public string getNameOfBuildingFromRequirementsNotMet()
	{
		return BuildingData.getFirstRequirementNotMet(_buildingRequirements);
	}

	/// <summary>
	/// Adds to (or, negative, takes from) the stock in use: the tutorial's while it runs, else the
	/// player's, which is saved.
	/// </summary>
	public void AddTroop(int count)
	{
		if (TroopManager.IS_TUTORIAL_MODE)
		{
			_tutorialStockLeft += count;
			return;
		}
		_stock += count;
		ObscuredPrefs.SetInt(STOCK_KEY + _name, _stock);
	}

	public void loadStock()
	{
		_stock = ObscuredPrefs.GetInt(STOCK_KEY + _name, 0);
	}

	public void startTutorialStock()
	{
		_tutorialStockLeft = _tutorialStock;
	}
}
