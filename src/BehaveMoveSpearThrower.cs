using System;
using UnityEngine;

/// <summary>
/// Movement behaviour for navmesh-driven ranged units: walks to the spawn point, then into
/// formation or toward the current target, and stops to face the target once in range.
/// </summary>
public class BehaveMoveSpearThrower : BehaveBase
{
	public BehaveMoveSpearThrower()
	{
		this._behave = (int)eBehaviourProject.WELRALIA_MOVE_SPEAR_THROWER;
	}

	protected override bool _pShouldUpdate
	{
		get
		{
			return base._pShouldUpdate;
		}
	}

	public override void InitialiseData()
	{
		// A random first countdown in [0, 1) seconds spreads the first retarget across units
		// spawned in the same frame.
		this._targetUpdateTime = UnityEngine.Random.Range(0f, BehaveMoveSpearThrower.TARGET_UPDATE_TIME_BASE);
		ActorBaseProject actorBaseProject = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
		this._baseNavmeshSpeed = actorBaseProject._pNavMeshAgent.speed;
		// High acceleration lets the agent reach its set speed almost at once, so the 4x and 2x
		// speed boosts below take effect quickly.
		actorBaseProject._pNavMeshAgent.acceleration = 100f;
		// The actor may spawn slightly off the mesh; snapping it first lets the first
		// CalculatePath succeed.
		this.PlaceOnNavmesh();
	}

	protected override void OnUpdate()
	{
		if (this._pOwnerBrain._pOwnerActor == null)
		{
			return;
		}
		if (BattleGameplayController._pInstance == null)
		{
			return;
		}
		if (!BattleGameplayController._pInstance._pGameplayStarted)
		{
			return;
		}
		ActorBaseProject actorBaseProject = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
		if (!actorBaseProject._pAutomaticRetarget)
		{
			return;
		}
		if (InGameTutorial._pInstance != null && !InGameTutorial._pInstance._pEnemiesCanMove)
		{
			// During the tutorial, enemy movement is frozen until the tutorial allows it.
			actorBaseProject._pNavMeshAgent.Stop();
			return;
		}
		if (actorBaseProject._pTargetActor != null && !actorBaseProject._pTargetActor.gameObject.activeInHierarchy)
		{
			actorBaseProject.FindNearestTarget();
		}
		if (!this._pathValid)
		{
			actorBaseProject._pNavMeshAgent.Stop();
		}
		// Dead, dying, swirling or post-game units stop driving the transform so death and other
		// animations are not fought by the agent.
		if (!actorBaseProject._pIsAlive || actorBaseProject._pIsDying || actorBaseProject._pSwirlAttack || BattleGameplayController._pInstance._pGameplayFinished)
		{
			if (actorBaseProject._pNavMeshAgent.enabled)
			{
				actorBaseProject._pNavMeshAgent.updatePosition = false;
				actorBaseProject._pNavMeshAgent.updateRotation = false;
				actorBaseProject._pNavMeshAgent.Stop();
				actorBaseProject._pAnimator.SetBool("IsMoving", false);
			}
			return;
		}
		// Being in attack or melee range means this unit should stand and attack rather than move.
		bool flag = actorBaseProject._pInAttackRange || actorBaseProject.IsInMeleeRange();
		// Move when there is a target, when the formation spot is still unreached (unless in range
		// or holding), or when the spawn point is not yet reached.
		bool flag2 = actorBaseProject._pTargetActor != null || (!actorBaseProject._pHasReachedFormationLocation && !flag && !actorBaseProject._pHoldingFormation) || !actorBaseProject._pHasReachedSpawnLocation;
		// A failed path forces the idle state so the walk animation never plays on the spot.
		flag2 = (flag2 && this._pathValid);
		if (actorBaseProject._pHoldingFormation)
		{
			flag2 = false;
		}
		else if (actorBaseProject._pIsJoiningFormation && actorBaseProject._pHasReachedFormationLocation)
		{
			flag2 = false;
		}
		flag2 = (flag2 && !BattleGameplayController._pInstance._pGameplayFinished);
		if (flag2)
		{
			actorBaseProject._pNavMeshAgent.updatePosition = true;
			actorBaseProject._pNavMeshAgent.updateRotation = true;
		}
		actorBaseProject._pAnimator.SetBool("IsMoving", flag2);
		// In range the unit stops and only turns; units still heading to spawn or formation keep
		// moving even if an enemy is close.
		if (flag && !actorBaseProject._pIsJoiningFormation && actorBaseProject._pHasReachedSpawnLocation)
		{
			if (actorBaseProject._pNavMeshAgent.enabled)
			{
				actorBaseProject._pNavMeshAgent.Stop();
			}
			Vector3 normalized = (actorBaseProject._pTargetActor.transform.position - actorBaseProject.transform.position).normalized;
			// Flattened so the look direction stays horizontal when the target stands higher or
			// lower.
			normalized.y = 0f;
			actorBaseProject._pLookAtDir = normalized;
			return;
		}
		if (!actorBaseProject._pIsJoiningFormation)
		{
			this._startedJoiningFormation = false;
		}
		if (!this._startedJoiningFormation && actorBaseProject._pIsJoiningFormation)
		{
			// A negative countdown forces an immediate re-path on the frame formation joining
			// starts.
			this._targetUpdateTime = -1f;
			// Joining a formation counts as having left spawn, so the spawn-walk branch is
			// skipped.
			actorBaseProject._pHasReachedSpawnLocation = true;
		}
		// Re-path when the countdown runs out or the target is gone or dying.
		if (this._targetUpdateTime < 0f || actorBaseProject._pTargetActor == null || actorBaseProject._pTargetActor._pIsDying)
		{
			actorBaseProject.FindNearestTarget();
			this.resetUpdateTime();
			if (!actorBaseProject._pHasReachedSpawnLocation)
			{
				// Walking to the spawn point at 4x base speed and to the formation at 2x; normal
				// chasing returns to base speed.
				actorBaseProject._pNavMeshAgent.speed = this._baseNavmeshSpeed * 4f;
				this.TryPathToDestination(actorBaseProject, actorBaseProject._pSpawnPos);
			}
			else if (actorBaseProject._pIsJoiningFormation)
			{
				if (!actorBaseProject._pHasReachedFormationLocation)
				{
					actorBaseProject._pNavMeshAgent.speed = this._baseNavmeshSpeed * 2f;
					this.TryPathToDestination(actorBaseProject, actorBaseProject._pFormationLocation);
					this._startedJoiningFormation = true;
				}
			}
			else
			{
				actorBaseProject._pNavMeshAgent.speed = this._baseNavmeshSpeed;
				if (actorBaseProject._pTargetActor != null && actorBaseProject._pNavMeshAgent != null)
				{
					this.TryPathToDestination(actorBaseProject, actorBaseProject._pTargetActor._pTargetPos);
				}
			}
		}
		else
		{
			this._targetUpdateTime -= Time.deltaTime;
		}
		if (actorBaseProject._pIsJoiningFormation)
		{
			actorBaseProject._pHasReachedSpawnLocation = true;
			if (actorBaseProject._pHasReachedFormationLocation && !actorBaseProject._pHoldingFormation)
			{
				// Units settled in formation face along +X until told to hold.
				actorBaseProject._pLookAtDir = Vector3.right;
				BattleGameplayController._pInstance.OnUnitJoinedFormation(actorBaseProject);
			}
			else if (actorBaseProject._pHoldingFormation)
			{
				this.FaceTarget(actorBaseProject);
			}
			else
			{
				Vector3 normalized2 = (actorBaseProject._pFormationLocation - actorBaseProject.transform.position).normalized;
				actorBaseProject._pLookAtDir = normalized2;
			}
		}
		else if (!actorBaseProject._pHasReachedSpawnLocation)
		{
			Vector3 normalized3 = (actorBaseProject._pSpawnPos - actorBaseProject.transform.position).normalized;
			normalized3.y = 0f;
			actorBaseProject._pLookAtDir = normalized3;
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
		if (this._pOwnerBrain != null)
		{
			ActorBaseProject actorBaseProject = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
			// Restores the base speed so a boosted speed does not stay on the agent after this
			// behaviour ends.
			actorBaseProject._pNavMeshAgent.speed = this._baseNavmeshSpeed;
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
		ActorBaseProject actorBaseProject = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
		if (actorBaseProject._pNavMeshAgent != null)
		{
			Gizmos.DrawLine(actorBaseProject.transform.position, actorBaseProject._pNavMeshAgent.destination);
		}
	}

	private void TryPathToDestination(ActorBaseProject ownerActor, Vector3 pos)
	{
		NavMeshPath navMeshPath = new NavMeshPath();
		// If the first attempt fails, the agent is re-enabled and snapped to the mesh, then the
		// path is tried once more.
		bool flag = ownerActor._pNavMeshAgent.CalculatePath(pos, navMeshPath);
		if (!flag)
		{
			ownerActor._pNavMeshAgent.enabled = true;
			this.PlaceOnNavmesh();
			flag = ownerActor._pNavMeshAgent.CalculatePath(pos, navMeshPath);
		}
		// Read each frame in OnUpdate to stop the agent while no path exists.
		this._pathValid = flag;
		if (flag)
		{
			ownerActor._pNavMeshAgent.path = navMeshPath;
		}
	}

	private void PlaceOnNavmesh()
	{
		ActorBaseProject actorBaseProject = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
		Vector3 position = actorBaseProject.transform.position;
		NavMeshHit navMeshHit;
		// Samples only the shared layer and the player-side layer so the unit never lands on
		// enemy-only mesh.
		int maskOwnSide = 1 << NavMesh.GetNavMeshLayerFromName("Default") | 1 << NavMesh.GetNavMeshLayerFromName("PlayerSideOnly");
		// Searches up to 5 units away; if nothing is found the actor is left where it is.
		bool flag = NavMesh.SamplePosition(position, out navMeshHit, 5f, maskOwnSide);
		if (flag)
		{
			position = navMeshHit.position;
			actorBaseProject._pNavMeshAgent.Warp(position);
		}
	}

	private void FaceTarget(ActorBaseProject ownerActor)
	{
		if (ownerActor._pTargetActor == null)
		{
			return;
		}
		// Turning rotation off keeps the agent from overwriting the look direction set here.
		ownerActor._pNavMeshAgent.updateRotation = false;
		Vector3 normalized = (ownerActor._pTargetActor.transform.position - ownerActor.transform.position).normalized;
		normalized.y = 0f;
		ownerActor._pLookAtDir = normalized;
	}

	private void resetUpdateTime()
	{
		// Next retarget is due in 1 to 2 seconds.
		this._targetUpdateTime = BehaveMoveSpearThrower.TARGET_UPDATE_TIME_BASE + UnityEngine.Random.Range(0f, BehaveMoveSpearThrower.TARGET_UPDATE_TIME_RANDOM);
	}

	public const float TARGET_UPDATE_TIME_BASE = 1f;

	public const float TARGET_UPDATE_TIME_RANDOM = 1f;

	private float _targetUpdateTime;

	private float _baseNavmeshSpeed;

	private bool _pathValid;

	private bool _startedJoiningFormation;
}
