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
				GameObject pooled = (GameObject)Instantiate(_prefabs[i]);
				_homes[pooled] = free;
				disposeOfObject(pooled);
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
		GameObject pooled = takeFree(prefabName);
		if (pooled != null)
		{
			pooled.SetActive(true);
		}
		return pooled;
	}

	// The position is set before activation, so OnEnable already sees it.
	public GameObject getObject(string prefabName, Vector3 position)
	{
		GameObject pooled = takeFree(prefabName);
		if (pooled != null)
		{
			pooled.transform.position = position;
			pooled.SetActive(true);
		}
		return pooled;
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
		GameObject pooled = free[free.Count - 1];
		free.RemoveAt(free.Count - 1);
		return pooled;
	}
}
