// Stands in for UnityEngine.Random: one generator, seeded by Engine.Reset.
namespace UnityEngine
{
	public static class Random
	{
		private const int STEPS = 1 << 24;

		private static System.Random _generator = new System.Random(0);

		// min inclusive, max exclusive (min when max <= min).
		public static int Range(int min, int max)
		{
			return max > min ? min + _generator.Next(max - min) : min;
		}

		// Both bounds inclusive.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// 0..1, both inclusive.
		public static float value
		{
			get { return _generator.Next(STEPS + 1) / (float)STEPS; }
		}

		internal static void Seed(int seed)
		{
			_generator = new System.Random(seed);
		}
	}
}
