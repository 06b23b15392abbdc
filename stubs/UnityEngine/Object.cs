// Stands in for UnityEngine.Object: the base of every engine object, with Unity's null semantics
// (a destroyed object compares equal to null and reads false), Destroy, Instantiate and
// DontDestroyOnLoad.
namespace UnityEngine
{
	public class Object
	{
		internal string _name;
		internal bool _destroyed;

		// A component goes by its GameObject's name.
		public string name
		{
			get
			{
				Component component = this as Component;
				return component != null ? component._gameObject._name : _name;
			}
			set
			{
				Component component = this as Component;
				if (component != null)
				{
					component._gameObject._name = value;
				}
				else
				{
					_name = value;
				}
			}
		}

		// At the end of the frame (after t seconds of game time), as in Unity.
		public static void Destroy(Object obj)
		{
			Engine.DestroyLater(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.DestroyLater(obj, t);
		}

		// Clones a GameObject with its children and components; references into the original's
		// hierarchy point into the clone. Awake and OnEnable run on the clone when it is active.
		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject gameObject = target as GameObject;
			if (gameObject == null && target is Component)
			{
				gameObject = ((Component)target).gameObject;
			}
			if (gameObject != null)
			{
				gameObject._dontDestroyOnLoad = true;
			}
		}

		private static bool IsNull(Object obj)
		{
			return (object)obj == null || obj._destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a);
			bool bNull = IsNull(b);
			if (aNull || bNull)
			{
				return aNull && bNull;
			}
			return (object)a == (object)b;
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return !IsNull(obj);
		}

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			return (other == null || otherObject != null) && this == otherObject;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}
	}
}
