using UnityEngine;
using GameDefines;

/// <summary>
/// One building of the fort: its levels from the data (level 0 is "not built") and the player's
/// level, which rises only when an upgrade completes.
/// </summary>
public class BuildingData
{
	/// <summary>
	/// A building that must be at a level; buildings, troops and troop caps share it.
	/// </summary>
	public class Requirement
	{
		public string _buildingId;
		public int _buildingLevelNeeded;

		/// <summary>
		/// The building stands at the level needed; an unknown building asks nothing.
		/// </summary>
		public bool _pIsMet
		{
			get
			{
				BuildingData building = BuildingManager.Instance.getBuilding(_buildingId);
				return building == null || building._buildingLevel >= _buildingLevelNeeded;
			}
		}
	}

	/// <summary>
	/// Id of the first building of the requirements below the level it needs, or null.
	/// </summary>
	public static string getFirstRequirementNotMet(Requirement[] requirements)
	{
		for (int i = 0; i < requirements.Length; i++)
		{
			if (!requirements[i]._pIsMet)
			{
				return requirements[i]._buildingId;
			}
		}
		return null;
	}

	public class LevelCost
	{
		public int _denariiCost;
		public int _woodCost;
		public int _foodCost;
		public int _upgradeSeconds;
	}

	public class StorageCap
	{
		public int _denariiStorage;
		public int _foodStorage;
		public int _woodStorage;
	}

	public class ResourceGeneration
	{
		public int _denariiPerMin;
		public int _foodPerMin;
		public int _woodPerMin;
	}

	/// <summary>
	/// The cost and requirements of upgrading into this level, and what the level gives.
	/// </summary>
	public class BuildingLevel
	{
		public LevelCost _levelCost = new LevelCost();
		public Requirement[] _requirements = new Requirement[0];
		public StorageCap _storageCap = new StorageCap();
		public ResourceGeneration _resourceGeneration = new ResourceGeneration();
	}

	public string _name;
	public BuildingLevel[] _levels;
	public int _buildingLevel;

	/// <summary>
	/// Server time (unix seconds) from which the uncollected resources are counted.
	/// </summary>
	public double _collectedTime;

	public string _pLocalisedName
	{
		get { return BuildingManager.Instance.getLocalBuildingName(_name); }
	}

	public bool _pIsMaxLevel
	{
		get { return _buildingLevel >= _levels.Length - 1; }
	}

	public bool _pIsUpgrading
	{
		get { return TimeManager.Instance.HasTimeEvent(_name); }
	}

	public bool _pHaveBuildingRequirementsForNextLevelBeenMet
	{
		get { return !_pIsMaxLevel && getNameOfBuildingFromRequirementsNotMet() == null; }
	}

	public bool _pCanPlayerAffordUpgrade
	{
		get
		{
			BuildingLevel next = getNextLevel();
			return next != null
				&& GlobalDefines.Denarii._displayValue >= next._levelCost._denariiCost
				&& GlobalDefines.Wood._displayValue >= next._levelCost._woodCost
				&& GlobalDefines.Food._displayValue >= next._levelCost._foodCost;
		}
	}

	public bool _pHasUncollectedResources
	{
		get { return getUncollected(Currencies.DENARII) + getUncollected(Currencies.FOOD) + getUncollected(Currencies.WOOD) > 0; }
	}

	/// <summary>
	/// True when some produced resource has room under the Warehouse's storage cap.
	/// </summary>
	public bool _pCanCollectedResources
	{
		get
		{
			return getRoom(Currencies.DENARII) > 0 && getUncollected(Currencies.DENARII) > 0
				|| getRoom(Currencies.FOOD) > 0 && getUncollected(Currencies.FOOD) > 0
				|| getRoom(Currencies.WOOD) > 0 && getUncollected(Currencies.WOOD) > 0;
		}
	}

	public BuildingLevel getLevel()
	{
		return _levels[_buildingLevel];
	}

	public BuildingLevel getNextLevel()
	{
		return _pIsMaxLevel ? null : _levels[_buildingLevel + 1];
	}

	/// <summary>
	/// Id of the first building below the level that the next level needs, or null.
	/// </summary>
	public string getNameOfBuildingFromRequirementsNotMet()
	{
		BuildingLevel next = getNextLevel();
		return next == null ? null : getFirstRequirementNotMet(next._requirements);
	}

	/// <summary>
	/// Moves what the building has produced into the currencies, as far as storage allows; the
	/// rest is lost and production counts again from now.
	/// </summary>
	public void CollectResources()
	{
		collect(GlobalDefines.Denarii);
		collect(GlobalDefines.Food);
		collect(GlobalDefines.Wood);
		_collectedTime = TimeManager.Instance._pCurrentTime;
		BuildingManager.Instance.saveBuilding(this);
	}

	private void collect(Currency currency)
	{
		currency.AddToCurrency(Mathf.Min(getUncollected(currency._type), getRoom(currency._type)));
	}

	private int getUncollected(Currencies type)
	{
		ResourceGeneration generation = getLevel()._resourceGeneration;
		int perMin = type == Currencies.DENARII ? generation._denariiPerMin : type == Currencies.FOOD ? generation._foodPerMin : generation._woodPerMin;
		return (int)(perMin * (TimeManager.Instance._pCurrentTime - _collectedTime) / 60.0);
	}

	private int getRoom(Currencies type)
	{
		StorageCap cap = BuildingManager.Instance.getBuilding(BuildingDefines.WAREHOUSE_BUILDING).getLevel()._storageCap;
		if (type == Currencies.DENARII)
		{
			return Mathf.Max(0, cap._denariiStorage - GlobalDefines.Denarii._displayValue);
		}
		if (type == Currencies.FOOD)
		{
			return Mathf.Max(0, cap._foodStorage - GlobalDefines.Food._displayValue);
		}
		return Mathf.Max(0, cap._woodStorage - GlobalDefines.Wood._displayValue);
	}
}
