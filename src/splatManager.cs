using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues the blood splat centres of the battle; BloodManager paints them and clears the queue.
/// </summary>
public class splatManager : MonoBehaviour
{
	// Damage that one splat stands for, and how far splats scatter around the hit.
	public float _damagePerSplat = 10f;
	public float _spread = 0.5f;

	public List<Vector3> centreCoords = new List<Vector3>();

	private static splatManager _instance;

	public static splatManager Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	// One splat per _damagePerSplat of damage (at least one), scattered around pos on the ground.
	public void createSplats(Vector3 pos, float amount)
	{
		int count = Mathf.Max(1, Mathf.FloorToInt(amount / _damagePerSplat));
		for (int i = 0; i < count; i++)
		{
			centreCoords.Add(pos + new Vector3(Random.Range(-_spread, _spread), 0f, Random.Range(-_spread, _spread)));
		}
	}
}
