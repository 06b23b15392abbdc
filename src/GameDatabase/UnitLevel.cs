namespace GameDatabase.Enums
{
	/// <summary>
	/// A building level, as UpgradeBuildingOverlay names them.
	/// </summary>
	public enum UnitLevel
	{
		ZERO = 0,
		ONE = 1,
		TWO = 2,
		THREE = 3,
		FOUR = 4
	}
}
