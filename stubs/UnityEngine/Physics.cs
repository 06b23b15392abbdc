// Stands in for UnityEngine physics queries: Ray, RaycastHit, Physics.Raycast against the live
// colliders (BoxCollider, and the MeshCollider of a CreatePrimitive(Plane)), Physics.gravity.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 _origin;
		private Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin
		{
			get { return _origin; }
		}

		public Vector3 direction
		{
			get { return _direction; }
		}
	}

	public struct RaycastHit
	{
		internal Vector3 _point;
		internal Collider _collider;
		internal float _distance;

		public Vector3 point
		{
			get { return _point; }
		}

		public Collider collider
		{
			get { return _collider; }
		}
	}

	public static class Physics
	{
		// Every layer but 2 ("Ignore Raycast"), as Unity's default mask.
		private const int DEFAULT_RAYCAST_LAYERS = ~(1 << 2);

		private static Vector3 _gravity = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity
		{
			get { return _gravity; }
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(ray, out hitInfo, maxDistance, DEFAULT_RAYCAST_LAYERS);
		}

		// The nearest hit along the ray, within maxDistance, among the colliders of active objects
		// whose layer is in layerMask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool hasHit = false;
			List<Collider> colliders = Engine.FindAll<Collider>();
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider collider = colliders[i];
				float distance;
				if (!collider.gameObject.activeInHierarchy || (layerMask & (1 << collider.gameObject.layer)) == 0)
				{
					continue;
				}
				if (collider.Raycast(ray, maxDistance, out distance) && (!hasHit || distance < hitInfo._distance))
				{
					hasHit = true;
					hitInfo._distance = distance;
					hitInfo._point = ray.origin + ray.direction * distance;
					hitInfo._collider = collider;
				}
			}
			return hasHit;
		}
	}

	public abstract class Collider : Component
	{
		// The distance along the ray to where it enters this collider, if within maxDistance.
		internal abstract bool Raycast(Ray ray, float maxDistance, out float distance);
	}

	// An axis-aligned box: center and size in the object's local units, placed by the transform's
	// position and scaled by its localScale.
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Raycast(Ray ray, float maxDistance, out float distance)
		{
			Vector3 scale = transform.localScale;
			Vector3 middle = transform.position + new Vector3(center.x * scale.x, center.y * scale.y, center.z * scale.z);
			Vector3 half = new Vector3(size.x * scale.x, size.y * scale.y, size.z * scale.z) * 0.5f;
			float near = 0f;
			float far = maxDistance;
			distance = 0f;
			if (!Slab(ray.origin.x - middle.x, ray.direction.x, half.x, ref near, ref far)
				|| !Slab(ray.origin.y - middle.y, ray.direction.y, half.y, ref near, ref far)
				|| !Slab(ray.origin.z - middle.z, ray.direction.z, half.z, ref near, ref far))
			{
				return false;
			}
			distance = near;
			return true;
		}

		// Narrows near..far to where the ray lies within -half..half on one axis (origin relative to
		// the box's middle); false when nothing is left.
		private static bool Slab(float origin, float direction, float half, ref float near, ref float far)
		{
			half = System.Math.Abs(half);
			if (direction == 0f)
			{
				return origin >= -half && origin <= half;
			}
			float enter = (-half - origin) / direction;
			float exit = (half - origin) / direction;
			if (enter > exit)
			{
				float swap = enter;
				enter = exit;
				exit = swap;
			}
			near = enter > near ? enter : near;
			far = exit < far ? exit : far;
			return near <= far;
		}
	}

	// The collider of a CreatePrimitive(Plane): a 10 x 10 one-sided square in the object's local XZ
	// plane, facing its local up, scaled by its localScale.
	public class MeshCollider : Collider
	{
		private const float HALF_PLANE_SIZE = 5f;

		internal override bool Raycast(Ray ray, float maxDistance, out float distance)
		{
			Quaternion rotation = transform.rotation;
			Vector3 normal = rotation * Vector3.up;
			float facing = Vector3.Dot(ray.direction, normal);
			distance = 0f;
			if (facing >= 0f)
			{
				return false;
			}
			distance = Vector3.Dot(transform.position - ray.origin, normal) / facing;
			if (distance < 0f || distance > maxDistance)
			{
				return false;
			}
			Vector3 offset = ray.origin + ray.direction * distance - transform.position;
			Vector3 scale = transform.localScale;
			return System.Math.Abs(Vector3.Dot(offset, rotation * Vector3.right)) <= HALF_PLANE_SIZE * System.Math.Abs(scale.x)
				&& System.Math.Abs(Vector3.Dot(offset, rotation * Vector3.forward)) <= HALF_PLANE_SIZE * System.Math.Abs(scale.z);
		}
	}
}
