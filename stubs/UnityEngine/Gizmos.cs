// Stands in for UnityEngine.Gizmos: editor drawing, of which nothing is drawn here.
namespace UnityEngine
{
	public static class Gizmos
	{
		private static Color _color = Color.white;

		public static Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}
}
