/*
 * Flies a pooled object along an arc from origin to destination over flightDuration, then deals
 * damage and returns itself to the pool. BeginTravel sets the path, target, damage and start time
 * and turns on Update. Update places the object on the arc and turns it toward a point just ahead.
 * At the end it plays the impact sound and spawns the impact object if named. It then damages
 * every live tribesman in range, or the single victim. Continuous AOE checks range on every frame
 * of the flight, and _damagedActors stops any tribesman being hit twice in one flight.
 */
using System.Collections.Generic;
using UnityEngine;

public class Projectile : MonoBehaviour
{
	public Vector3 	destination;
	public Vector3 	origin;
	public float 	slerpYDist;
	public float 	flightDuration = 0.5f;
	public bool 	isAOE;
	public bool 	continuousAOE;
	/// <summary>
	/// Compared against squared distances, so 25 means a radius of 5 units.
	/// </summary>
	public float 	aoeRangeSqr = 25f;

	public string 	impactSound = string.Empty;
	public string 	impactObject = string.Empty;

	private bool _shouldUpdate;
	private float _startTime;
	private ActorBaseProject _victim;
	private ActorBaseProject _sourceActor;
	private float _damageToInflict;

	/// <summary>
	/// Cleared in BeginTravel so a reused projectile can damage the same actors on its next flight.
	/// </summary>
	private Dictionary<TribeActorBase, bool> _damagedActors = new Dictionary<TribeActorBase, bool>();

	void Update () 
	{
		if (_shouldUpdate)
		{
			// Normalised progress: 0.25 s into a 0.5 s flight gives 0.5.
			float evaluation = (Time.time - _startTime) / flightDuration;

			if (evaluation >= 1f)
			{
				OnFlightComplete();
			}
			else 
			{
				Vector3 pos = CalculateSlerp(evaluation);
				// A sample 1% further along the arc gives the travel direction used for facing.
				Vector3 nextPos = CalculateSlerp(evaluation + 0.01f);
				
				transform.position = pos;
				transform.forward = (nextPos - pos).normalized;
			}

			if(continuousAOE)
			{
				EvaluateAOEDamage();
			}
		}
	}

    public void OnDrawGizmos () 
	{
		for (int i = 0; i < 10; i++) 
		{
			// Draws ten arc samples from t = 0 to t = 0.9.
			Vector3 pos = CalculateSlerp(i / 10f);
			Gizmos.DrawWireSphere(pos, 0.1f);
		}

		Gizmos.DrawSphere(destination, 0.1f);

		if (isAOE) 
		{
			Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(aoeRangeSqr));
		}
	}

	public void BeginTravel(Vector3 a, Vector3 b, float dur, ActorBaseProject victim, float damage, ActorBaseProject srcActor)
	{
		_damagedActors.Clear();

		_sourceActor = srcActor;
		_damageToInflict = damage;
		_victim = victim;
		origin = a;
		destination = b;
		flightDuration = dur;
		_startTime = Time.time;
		_shouldUpdate = true;
	}

	private Vector3 CalculateSlerp (float t) 
	{
		// Lowering the midpoint makes the path bulge upward: origin (0,0,0), destination (10,0,0)
		// and slerpYDist 5 give centre (5,-5,0), and at t = 0.5 the point is about (5, 2.07, 0).
		Vector3 centerPos = (origin + destination) * 0.5f;
		centerPos -= new Vector3(0f, slerpYDist, 0f);
		
		Vector3 A = origin - centerPos;
		Vector3 B = destination - centerPos;
		
		Vector3 pos = Vector3.Slerp(A, B, t);
		return pos + centerPos;
	}

	private void EvaluateAOEDamage()
	{
		List<TribeActorBase> tribesmen = TribeActorBase._pTribesmen;
		int len = tribesmen.Count;
		// Read once per evaluation and added to every hit it deals.
		float attBonus = BattleGameplayController._pInstance._pCurrentAttackBonus;

		for (int i = 0; i < len; i++) 
		{
			// Skips null, inactive, dying or dead tribesmen.
			if (
				tribesmen[i] == null || 
				!tribesmen[i].gameObject.activeInHierarchy || 
				tribesmen[i]._pIsDying || 
				!tribesmen[i]._pIsAlive
			) 
			{
				continue;
			}

			if (_damagedActors.ContainsKey(tribesmen[i])) 
			{
				continue;
			}

			float sqr = (tribesmen[i].transform.position - transform.position).sqrMagnitude;
			if (sqr <= aoeRangeSqr) 
			{
				// Each hit is recorded, so later checks in the same flight skip that tribesman.
				tribesmen[i].TakeDamage(_damageToInflict + attBonus, tribesmen[i].transform.position, tribesmen[i].transform.forward, _sourceActor._pIdActor);
				_damagedActors[tribesmen[i]] = true;
			}
		}
	}

	private void OnFlightComplete()
	{
		if (impactSound != string.Empty && SFXTriggerManager.Instance != null) 
		{
			SFXTriggerManager.Instance.Fire(impactSound);
		}

		if (impactObject != string.Empty && PrepopulatedObjectPool.Instance != null) 
		{
			PrepopulatedObjectPool.Instance.getObject(impactObject, transform.position);
		}

		if (isAOE) 
		{			
			EvaluateAOEDamage();
		}
		else 
		{
			// A single-target hit lands only if the victim is still alive and not dying on
			// arrival.
			if (_victim != null && !_victim._pIsDying && _victim._pIsAlive)
			{
				float attBonus = BattleGameplayController._pInstance._pCurrentAttackBonus;
				_victim.TakeDamage(_damageToInflict + attBonus, _victim.transform.position, _victim.transform.forward, _sourceActor._pIdActor);
			}
		}

		// Updates stop before the object goes back to the pool, so it stays idle until the next
		// BeginTravel.
		_shouldUpdate = false;
		PrepopulatedObjectPool.Instance.disposeOfObject(gameObject);
	}
}
