/*
 * Moves a unit to its spawn position at double speed, then along a path toward its target's target
 * position. Target and path are refreshed on a timer of 1 to 1.5 seconds. InitialiseData records
 * the agent's base speed, fires a movement sound and snaps the unit onto the navmesh before
 * OnUpdate runs. TryPathToDestination stores whether the last attempt found a path in _pathValid,
 * and while that is false OnUpdate halts the agent every frame.
 */
#pragma warning disable 0109
#pragma warning disable 1591

using UnityEngine;

public class BehaveMoveBurningPig : BehaveBase
{
	public const float TARGET_UPDATE_TIME_BASE = 1f;

	public const float TARGET_UPDATE_TIME_RANDOM = 0.5f;

	private float _targetUpdateTime;

	private float _baseNavmeshSpeed;

	private bool _pathValid;

	protected override bool _pShouldUpdate
	{
		get
		{
			return base._pShouldUpdate;
		}
	}

	public BehaveMoveBurningPig()
		: base()
	{
		_behave = (int)eBehaviourProject.WELRALIA_MOVE_BURNING_PIG;
	}

	public override void InitialiseData()
	{
		// The first re-path comes 0 to 0.5 seconds in, which spreads the first re-paths of units
		// created together over different frames.
		_targetUpdateTime = Random.Range(0f, 0.5f);
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		_baseNavmeshSpeed = ownerActor._pNavMeshAgent.speed;
		ownerActor._pNavMeshAgent.acceleration = 100f;

		Debug.Log("burning pig move initialised");
		if (SFXTriggerManager.Instance != null)
		{
			SFXTriggerManager.Instance.Fire("BurningPigMove", ownerActor.gameObject);
		}

		PlaceOnNavmesh();
	}

	protected override void OnUpdate()
	{
		if (_pOwnerBrain._pOwnerActor == null || BattleGameplayController._pInstance == null || !BattleGameplayController._pInstance._pGameplayStarted)
		{
			return;
		}
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		if (!ownerActor._pAutomaticRetarget)
		{
			return;
		}
		// A target whose object has gone inactive in the hierarchy is swapped for the nearest one
		// at once, without waiting for the timer.
		if (ownerActor._pTargetActor != null && !ownerActor._pTargetActor.gameObject.activeInHierarchy)
		{
			ownerActor.FindNearestTarget();
		}
		if (!_pathValid)
		{
			ownerActor._pNavMeshAgent.Stop();
		}
		// When dead, dying or mid swirl attack, the agent's position and rotation updates are
		// frozen, and the timer does not count down.
		if (!ownerActor._pIsAlive || ownerActor._pIsDying || ownerActor._pSwirlAttack)
		{
			if (ownerActor._pNavMeshAgent.enabled)
			{
				ownerActor._pNavMeshAgent.updatePosition = false;
				ownerActor._pNavMeshAgent.updateRotation = false;
				ownerActor._pNavMeshAgent.Stop();
			}
		}
		else if (_targetUpdateTime < 0f)
		{
			ownerActor.FindNearestTarget();
			// The timer is reset before pathing, so the next attempt is 1 to 1.5 seconds away
			// whether or not this one finds a path.
			resetUpdateTime();
			if (!ownerActor._pHasReachedSpawnLocation)
			{
				// The spawn leg runs at twice the base speed (3.5 becomes 7), and the target leg
				// drops back to the base.
				ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed * 2f;
				TryPathToDestination(ownerActor, ownerActor._pSpawnPos);
			}
			else if (ownerActor._pTargetActor != null && ownerActor._pNavMeshAgent != null)
			{
				ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed;
				float sqrMagnitude = (ownerActor._pTargetActor._pTargetPos - ownerActor.transform.position).sqrMagnitude;
				TryPathToDestination(ownerActor, ownerActor._pTargetActor._pTargetPos);
			}
		}
		else
		{
			_targetUpdateTime -= Time.deltaTime;
		}
	}

	protected override void OnFixedUpdate()
	{
	}

	protected override void OnLateUpdate()
	{
	}

	protected override void OnShutdown()
	{
	}

	protected override void OnPause()
	{
	}

	protected override void OnUnPause()
	{
	}

	public override void OnDrawGizmos()
	{
	}

	private void TryPathToDestination(ActorBaseProject ownerActor, Vector3 pos)
	{
		NavMeshPath navMeshPath = new NavMeshPath();
		bool pathFound = false;
		pathFound = ownerActor._pNavMeshAgent.CalculatePath(pos, navMeshPath);
		if (!pathFound)
		{
			ownerActor._pNavMeshAgent.enabled = true;
			Debug.Log("Ensuring the agent is on the navmesh....");
			PlaceOnNavmesh();
			pathFound = ownerActor._pNavMeshAgent.CalculatePath(pos, navMeshPath);
		}
		_pathValid = pathFound;
		if (pathFound)
		{
			ownerActor._pNavMeshAgent.path = navMeshPath;
			ownerActor._pNavMeshAgent.updatePosition = true;
			ownerActor._pNavMeshAgent.updateRotation = true;
		}
	}

	private void PlaceOnNavmesh()
	{
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		Vector3 position = ownerActor.transform.position;
		NavMeshHit hit;
		// Sets one bit per named navmesh area. Sampling within 5 units on those areas gives the
		// warp point; nothing moves if none is found.
		int areaMask = 1 << NavMesh.GetNavMeshLayerFromName("Default") | 1 << NavMesh.GetNavMeshLayerFromName("PlayerSideOnly");
		if (NavMesh.SamplePosition(position, out hit, 5f, areaMask))
		{
			position = hit.position;
			ownerActor._pNavMeshAgent.Warp(position);
		}
	}

	private void FaceTarget(ActorBaseProject ownerActor)
	{
		if (!(ownerActor._pTargetActor == null))
		{
			ownerActor._pNavMeshAgent.updateRotation = false;
			Vector3 toTarget = (ownerActor._pTargetActor.transform.position - ownerActor.transform.position).normalized;
			toTarget.y = 0f;
			ownerActor._pLookAtDir = toTarget;
		}
	}

	private void resetUpdateTime()
	{
		_targetUpdateTime = TARGET_UPDATE_TIME_BASE + Random.Range(0f, TARGET_UPDATE_TIME_RANDOM);
	}
}
