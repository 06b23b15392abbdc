// Stands in for UnityEngine.GameObject: a named node of the scene holding its Transform and
// components, active or not (the Unity 4 shortcuts are in Shortcuts.cs).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal Transform _transform;
		internal List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _dontDestroyOnLoad;

		public GameObject(string name)
		{
			_name = name;
			_transform = new Transform();
			Attach(_transform);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = _transform._parent;
				return _activeSelf && (parent == null || parent._gameObject.activeInHierarchy);
			}
		}

		// Activating sends Awake (the first time) and OnEnable to the components of every object that
		// becomes active in the hierarchy; deactivating sends OnDisable.
		public void SetActive(bool value)
		{
			if (_activeSelf == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (activeInHierarchy != wasActive)
			{
				Engine.ActiveChanged(this, !wasActive);
			}
		}

		public T GetComponent<T>()
		{
			for (int i = 0; i < _components.Count; i++)
			{
				if (_components[i] is T && !_components[i]._destroyed)
				{
					return (T)(object)_components[i];
				}
			}
			return default(T);
		}

		// Searches this object, then its descendants depth first, among active objects only, as in
		// Unity 4.
		public T GetComponentInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren<T>(found, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Engine.AddComponent(this, typeof(T));
		}

		internal void Attach(Component component)
		{
			component._gameObject = this;
			_components.Add(component);
		}

		internal void CollectInChildren<T>(List<T> found, bool firstOnly)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			for (int i = 0; i < _components.Count; i++)
			{
				if (_components[i] is T && !_components[i]._destroyed)
				{
					found.Add((T)(object)_components[i]);
					if (firstOnly)
					{
						return;
					}
				}
			}
			List<Transform> children = _transform._children;
			for (int i = 0; i < children.Count && !(firstOnly && found.Count > 0); i++)
			{
				children[i]._gameObject.CollectInChildren<T>(found, firstOnly);
			}
		}
	}
}
