/*
 * Moves a unit's NavMeshAgent to its spawn position, then into a formation slot, and keeps the
 * animator's moving flag and look direction in step. InitialiseData must run first, because it
 * records the base speed that later boosts multiply and that OnShutdown restores. OnUpdate counts
 * a timer down. When the timer goes negative, it retargets and re-paths through
 * TryPathToDestination, which falls back to PlaceOnNavmesh and stores the result in _pathValid.
 * The facing is chosen every frame.
 */
#pragma warning disable 0109
#pragma warning disable 1591

using UnityEngine;

public class BehaveMoveBlockerWelralia : BehaveBase
{
	public const float TARGET_UPDATE_TIME_BASE = 1f;

	public const float TARGET_UPDATE_TIME_RANDOM = 1f;

	/// <summary>
	/// Seconds until the next retarget and re-path. The re-path runs once this drops below zero,
	/// and resetUpdateTime then sets it to 1 to 2 seconds.
	/// </summary>
	private float _targetUpdateTime;

	/// <summary>
	/// Result of the last path attempt. It stays false until one succeeds, so the moving animation
	/// stays off until then.
	/// </summary>
	private bool _pathValid;

	private float _baseNavmeshSpeed;

	protected override bool _pShouldUpdate
	{
		get
		{
			return base._pShouldUpdate;
		}
	}

	public BehaveMoveBlockerWelralia()
		: base()
	{
		_behave = (int)eBehaviourProject.WELRALIA_MOVE_BLOCKER;
	}

	public override void InitialiseData()
	{
		_targetUpdateTime = Random.Range(0f, 1f);
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		_baseNavmeshSpeed = ownerActor._pNavMeshAgent.speed;
		ownerActor._pNavMeshAgent.acceleration = 100f;
	}

	protected override void OnUpdate()
	{
		if (_pOwnerBrain._pOwnerActor == null || BattleGameplayController._pInstance == null || !BattleGameplayController._pInstance._pGameplayStarted)
		{
			return;
		}
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		if (ownerActor == null || !ownerActor._pAutomaticRetarget)
		{
			return;
		}
		if (!ownerActor._pIsAlive || ownerActor._pIsDying)
		{
			if (ownerActor._pNavMeshAgent.enabled)
			{
				ownerActor._pNavMeshAgent.updatePosition = false;
				ownerActor._pNavMeshAgent.updateRotation = false;
				ownerActor._pNavMeshAgent.Stop();
				ownerActor._pNavMeshAgent.velocity = Vector3.zero;
			}
		}
		else
		{
			// && binds tighter than ||, so this reads (joining formation and not yet at the slot)
			// or (not yet at spawn). The next lines clear it while holding formation, after the
			// game ends, or without a valid path.
			bool isMoving = ownerActor._pIsJoiningFormation && !ownerActor._pHasReachedFormationLocation || !ownerActor._pHasReachedSpawnLocation;
			isMoving = isMoving && !ownerActor._pHoldingFormation;
			isMoving = isMoving && !BattleGameplayController._pInstance._pGameplayFinished;
			isMoving = isMoving && _pathValid;
			ownerActor._pAnimator.SetBool("IsMoving", isMoving);
			if (_targetUpdateTime < 0f)
			{
				ownerActor.FindNearestTarget();
				if (!ownerActor._pHasReachedSpawnLocation)
				{
					if (ownerActor._pActorType != ActorBaseProject.EActorType.BARBARIAN)
					{
						// Boosts are multiples of the speed read in InitialiseData. For example, a
						// base of 3.5 gives 14 on the spawn leg and 7 on the way to a formation
						// slot.
						ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed * 4f;
					}
					TryPathToDestination(ownerActor, ownerActor._pSpawnPos);
				}
				else if (ownerActor._pIsJoiningFormation)
				{
					if (!ownerActor._pHasReachedFormationLocation)
					{
						ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed * 2f;
						TryPathToDestination(ownerActor, ownerActor._pFormationLocation);
					}
				}
				else
				{
					ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed;
					ownerActor._pNavMeshAgent.Stop();
				}
				resetUpdateTime();
			}
			else
			{
				_targetUpdateTime -= Time.deltaTime;
			}
			if (ownerActor._pIsJoiningFormation)
			{
				// Joining a formation marks the spawn leg as done, so later timer runs take the
				// formation branch.
				ownerActor._pHasReachedSpawnLocation = true;
				if (ownerActor._pHasReachedFormationLocation && !ownerActor._pHoldingFormation && !ownerActor._pInAttackRange)
				{
					ownerActor._pLookAtDir = Vector3.right;
					// This runs on every frame in which the unit sits in its slot without holding
					// formation or being in attack range.
					BattleGameplayController._pInstance.OnUnitJoinedFormation(ownerActor);
				}
				else if (ownerActor._pHoldingFormation || ownerActor._pInAttackRange)
				{
					FaceTarget(ownerActor);
				}
				else
				{
					ownerActor._pLookAtDir = (ownerActor._pFormationLocation - ownerActor.transform.position).normalized;
				}
			}
			else if (ownerActor._pTargetActor != null && ownerActor._pHasReachedSpawnLocation)
			{
				FaceTarget(ownerActor);
			}
			else
			{
				ownerActor._pLookAtDir = ownerActor.transform.forward;
			}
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
		if (_pOwnerBrain != null)
		{
			ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
			ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed;
		}
	}

	protected override void OnPause()
	{
	}

	protected override void OnUnPause()
	{
	}

	public override void OnDrawGizmos()
	{
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		if (ownerActor._pNavMeshAgent != null)
		{
			Gizmos.DrawLine(ownerActor.transform.position, ownerActor._pNavMeshAgent.destination);
		}
	}

	private void FaceTarget(ActorBaseProject ownerActor)
	{
		if (!(ownerActor._pTargetActor == null))
		{
			// Agent rotation is switched off so it cannot override the look direction. The y
			// component is zeroed after normalising, so the vector stays level but is shorter than
			// 1 when the heights differ.
			ownerActor._pNavMeshAgent.updateRotation = false;
			Vector3 toTarget = (ownerActor._pTargetActor.transform.position - ownerActor.transform.position).normalized;
			toTarget.y = 0f;
			ownerActor._pLookAtDir = toTarget;
		}
	}

	private void TryPathToDestination(ActorBaseProject ownerActor, Vector3 pos)
	{
		NavMeshPath navMeshPath = new NavMeshPath();
		bool pathFound = false;
		pathFound = ownerActor._pNavMeshAgent.CalculatePath(pos, navMeshPath);
		// On failure the agent is enabled, snapped onto the navmesh and asked once more. A second
		// failure leaves the agent's current path untouched and _pathValid false.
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
			// These flags are switched back on because the death branch and FaceTarget turn them
			// off.
			ownerActor._pNavMeshAgent.updateRotation = true;
		}
	}

	private void PlaceOnNavmesh()
	{
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		Vector3 position = ownerActor.transform.position;
		NavMeshHit hit;
		// Sets one bit per named area, so sampling only lands on those two areas. The agent is
		// warped to the nearest such point within 5 units, or left where it is if none is found.
		int areaMask = 1 << NavMesh.GetNavMeshLayerFromName("Default") | 1 << NavMesh.GetNavMeshLayerFromName("PlayerSideOnly");
		if (NavMesh.SamplePosition(position, out hit, 5f, areaMask))
		{
			position = hit.position;
			ownerActor._pNavMeshAgent.Warp(position);
		}
	}

	private void resetUpdateTime()
	{
		// 1 plus 0 to 1, so the next re-path comes 1 to 2 seconds later.
		_targetUpdateTime = TARGET_UPDATE_TIME_BASE + Random.Range(0f, TARGET_UPDATE_TIME_RANDOM);
	}
}
