using UnityEngine;
using LitJson;
using GameDefines;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One reward a day by the validated time: the day after the last reward gives the next one, a
/// missed day starts again from the first.
/// </summary>
public class DailyRewardsManager : MonoBehaviour
{
	private const string DATA_FILE = "DailyRewards";
	private const string DAY_KEY = "DailyRewardDay";
	private const string INDEX_KEY = "DailyRewardIndex";
	private const int SECONDS_PER_DAY = 86400;

	private static DailyRewardsManager _instance;
	public static DailyRewardsManager Instance
	{
		get { return _instance; }
	}

	public DailyReward[] _dailyRewards;

	/// <summary>
	/// Index of the day last rewarded.
	/// </summary>
	public int LastRewardIndex
	{
		get { return ObscuredPrefs.GetInt(INDEX_KEY, 0); }
	}

	private void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
		JsonMapper.RegisterImporter<string, DailyReward.eReward>(delegate(string name) { return (DailyReward.eReward)System.Enum.Parse(typeof(DailyReward.eReward), name); });
		_dailyRewards = JsonMapper.ToObject<DailyReward[]>(((TextAsset)Resources.Load(DATA_FILE)).text);
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Grants today's reward if it is due.
	/// </summary>
	/// <returns>True when a reward was granted.</returns>
	public bool processDailyRewards()
	{
		if (!TimeManager.Instance._pHasValidatedTime)
		{
			return false;
		}
		int today = (int)(TimeManager.Instance._pCurrentTime / SECONDS_PER_DAY);
		int lastDay = ObscuredPrefs.GetInt(DAY_KEY, 0);
		if (lastDay == today)
		{
			return false;
		}
		int index = 0;
		if (lastDay == today - 1)
		{
			index = (LastRewardIndex + 1) % _dailyRewards.Length;
		}
		ObscuredPrefs.SetInt(DAY_KEY, today);
		ObscuredPrefs.SetInt(INDEX_KEY, index);
		DailyReward.RewardItem[] items = _dailyRewards[index]._rewards;
		for (int i = 0; i < items.Length; i++)
		{
			grant(items[i]._reward.ToString(), items[i]._quantity);
		}
		return true;
	}

	private void grant(string reward, int quantity)
	{
		if (reward.StartsWith("TROOP_"))
		{
			TroopManager.Instance.InstantlyAddTroop(reward.Substring("TROOP_".Length), quantity);
			return;
		}
		switch (reward)
		{
		case "RESOURCE_Denarii":
			GlobalDefines.Denarii.AddToCurrency(quantity);
			break;
		case "RESOURCE_Food":
			GlobalDefines.Food.AddToCurrency(quantity);
			break;
		case "RESOURCE_Wood":
			GlobalDefines.Wood.AddToCurrency(quantity);
			break;
		case "RESOURCE_Gems":
			GlobalDefines.Gems.AddToCurrency(quantity);
			break;
		}
	}
}
