using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The fort's buildings: their data, the player's levels, the one upgrade that may run (a
/// TimeManager event named after the building) and the completions not yet shown.
/// </summary>
public class BuildingManager : InitialisationObject
{
	private const string DATA_FILE = "Buildings";
	private const string LEVEL_KEY = "BuildingLevel_";
	private const string COLLECTED_KEY = "BuildingCollected_";
	private const string UPGRADE_KEY = "BuildingUpgrade";
	private const string COMPLETED_KEY = "BuildingsCompleted";

	private static BuildingManager _instance;
	public static BuildingManager Instance
	{
		get { return _instance; }
	}

	private BuildingData[] _buildings = new BuildingData[0];
	private string _upgradeInProgress;
	private List<string> _completed = new List<string>();

	public bool _pHasUnhandledTimeEvents
	{
		get { return _completed.Count > 0; }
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
	/// Loads the buildings and the saved levels, upgrade and completions.
	/// </summary>
	public override void startInitialising()
	{
		base.startInitialising();
		_buildings = JsonMapper.ToObject<BuildingData[]>(((TextAsset)Resources.Load(DATA_FILE)).text);
		for (int i = 0; i < _buildings.Length; i++)
		{
			string id = _buildings[i]._name;
			if (ObscuredPrefs.HasKey(LEVEL_KEY + id))
			{
				_buildings[i]._buildingLevel = ObscuredPrefs.GetInt(LEVEL_KEY + id, 0);
				_buildings[i]._collectedTime = double.Parse(ObscuredPrefs.GetString(COLLECTED_KEY + id), CultureInfo.InvariantCulture);
			}
			else
			{
				_buildings[i]._collectedTime = TimeManager.Instance._pCurrentTime;
			}
		}
		string upgrade = ObscuredPrefs.GetString(UPGRADE_KEY);
		_upgradeInProgress = string.IsNullOrEmpty(upgrade) ? null : upgrade;
		string completed = ObscuredPrefs.GetString(COMPLETED_KEY);
		_completed = new List<string>(string.IsNullOrEmpty(completed) ? new string[0] : completed.Split(','));
		_currentState = InitialisationState.FINISHED;
	}

	private void Update()
	{
		cleanTimeEventList();
	}

	public BuildingData getBuilding(string id)
	{
		for (int i = 0; i < _buildings.Length; i++)
		{
			if (_buildings[i]._name == id)
			{
				return _buildings[i];
			}
		}
		return null;
	}

	public string[] getAllBuildingNames()
	{
		string[] names = new string[_buildings.Length];
		for (int i = 0; i < _buildings.Length; i++)
		{
			names[i] = _buildings[i]._name;
		}
		return names;
	}

	public string getLocalBuildingName(string id)
	{
		return LocalisationFacade.Instance.GetString("BuildingNames." + id);
	}

	/// <returns>The building being upgraded, or null.</returns>
	public string getNameOfBuildingUpgradeInProgress()
	{
		return _upgradeInProgress;
	}

	/// <summary>
	/// Starts the timed upgrade to the next level; the callers have paid for it already.
	/// </summary>
	public void StartUpgrade(BuildingData building)
	{
		TimeManager.Instance.AddTimeEvent(building._name, building.getNextLevel()._levelCost._upgradeSeconds);
		_upgradeInProgress = building._name;
		ObscuredPrefs.SetString(UPGRADE_KEY, _upgradeInProgress);
	}

	/// <summary>
	/// Completes the upgrade now; the gems have been paid already.
	/// </summary>
	public void InstantlyUpgradeBuilding(BuildingData building)
	{
		TimeManager.Instance.RemoveTimeEvent(building._name);
		completeUpgrade(building);
	}

	/// <summary>
	/// Turns an upgrade whose timer has run out into a completion to show.
	/// </summary>
	public void cleanTimeEventList()
	{
		if (_upgradeInProgress != null && !TimeManager.Instance.HasTimeEvent(_upgradeInProgress))
		{
			completeUpgrade(getBuilding(_upgradeInProgress));
		}
	}

	/// <summary>
	/// Takes the next completion to show, and returns its building id.
	/// </summary>
	public string HandleOneTimeEvent()
	{
		string id = _completed[0];
		_completed.RemoveAt(0);
		ObscuredPrefs.SetString(COMPLETED_KEY, string.Join(",", _completed.ToArray()));
		return id;
	}

	/// <summary>
	/// Shows each building's "resources ready" icon while it has something to collect.
	/// </summary>
	public void UpdateVisuals()
	{
		for (int i = 0; i < _buildings.Length; i++)
		{
			BuildingObjectGroup group = BuildingGameObjects.Instance.getGameObjects(_buildings[i]._name);
			if (group != null && group._resourceIconObject != null)
			{
				group._resourceIconObject.SetActive(_buildings[i]._pHasUncollectedResources);
			}
		}
	}

	public void saveBuilding(BuildingData building)
	{
		ObscuredPrefs.SetInt(LEVEL_KEY + building._name, building._buildingLevel);
		ObscuredPrefs.SetString(COLLECTED_KEY + building._name, building._collectedTime.ToString("R", CultureInfo.InvariantCulture));
	}

	private void completeUpgrade(BuildingData building)
	{
		// A new building starts producing when it is built.
		if (building._buildingLevel == 0)
		{
			building._collectedTime = TimeManager.Instance._pCurrentTime;
		}
		building._buildingLevel++;
		saveBuilding(building);
		if (_upgradeInProgress == building._name)
		{
			_upgradeInProgress = null;
			ObscuredPrefs.SetString(UPGRADE_KEY, string.Empty);
		}
		_completed.Add(building._name);
		ObscuredPrefs.SetString(COMPLETED_KEY, string.Join(",", _completed.ToArray()));
	}
}
