/*
 * Counts delayUntilReturn seconds down from each enable, then hands its GameObject to
 * PrepopulatedObjectPool for disposal.
 */
using UnityEngine;

public class DelayedReturnToPool : MonoBehaviour 
{
	public float delayUntilReturn = 1.0f;
	float _curTime;
	
	void OnEnable()
	{
		_curTime = delayUntilReturn;
	}
	
    void Update () 
	{
        _curTime -= Time.deltaTime;
		
		if (_curTime <= 0.0f)
			PrepopulatedObjectPool.Instance.disposeOfObject(this.gameObject);
    }
}
