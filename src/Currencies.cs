/// <summary>
/// Names each player balance; its name forms the Currency save key, so renaming one reads a fresh
/// balance of 0.
/// </summary>
public enum Currencies
{
	DENARII,
	FOOD,
	WOOD,
	GEMS,
	SCORE
}
