// Stands in for UnityEngine.Vector3 (the members the game and the other stand-ins call).
namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Vector3 one
		{
			get { return new Vector3(1f, 1f, 1f); }
		}

		public static Vector3 up
		{
			get { return new Vector3(0f, 1f, 0f); }
		}

		public static Vector3 right
		{
			get { return new Vector3(1f, 0f, 0f); }
		}

		public static Vector3 forward
		{
			get { return new Vector3(0f, 0f, 1f); }
		}

		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}

		public Vector3 normalized
		{
			get
			{
				float length = Mathf.Sqrt(sqrMagnitude);
				return length > 1E-05f ? this * (1f / length) : zero;
			}
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		// Turns a toward b as directions (through the angle between them) while the length goes
		// linearly from |a| to |b|.
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			float lengthA = Mathf.Sqrt(a.sqrMagnitude);
			float lengthB = Mathf.Sqrt(b.sqrMagnitude);
			if (lengthA < 1E-05f || lengthB < 1E-05f)
			{
				return Lerp(a, b, t);
			}
			Vector3 from = a * (1f / lengthA);
			Vector3 to = b * (1f / lengthB);
			float cosine = Mathf.Clamp(Dot(from, to), -1f, 1f);
			float angle = (float)System.Math.Acos(cosine);
			if (angle < 1E-05f)
			{
				return Lerp(a, b, t);
			}
			Vector3 axis = Cross(from, to);
			if (axis.sqrMagnitude < 1E-10f)
			{
				// Opposite directions: turn about any axis square to them.
				axis = Cross(from, System.Math.Abs(from.x) < 0.9f ? right : up);
			}
			Vector3 direction = Quaternion.AngleAxis(angle * t * Mathf.Rad2Deg, axis) * from;
			return direction * (lengthA + (lengthB - lengthA) * t);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 offset = target - current;
			float distance = Mathf.Sqrt(offset.sqrMagnitude);
			if (distance <= maxDistanceDelta || distance == 0f)
			{
				return target;
			}
			return current + offset * (maxDistanceDelta / distance);
		}

		/// <summary>
		/// Dot, Cross and Scale are internal here; Unity makes them public.
		/// </summary>
		internal static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		internal static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		internal static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a)
		{
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}
}
