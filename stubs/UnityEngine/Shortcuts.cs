// Stands in for the Unity 4 shortcut members of GameObject and Component (renderer, camera,
// particleSystem), GameObject.layer and GameObject.CreatePrimitive.
namespace UnityEngine
{
	public enum PrimitiveType
	{
		Plane = 4
	}

	public sealed partial class GameObject
	{
		// The layer that Physics.Raycast tests against its layer mask (0, "Default", as in Unity).
		public int layer;

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		// A Plane is a 10 x 10 mesh in the object's local XZ plane, with a renderer and a collider.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject primitive = new GameObject(type.ToString());
			primitive.AddComponent<MeshRenderer>();
			primitive.AddComponent<MeshCollider>();
			return primitive;
		}
	}

	public partial class Component
	{
		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public ParticleSystem particleSystem
		{
			get { return GetComponent<ParticleSystem>(); }
		}
	}
}
