// Stands in for UnityEngine.Transform: position, rotation and scale relative to the parent, with the
// world values composed through the hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform _parent;
		internal List<Transform> _children = new List<Transform>();
		private Vector3 _localPosition = Vector3.zero;
		private Quaternion _localRotation = Quaternion.identity;
		private Vector3 _localScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return _localRotation; }
			set { _localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : Quaternion.Multiply(_parent.rotation, _localRotation); }
			set { _localRotation = _parent == null ? value : Quaternion.Multiply(Quaternion.Inverse(_parent.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		// Setting the parent keeps the world position, rotation and (as near as an axis scale can)
		// scale, as in Unity.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				if ((object)value == (object)_parent)
				{
					return;
				}
				Vector3 worldPosition = position;
				Quaternion worldRotation = rotation;
				Vector3 worldScale = WorldScale();
				bool wasActive = _gameObject.activeInHierarchy;
				if (_parent != null)
				{
					_parent._children.Remove(this);
				}
				_parent = value;
				if (value != null)
				{
					value._children.Add(this);
				}
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = value != null ? value.WorldScale() : Vector3.one;
				_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
				if (_gameObject.activeInHierarchy != wasActive)
				{
					Engine.ActiveChanged(_gameObject, !wasActive);
				}
			}
		}

		public int childCount
		{
			get { return _children.Count; }
		}

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		// Turns by the Euler angles about the object's own axes.
		public void Rotate(Vector3 eulerAngles)
		{
			_localRotation = Quaternion.Multiply(_localRotation, Quaternion.Euler(eulerAngles));
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 local = _parent == null ? position : _parent.InverseTransformPoint(position);
			local = Quaternion.Inverse(_localRotation) * (local - _localPosition);
			return new Vector3(Divide(local.x, _localScale.x), Divide(local.y, _localScale.y), Divide(local.z, _localScale.z));
		}

		/// <summary>
		/// TransformPoint is internal here, where Unity makes it public.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 position)
		{
			Vector3 world = _localRotation * Vector3.Scale(_localScale, position) + _localPosition;
			return _parent == null ? world : _parent.TransformPoint(world);
		}

		private Vector3 WorldScale()
		{
			return _parent == null ? _localScale : Vector3.Scale(_parent.WorldScale(), _localScale);
		}

		private static float Divide(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}
	}
}
