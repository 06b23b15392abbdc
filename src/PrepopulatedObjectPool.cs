using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's object pool. Awake makes _amounts[i] inactive instances of _prefabs[i] (prefabs are
/// given inactive); they are handed out by prefab name, activated by getObject and deactivated
/// and parented back under the pool by disposeOfObject.
/// </summary>
public class PrepopulatedObjectPool : MonoBehaviour
{
	public GameObject[] _prefabs;
	public int[] _amounts;

	private static PrepopulatedObjectPool _instance;

	private Dictionary<string, List<GameObject>> _freeByName = new Dictionary<string, List<GameObject>>();
	private Dictionary<GameObject, List<GameObject>> _homes = new Dictionary<GameObject, List<GameObject>>();

	public static PrepopulatedObjectPool Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		for (int i = 0; i < _prefabs.Length; i++)
		{
			List<GameObject> free = new List<GameObject>();
			_freeByName[_prefabs[i].name] = free;
			for (int j = 0; j < _amounts[i]; j++)
			{
				GameObject obj = (GameObject)Instantiate(_prefabs[i]);
				_homes[obj] = free;
				disposeOfObject(obj);
			}
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// A free instance of that prefab, activated; null when none is free or the name is unknown.
	/// </summary>
	public GameObject getObject(string prefabName)
	{
		GameObject obj = takeFree(prefabName);
		if (obj != null)
		{
			obj.SetActive(true);
		}
		return obj;
	}

	// The position is set before activation, so OnEnable already sees it.
	public GameObject getObject(string prefabName, Vector3 position)
	{
		GameObject obj = takeFree(prefabName);
		if (obj != null)
		{
			obj.transform.position = position;
			obj.SetActive(true);
		}
		return obj;
	}

	// Repeated calls for the same object are harmless.
	public void disposeOfObject(GameObject obj)
	{
		List<GameObject> free;
		if (!_homes.TryGetValue(obj, out free))
		{
			return;
		}
		obj.SetActive(false);
		obj.transform.parent = transform;
		if (!free.Contains(obj))
		{
			free.Add(obj);
		}
	}

	private GameObject takeFree(string prefabName)
	{
		List<GameObject> free;
		if (!_freeByName.TryGetValue(prefabName, out free) || free.Count == 0)
		{
			return null;
		}
		GameObject obj = free[free.Count - 1];
		free.RemoveAt(free.Count - 1);
		return obj;
	}
}
