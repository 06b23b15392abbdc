/// <summary>
/// The reward of one day: a few items, each troops or a resource.
/// </summary>
[System.Serializable]
public class DailyReward
{
	/// <summary>
	/// TROOP_ and a troop id, or RESOURCE_ and a currency name; the rest of the name is also the
	/// localisation key suffix and the sprite name.
	/// </summary>
	public enum eReward
	{
		TROOP_LEGIONARY,
		TROOP_AUXILIARY,
		TROOP_VELITES,
		TROOP_PILUM_THROWER,
		TROOP_BURNING_PIGS,
		TROOP_PRAETORIAN,
		RESOURCE_Denarii,
		RESOURCE_Food,
		RESOURCE_Wood,
		RESOURCE_Gems
	}

	[System.Serializable]
	public class RewardItem
	{
		public eReward _reward;
		public int _quantity;
	}

	public RewardItem[] _rewards;
}
