// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour. The player loop that calls the
// MonoBehaviour messages (Awake, Start, Update, ...) is in Engine.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject _gameObject;
		internal bool _awoken;
		internal bool _started;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public Transform transform
		{
			get { return _gameObject._transform; }
		}

		public T GetComponent<T>()
		{
			return _gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return _gameObject.GetComponentInChildren<T>();
		}

		// The components on this object and its descendants, depth first, among active objects only
		// (Unity's includeInactive false).
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			_gameObject.CollectInChildren<T>(found, false);
			return found.ToArray();
		}

		// Built-in components do their per-frame work here; the player loop calls it after the
		// MonoBehaviour Updates and before the LateUpdates.
		internal virtual void EngineStep()
		{
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;

		// Switching a behaviour of an active, awake object sends OnEnable or OnDisable.
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
				{
					return;
				}
				_enabled = value;
				if (_awoken && !_destroyed && _gameObject.activeInHierarchy)
				{
					Engine.Send(this, value ? Engine.ON_ENABLE : Engine.ON_DISABLE);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}
}
