// Stands in for UnityEngine.Rect and UnityEngine.Bounds.
namespace UnityEngine
{
	public struct Rect
	{
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		/// <summary>
		/// Unlike Unity's Rect, the position and size can't be changed after construction.
		/// </summary>
		public Rect(float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public float x
		{
			get { return _x; }
		}

		public float y
		{
			get { return _y; }
		}

		public float width
		{
			get { return _width; }
		}

		public float height
		{
			get { return _height; }
		}

		// Lower edges inside, upper edges outside, as in Unity.
		public bool Contains(Vector2 point)
		{
			return point.x >= _x && point.x < _x + _width && point.y >= _y && point.y < _y + _height;
		}
	}

	public struct Bounds
	{
		private Vector3 _center;
		private Vector3 _size;

		public Bounds(Vector3 center, Vector3 size)
		{
			_center = center;
			_size = size;
		}

		public Vector3 center
		{
			get { return _center; }
		}

		public Vector3 size
		{
			get { return _size; }
		}
	}
}
