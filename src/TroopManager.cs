using UnityEngine;
using System.Collections.Generic;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The troops: their data, the player's stock (or the battle tutorial's), the caps by building
/// level, and the one training slot.
/// </summary>
public class TroopManager : InitialisationObject
{
	private const string TROOPS_FILE = "Troops";
	private const string CAPACITIES_FILE = "TroopCapacities";
	private const string FREEBIE_KEY = "TutorialFreebie";

	/// <summary>
	/// The cap of one kind of troop, by the level of the building that its requirement names.
	/// </summary>
	public class TroopCapacity
	{
		public class CapacityLevel
		{
			public BuildingData.Requirement[] _requirements;
			public int _capacity;
		}

		public TroopData.eTroopDisplayStatus _troopType;

		/// <summary>
		/// In ascending order of the level needed; the last that the building reaches applies.
		/// </summary>
		public CapacityLevel[] _levels;
	}

	private static TroopManager _instance;
	public static TroopManager Instance
	{
		get { return _instance; }
	}

	public static bool IS_TUTORIAL_MODE;
	public static bool HAS_GOTTEN_TUTORIAL_FREEBIE;

	public TroopCapacity[] _troopCaps = new TroopCapacity[0];

	private TroopData[] _troops = new TroopData[0];

	public bool _pCanTrainMore
	{
		get { return getTroopInTraining() == null; }
	}

	protected override void Awake()
	{
		base.Awake();
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Loads the troops, the caps, the stock and the freebie flag.
	/// </summary>
	public override void startInitialising()
	{
		base.startInitialising();
		JsonMapper.RegisterImporter<string, TroopData.eTroopDisplayStatus>(delegate(string name) { return (TroopData.eTroopDisplayStatus)System.Enum.Parse(typeof(TroopData.eTroopDisplayStatus), name); });
		JsonMapper.RegisterImporter<string, TroopData.eItems>(delegate(string name) { return (TroopData.eItems)System.Enum.Parse(typeof(TroopData.eItems), name); });
		JsonMapper.RegisterImporter<string, eBehaviourProject>(delegate(string name) { return (eBehaviourProject)System.Enum.Parse(typeof(eBehaviourProject), name); });
		_troops = JsonMapper.ToObject<TroopData[]>(((TextAsset)Resources.Load(TROOPS_FILE)).text);
		_troopCaps = JsonMapper.ToObject<TroopCapacity[]>(((TextAsset)Resources.Load(CAPACITIES_FILE)).text);
		for (int i = 0; i < _troops.Length; i++)
		{
			_troops[i].loadStock();
		}
		IS_TUTORIAL_MODE = false;
		HAS_GOTTEN_TUTORIAL_FREEBIE = ObscuredPrefs.GetInt(FREEBIE_KEY, 0) == 1;
		_currentState = InitialisationState.FINISHED;
	}

	public TroopData getTroop(string id)
	{
		for (int i = 0; i < _troops.Length; i++)
		{
			if (_troops[i]._name == id)
			{
				return _troops[i];
			}
		}
		return null;
	}

	public TroopData getTroopByPrefabName(string prefabName)
	{
		for (int i = 0; i < _troops.Length; i++)
		{
			if (_troops[i]._prefabName == prefabName)
			{
				return _troops[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The ids in data order; trainableOnly leaves out the troops that cannot be trained (the
	/// officers and the aquilifer).
	/// </summary>
	public string[] getAllTroopNames(bool trainableOnly)
	{
		List<string> names = new List<string>();
		for (int i = 0; i < _troops.Length; i++)
		{
			if (!trainableOnly || _troops[i]._troopCost != null)
			{
				names.Add(_troops[i]._name);
			}
		}
		return names.ToArray();
	}

	public string getLocalisedTroopName(string id)
	{
		return LocalisationFacade.Instance.GetString("TroopNames." + id);
	}

	public void InstantlyAddTroop(TroopData troop, int count)
	{
		troop.AddTroop(count);
	}

	public void InstantlyAddTroop(string id, int count)
	{
		getTroop(id).AddTroop(count);
	}

	public void DeductTroop(TroopData troop)
	{
		troop.AddTroop(-1);
	}

	/// <summary>
	/// Ends the troop's training now and puts it into stock; the gems have been paid already.
	/// </summary>
	public void InstantlyFinishTraining(TroopData troop)
	{
		TimeManager.Instance.RemoveTimeEvent(troop._pTrainingTimeEvent);
		troop.AddTroop(1);
	}

	public TroopData getTroopInTraining()
	{
		for (int i = 0; i < _troops.Length; i++)
		{
			if (_troops[i]._pIsTraining)
			{
				return _troops[i];
			}
		}
		return null;
	}

	public int getNumTroopsByType(TroopData.eTroopDisplayStatus type)
	{
		int count = 0;
		for (int i = 0; i < _troops.Length; i++)
		{
			if (_troops[i]._troopDisplayStatus == type)
			{
				count += _troops[i]._pNumStock;
			}
		}
		return count;
	}

	/// <summary>
	/// The cap at the present building levels; PREMIUM troops count under the STANDARD cap.
	/// </summary>
	public int getTroopCapacityByType(TroopData.eTroopDisplayStatus type)
	{
		if (type == TroopData.eTroopDisplayStatus.PREMIUM)
		{
			type = TroopData.eTroopDisplayStatus.STANDARD;
		}
		int capacity = 0;
		for (int i = 0; i < _troopCaps.Length; i++)
		{
			if (_troopCaps[i]._troopType != type)
			{
				continue;
			}
			for (int j = 0; j < _troopCaps[i]._levels.Length; j++)
			{
				if (_troopCaps[i]._levels[j]._requirements[0]._pIsMet)
				{
					capacity = _troopCaps[i]._levels[j]._capacity;
				}
			}
		}
		return capacity;
	}

	/// <summary>
	/// The battle tutorial's fixed stock replaces the player's until endTutorialMode.
	/// </summary>
	public void startTutorialMode()
	{
		IS_TUTORIAL_MODE = true;
		for (int i = 0; i < _troops.Length; i++)
		{
			_troops[i].startTutorialStock();
		}
	}

	public void endTutorialMode()
	{
		IS_TUTORIAL_MODE = false;
	}

	public void GotTutorialFreebie()
	{
		HAS_GOTTEN_TUTORIAL_FREEBIE = true;
		ObscuredPrefs.SetInt(FREEBIE_KEY, 1);
	}
}
