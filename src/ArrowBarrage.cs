/*
 * Runs one pooled arrow-barrage effect from enable to return: enabling restarts its animation, a
 * five-second lifetime and the damage timer, and fires its sound. Each frame, Update counts the
 * lifetime down and deals damage in ticks during the first two seconds. Once the lifetime is
 * spent, it hands the object back through CombatSimulation.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowBarrage : MonoBehaviour
{
	public const float BARRAGE_DAMAGE = 100f;
	/// <summary>
	/// Squared radius, compared against squared distances so no square root is needed; the actual
	/// radius is about 4.24 units.
	/// </summary>
	public const float BARRAGE_RANGE_SQR = 18f;
	const float DESTROY_DELAY = 5f;
	const float DAMAGE_CEASE_TIME = 2f;
	const float DAMAGE_TICK_DELAY = 0.25f;
	
	Animator _animatorRef;

	float _lastDamageTick;
	float _destroyTime;
	
	void Awake()
	{
		_animatorRef = GetComponent<Animator>();
	}
	
	void OnEnable() 
	{
		_animatorRef.Play("ArrowBarrage");
		_destroyTime = DESTROY_DELAY;
		_lastDamageTick = 0f;

		if (SFXTriggerManager.Instance != null)
		{
			SFXTriggerManager.Instance.Fire("ArrowBarrage", this.gameObject);
		}
	}
	
	void Update()
	{
		_destroyTime -= Time.deltaTime;
		
		// Elapsed time is DESTROY_DELAY minus the remaining time, so damage runs while elapsed is
		// at most 2 s. The tick timer starts at 0, so the first frame deals damage, then every
		// 0.25 s.
		if (_destroyTime <= 0f)
		{
			CombatSimulation.Instance.ReturnBarrage();
		}
		else if ((DESTROY_DELAY - _destroyTime) <= DAMAGE_CEASE_TIME)
		{
			_lastDamageTick -= Time.deltaTime;
		
			if (_lastDamageTick <= 0f)
			{
				_lastDamageTick = DAMAGE_TICK_DELAY;
				DamageEnemiesInRange();
			}
		}
	}
	
	void OnDisable() 
	{
		_animatorRef.Play("Blank");
	}
	
	void OnDrawGizmos() 
	{
		Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(BARRAGE_RANGE_SQR));
	}
	
	public void DamageEnemiesInRange()
	{
		List<Barbarian> allBarbarians = Barbarian._pAllBarbarians;
		int barbCount = allBarbarians.Count;
		
		for(int i = 0; i < barbCount; ++i)
		{
			Debug.DrawLine(this.transform.position, allBarbarians[i].transform.position);
			
			if (!allBarbarians[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			
			if (allBarbarians[i]._pIsDying || !allBarbarians[i]._pIsAlive)
			{
				continue;
			}
			
			float curSqrDist = (this.transform.position - allBarbarians[i].transform.position).sqrMagnitude;
			
			if (curSqrDist <= BARRAGE_RANGE_SQR)
			{
				Vector3 hitNorm = (this.transform.position - allBarbarians[i].transform.position).normalized;
				
				allBarbarians[i].TakeDamage(BARRAGE_DAMAGE + BattleGameplayController._pInstance._pCurrentAttackBonus, this.transform.position, hitNorm, 0, false, 0);
			}
		}
	}
}
