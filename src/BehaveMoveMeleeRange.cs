/*
 * Moves a melee unit to its spawn position, into a formation slot when it is joining one, and
 * otherwise along a path toward its target. Once in attack range, it stops to face the target.
 * OnUpdate passes a series of early exits (game not started, no automatic retarget, silent
 * removal, tutorial hold, death or game over) before choosing between the attack-range stop and
 * the timed re-path. Re-paths go through TryPathToDestination, whose result in _pathValid gates
 * both the movement and the moving animation. InitialiseData must run first to capture the base
 * speed that boosts multiply and OnShutdown restores.
 */
#pragma warning disable 0109
#pragma warning disable 1591

using UnityEngine;

public class BehaveMoveMeleeRange : BehaveBase
{
	public const float TARGET_UPDATE_TIME_BASE = 1f;

	public const float TARGET_UPDATE_TIME_RANDOM = 1f;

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

	public BehaveMoveMeleeRange()
		: base()
	{
		_behave = (int)eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE;
	}

	public override void InitialiseData()
	{
		// A random 0 to 1 second delay comes before the first retarget and re-path.
		_targetUpdateTime = Random.Range(0f, 1f);
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		_baseNavmeshSpeed = ownerActor._pNavMeshAgent.speed;
		ownerActor._pNavMeshAgent.acceleration = 100f;
		Vector3 position = ownerActor.transform.position;
		PlaceOnNavmesh();
	}

	protected override void OnUpdate()
	{
		if (_pOwnerBrain._pOwnerActor == null || BattleGameplayController._pInstance == null || !BattleGameplayController._pInstance._pGameplayStarted)
		{
			return;
		}
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		if (!ownerActor._pAutomaticRetarget || ownerActor._pSilentlyRemoving)
		{
			return;
		}
		// During the tutorial, barbarian units are held still with the moving animation off until
		// enemies are allowed to move. Nothing else in the update runs meanwhile.
		if (ownerActor._pActorType == ActorBaseProject.EActorType.BARBARIAN && InGameTutorial._pInstance != null && !InGameTutorial._pInstance._pEnemiesCanMove)
		{
			ownerActor._pNavMeshAgent.Stop();
			ownerActor._pNavMeshAgent.velocity = Vector3.zero;
			ownerActor._pAnimator.SetBool("IsMoving", false);
			return;
		}
		if (ownerActor._pTargetActor != null && !ownerActor._pTargetActor.gameObject.activeInHierarchy)
		{
			ownerActor.FindNearestTarget();
		}
		// Until a path has been found, or after one fails, the agent is halted every frame.
		if (!_pathValid)
		{
			ownerActor._pNavMeshAgent.Stop();
			ownerActor._pNavMeshAgent.velocity = Vector3.zero;
		}
		// Death, dying, a swirl attack or the end of the game freezes the agent and returns, so
		// neither the facing nor the timer is updated.
		if (!ownerActor._pIsAlive || ownerActor._pIsDying || ownerActor._pSwirlAttack || BattleGameplayController._pInstance._pGameplayFinished)
		{
			if (ownerActor._pNavMeshAgent.enabled)
			{
				ownerActor._pNavMeshAgent.updatePosition = false;
				ownerActor._pNavMeshAgent.updateRotation = false;
				ownerActor._pNavMeshAgent.Stop();
				ownerActor._pNavMeshAgent.velocity = Vector3.zero;
				ownerActor._pAnimator.SetBool("IsMoving", false);
			}
			return;
		}
		// && binds tighter than ||, so moving means (a target, not holding formation, and a valid
		// path) or (not yet at spawn). Joining a formation adds the condition that the slot is not
		// yet reached.
		bool isMoving = ownerActor._pTargetActor != null && !ownerActor._pHoldingFormation && _pathValid || !ownerActor._pHasReachedSpawnLocation;
		if (ownerActor._pIsJoiningFormation)
		{
			isMoving = isMoving && !ownerActor._pHasReachedFormationLocation;
		}
		isMoving = isMoving && !BattleGameplayController._pInstance._pGameplayFinished;
		ownerActor._pAnimator.SetBool("IsMoving", isMoving);
		// In attack range after the spawn leg and outside formation joining, the unit stops, turns
		// to its target each frame, and the re-path timer pauses.
		if (ownerActor._pInAttackRange && !ownerActor._pIsJoiningFormation && ownerActor._pHasReachedSpawnLocation)
		{
			if (ownerActor._pNavMeshAgent.enabled)
			{
				ownerActor._pNavMeshAgent.Stop();
				ownerActor._pNavMeshAgent.velocity = Vector3.zero;
			}
			Vector3 toTarget = (ownerActor._pTargetActor.transform.position - ownerActor.transform.position).normalized;
			toTarget.y = 0f;
			ownerActor._pLookAtDir = toTarget;
		}
		else
		{
			if (_targetUpdateTime < 0f)
			{
				ownerActor.FindNearestTarget();
				resetUpdateTime();
				if (!ownerActor._pHasReachedSpawnLocation)
				{
					if (ownerActor._pActorType != ActorBaseProject.EActorType.BARBARIAN)
					{
						// Speeds are multiples of the base. For example, 3.5 becomes 14 on the
						// spawn leg for non-barbarians and 7 toward a formation slot, and it
						// returns to 3.5 when chasing a target.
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
					if (ownerActor._pTargetActor != null && ownerActor._pNavMeshAgent != null)
					{
						TryPathToDestination(ownerActor, ownerActor._pTargetActor._pTargetPos);
					}
				}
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
				if (ownerActor._pHasReachedFormationLocation && !ownerActor._pHoldingFormation)
				{
					ownerActor._pLookAtDir = Vector3.right;
					BattleGameplayController._pInstance.OnUnitJoinedFormation(ownerActor);
				}
				else if (ownerActor._pHoldingFormation)
				{
					FaceTarget(ownerActor);
				}
				else
				{
					ownerActor._pLookAtDir = (ownerActor._pFormationLocation - ownerActor.transform.position).normalized;
				}
			}
			else if (!ownerActor._pHasReachedSpawnLocation)
			{
				// On the spawn leg, the look direction is levelled toward the spawn point.
				Vector3 toSpawn = (ownerActor._pSpawnPos - ownerActor.transform.position).normalized;
				toSpawn.y = 0f;
				ownerActor._pLookAtDir = toSpawn;
			}
			else if (ownerActor._pTargetActor != null)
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
			// Agent rotation is switched off so it cannot override the look direction. The vector
			// is levelled after normalising, so it is shorter than 1 when the heights differ.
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

	private void TryPathToDestination(ActorBaseProject ownerActor, Vector3 pos)
	{
		NavMeshPath navMeshPath = new NavMeshPath();
		bool pathFound = ownerActor._pNavMeshAgent.CalculatePath(pos, navMeshPath);
		// A failed path gets one retry after the agent is enabled and snapped onto the navmesh.
		// The agent's path and update flags change only on success.
		if (!pathFound)
		{
			ownerActor._pNavMeshAgent.enabled = true;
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
		// Sampling within 5 units on these two named areas gives the warp point; the agent is not
		// moved if nothing is found.
		int areaMask = 1 << NavMesh.GetNavMeshLayerFromName("Default") | 1 << NavMesh.GetNavMeshLayerFromName("PlayerSideOnly");
		if (NavMesh.SamplePosition(position, out hit, 5f, areaMask))
		{
			position = hit.position;
			ownerActor._pNavMeshAgent.Warp(position);
		}
	}

	private void DebugNavMeshPath()
	{
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		NavMeshPath path = ownerActor._pNavMeshAgent.path;
		if (path != null)
		{
			// Draws one line per corner: the first from the actor to corner 0, the rest joining
			// each corner to the one before. Three corners give three lines.
			for (int i = 0; i < path.corners.Length; i++)
			{
				if (i == 0)
				{
					Debug.DrawLine(ownerActor.transform.position, new Vector3(path.corners[i].x, path.corners[i].y, path.corners[i].z));
				}
				else
				{
					Debug.DrawLine(new Vector3(path.corners[i].x, path.corners[i].y, path.corners[i].z), new Vector3(path.corners[i - 1].x, path.corners[i - 1].y, path.corners[i - 1].z));
				}
			}
		}
	}
}
