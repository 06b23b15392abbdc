/// <summary>
/// Small helpers shared by the game's scripts.
/// </summary>
public static class Utils
{
	/// <summary>
	/// Wraps value into the inclusive range min..max, e.g. Wrap(3, 0, 2) is 0 and Wrap(-1, 0, 2) is 2.
	/// </summary>
	public static int Wrap(int value, int min, int max)
	{
		int range = max - min + 1;
		int offset = (value - min) % range;
		if (offset < 0)
		{
			offset += range;
		}
		return min + offset;
	}
}
