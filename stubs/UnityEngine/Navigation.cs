// Stands in for Unity 4 navigation (NavMeshAgent, NavMeshPath, NavMeshHit, NavMesh). The navmesh is
// the ground plane y = 0, walkable everywhere, area "Default"; an agent walks straight lines to its
// destination or along the corners of the path it is given.
namespace UnityEngine
{
	public class NavMeshPath
	{
		private Vector3[] _corners = new Vector3[0];

		public Vector3[] corners
		{
			get { return _corners; }
			internal set { _corners = value; }
		}
	}

	public struct NavMeshHit
	{
		internal Vector3 _position;

		public Vector3 position
		{
			get { return _position; }
		}
	}

	public static class NavMesh
	{
		// Unity's three built-in areas, then the game's own.
		private static readonly string[] LAYER_NAMES = { "Default", "Not Walkable", "Jump", "PlayerSideOnly" };

		public static int GetNavMeshLayerFromName(string layerName)
		{
			for (int i = 0; i < LAYER_NAMES.Length; i++)
			{
				if (LAYER_NAMES[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}

		// The nearest navmesh point is straight below or above, on the "Default" ground plane.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit();
			if ((areaMask & 1) == 0 || System.Math.Abs(sourcePosition.y) > maxDistance)
			{
				return false;
			}
			hit._position = OnGround(sourcePosition);
			return true;
		}

		internal static Vector3 OnGround(Vector3 position)
		{
			return new Vector3(position.x, 0f, position.z);
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float acceleration = 8f;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public int avoidancePriority = 50;

		// The corners still to walk, the next one at _nextCorner; null when there is no path.
		private Vector3[] _corners;
		private int _nextCorner;
		private bool _isStopped;
		private float _currentSpeed;
		private Vector3 _velocity;
		private Vector3 _destination;

		public Vector3 velocity
		{
			get { return _velocity; }
			set
			{
				_velocity = value;
				_currentSpeed = Mathf.Sqrt(value.sqrMagnitude);
			}
		}

		public Vector3 destination
		{
			get { return _destination; }
			set
			{
				NavMeshPath newPath = new NavMeshPath();
				CalculatePath(value, newPath);
				path = newPath;
			}
		}

		// Reading gives the agent's position and the corners still ahead of it.
		public NavMeshPath path
		{
			get
			{
				NavMeshPath current = new NavMeshPath();
				if (_corners != null)
				{
					Vector3[] remaining = new Vector3[_corners.Length - _nextCorner + 1];
					remaining[0] = NavMesh.OnGround(transform.position);
					System.Array.Copy(_corners, _nextCorner, remaining, 1, remaining.Length - 1);
					current.corners = remaining;
				}
				return current;
			}
			set
			{
				_isStopped = false;
				_corners = value.corners.Length > 1 ? (Vector3[])value.corners.Clone() : null;
				_nextCorner = 1;
				if (value.corners.Length > 0)
				{
					_destination = value.corners[value.corners.Length - 1];
				}
			}
		}

		// As in Unity, only an enabled agent on an active object can plan; on the open plane the path is
		// the straight line from the agent to the target.
		public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
		{
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return false;
			}
			path.corners = new Vector3[] { NavMesh.OnGround(transform.position), NavMesh.OnGround(targetPosition) };
			return true;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = NavMesh.OnGround(newPosition);
			_corners = null;
			velocity = Vector3.zero;
			return true;
		}

		// Stays stopped until a new destination or path is given (Unity 4 has no Resume in use here).
		public void Stop()
		{
			_isStopped = true;
			velocity = Vector3.zero;
		}

		// Speeds up by acceleration towards speed and walks the corners, turning to face the way it goes.
		internal override void EngineStep()
		{
			if (_corners == null || _isStopped || !updatePosition)
			{
				velocity = Vector3.zero;
				return;
			}
			float deltaTime = Time.deltaTime;
			_currentSpeed = Mathf.MoveTowards(_currentSpeed, speed, acceleration * deltaTime);
			float step = _currentSpeed * deltaTime;
			Vector3 position = NavMesh.OnGround(transform.position);
			Vector3 heading = Vector3.zero;
			while (step > 0f && _nextCorner < _corners.Length)
			{
				Vector3 toCorner = _corners[_nextCorner] - position;
				float distance = Mathf.Sqrt(toCorner.sqrMagnitude);
				if (distance > 0.001f)
				{
					heading = toCorner * (1f / distance);
				}
				if (distance <= step)
				{
					position = _corners[_nextCorner];
					step -= distance;
					_nextCorner++;
				}
				else
				{
					position = position + heading * step;
					step = 0f;
				}
			}
			transform.position = position;
			if (updateRotation && heading.sqrMagnitude > 0f)
			{
				transform.rotation = Quaternion.LookRotation(heading);
			}
			if (_nextCorner >= _corners.Length)
			{
				_corners = null;
				velocity = Vector3.zero;
			}
			else
			{
				_velocity = heading * _currentSpeed;
			}
		}
	}
}
