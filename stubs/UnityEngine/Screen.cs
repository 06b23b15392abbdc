// Stands in for UnityEngine.Screen: a 1280 x 720 landscape device screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}
	}
}
