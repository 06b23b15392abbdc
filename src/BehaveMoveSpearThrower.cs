/*
 * Drives a spear thrower's movement each frame through its NavMesh agent. It walks the actor to
 * its spawn point, then to a formation spot when joining, and otherwise toward its target. It
 * repaths on a randomised timer and stops the agent when the path fails or the target is in range.
 * It also sets the animator's IsMoving flag and the look direction. InitialiseData must run first,
 * because it captures the base speed that the multipliers scale and that OnShutdown restores.
 */
using System;
using UnityEngine;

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
		// A random first delay between 0 and 1 second staggers repathing across actors created
		// together.
		this._targetUpdateTime = UnityEngine.Random.Range(0f, BehaveMoveSpearThrower.TARGET_UPDATE_TIME_BASE);
		ActorBaseProject ownerActor = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
		this._baseNavmeshSpeed = ownerActor._pNavMeshAgent.speed;
		ownerActor._pNavMeshAgent.acceleration = 100f;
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
		ActorBaseProject ownerActor = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
		if (!ownerActor._pAutomaticRetarget)
		{
			return;
		}
		// While the tutorial forbids enemy movement, the agent is halted every frame.
		if (InGameTutorial._pInstance != null && !InGameTutorial._pInstance._pEnemiesCanMove)
		{
			ownerActor._pNavMeshAgent.Stop();
			return;
		}
		if (ownerActor._pTargetActor != null && !ownerActor._pTargetActor.gameObject.activeInHierarchy)
		{
			ownerActor.FindNearestTarget();
		}
		if (!this._pathValid)
		{
			ownerActor._pNavMeshAgent.Stop();
		}
		// When the actor is dead, dying, mid swirl attack, or gameplay has ended, the agent stops
		// driving position and rotation, so the body stays where it is.
		if (!ownerActor._pIsAlive || ownerActor._pIsDying || ownerActor._pSwirlAttack || BattleGameplayController._pInstance._pGameplayFinished)
		{
			if (ownerActor._pNavMeshAgent.enabled)
			{
				ownerActor._pNavMeshAgent.updatePosition = false;
				ownerActor._pNavMeshAgent.updateRotation = false;
				ownerActor._pNavMeshAgent.Stop();
				ownerActor._pAnimator.SetBool("IsMoving", false);
			}
			return;
		}
		bool inRange = ownerActor._pInAttackRange || ownerActor.IsInMeleeRange();
		// The actor moves if it has a target, if its formation spot is unreached while it is out
		// of range and not holding, or if spawn is unreached. An invalid path, holding formation,
		// an arrived joiner, or finished gameplay cancels movement.
		bool isMoving = ownerActor._pTargetActor != null || (!ownerActor._pHasReachedFormationLocation && !inRange && !ownerActor._pHoldingFormation) || !ownerActor._pHasReachedSpawnLocation;
		isMoving = (isMoving && this._pathValid);
		if (ownerActor._pHoldingFormation)
		{
			isMoving = false;
		}
		else if (ownerActor._pIsJoiningFormation && ownerActor._pHasReachedFormationLocation)
		{
			isMoving = false;
		}
		isMoving = (isMoving && !BattleGameplayController._pInstance._pGameplayFinished);
		if (isMoving)
		{
			ownerActor._pNavMeshAgent.updatePosition = true;
			ownerActor._pNavMeshAgent.updateRotation = true;
		}
		ownerActor._pAnimator.SetBool("IsMoving", isMoving);
		// In range after reaching spawn and not joining a formation, the actor stops and faces its
		// target on the ground plane.
		if (inRange && !ownerActor._pIsJoiningFormation && ownerActor._pHasReachedSpawnLocation)
		{
			if (ownerActor._pNavMeshAgent.enabled)
			{
				ownerActor._pNavMeshAgent.Stop();
			}
			Vector3 toTarget = (ownerActor._pTargetActor.transform.position - ownerActor.transform.position).normalized;
			toTarget.y = 0f;
			ownerActor._pLookAtDir = toTarget;
			return;
		}
		if (!ownerActor._pIsJoiningFormation)
		{
			this._startedJoiningFormation = false;
		}
		// On the first frame of joining, a negative timer forces an immediate repath below, and
		// spawn counts as reached so the formation branch is taken.
		if (!this._startedJoiningFormation && ownerActor._pIsJoiningFormation)
		{
			this._targetUpdateTime = -1f;
			ownerActor._pHasReachedSpawnLocation = true;
		}
		// Repaths when the timer has run out or the target is missing or dying; otherwise the
		// timer counts down by frame time.
		if (this._targetUpdateTime < 0f || ownerActor._pTargetActor == null || ownerActor._pTargetActor._pIsDying)
		{
			ownerActor.FindNearestTarget();
			this.resetUpdateTime();
			// The actor heads to spawn at four times base speed (base 3 gives 12), to its
			// formation spot at twice base, and chases at base speed.
			if (!ownerActor._pHasReachedSpawnLocation)
			{
				ownerActor._pNavMeshAgent.speed = this._baseNavmeshSpeed * 4f;
				this.TryPathToDestination(ownerActor, ownerActor._pSpawnPos);
			}
			else if (ownerActor._pIsJoiningFormation)
			{
				if (!ownerActor._pHasReachedFormationLocation)
				{
					ownerActor._pNavMeshAgent.speed = this._baseNavmeshSpeed * 2f;
					this.TryPathToDestination(ownerActor, ownerActor._pFormationLocation);
					this._startedJoiningFormation = true;
				}
			}
			else
			{
				ownerActor._pNavMeshAgent.speed = this._baseNavmeshSpeed;
				if (ownerActor._pTargetActor != null && ownerActor._pNavMeshAgent != null)
				{
					this.TryPathToDestination(ownerActor, ownerActor._pTargetActor._pTargetPos);
				}
			}
		}
		else
		{
			this._targetUpdateTime -= Time.deltaTime;
		}
		// An arrived joiner faces +x and reports to the controller every frame until it holds
		// formation. A holder faces its target, and others face the formation spot or the spawn
		// point.
		if (ownerActor._pIsJoiningFormation)
		{
			ownerActor._pHasReachedSpawnLocation = true;
			if (ownerActor._pHasReachedFormationLocation && !ownerActor._pHoldingFormation)
			{
				ownerActor._pLookAtDir = Vector3.right;
				BattleGameplayController._pInstance.OnUnitJoinedFormation(ownerActor);
			}
			else if (ownerActor._pHoldingFormation)
			{
				this.FaceTarget(ownerActor);
			}
			else
			{
				ownerActor._pLookAtDir = (ownerActor._pFormationLocation - ownerActor.transform.position).normalized;
			}
		}
		else if (!ownerActor._pHasReachedSpawnLocation)
		{
			Vector3 toSpawn = (ownerActor._pSpawnPos - ownerActor.transform.position).normalized;
			toSpawn.y = 0f;
			ownerActor._pLookAtDir = toSpawn;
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
			ActorBaseProject ownerActor = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
			ownerActor._pNavMeshAgent.speed = this._baseNavmeshSpeed;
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
		ActorBaseProject ownerActor = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
		if (ownerActor._pNavMeshAgent != null)
		{
			Gizmos.DrawLine(ownerActor.transform.position, ownerActor._pNavMeshAgent.destination);
		}
	}

	/// <summary>
	/// On failure, enables the agent, snaps it onto the navmesh and tries once more. The outcome
	/// sets _pathValid, which OnUpdate uses to stop the agent.
	/// </summary>
	private void TryPathToDestination(ActorBaseProject ownerActor, Vector3 pos)
	{
		NavMeshPath navMeshPath = new NavMeshPath();
		bool pathFound = ownerActor._pNavMeshAgent.CalculatePath(pos, navMeshPath);
		if (!pathFound)
		{
			ownerActor._pNavMeshAgent.enabled = true;
			this.PlaceOnNavmesh();
			pathFound = ownerActor._pNavMeshAgent.CalculatePath(pos, navMeshPath);
		}
		this._pathValid = pathFound;
		if (pathFound)
		{
			ownerActor._pNavMeshAgent.path = navMeshPath;
		}
	}

	private void PlaceOnNavmesh()
	{
		ActorBaseProject ownerActor = (ActorBaseProject)this._pOwnerBrain._pOwnerActor;
		Vector3 position = ownerActor.transform.position;
		NavMeshHit navMeshHit;
		int maskOwnSide = 1 << NavMesh.GetNavMeshLayerFromName("Default") | 1 << NavMesh.GetNavMeshLayerFromName("PlayerSideOnly");
		// Default and PlayerSideOnly areas each add one bit by index; the agent is warped only
		// when a navmesh point lies within 5 units.
		if (NavMesh.SamplePosition(position, out navMeshHit, 5f, maskOwnSide))
		{
			position = navMeshHit.position;
			ownerActor._pNavMeshAgent.Warp(position);
		}
	}

	private void FaceTarget(ActorBaseProject ownerActor)
	{
		if (ownerActor._pTargetActor == null)
		{
			return;
		}
		// The agent stops turning the body, so the hand-set look direction applies.
		ownerActor._pNavMeshAgent.updateRotation = false;
		Vector3 toTarget = (ownerActor._pTargetActor.transform.position - ownerActor.transform.position).normalized;
		toTarget.y = 0f;
		ownerActor._pLookAtDir = toTarget;
	}

	private void resetUpdateTime()
	{
		// The next repath comes in 1 to 2 seconds: base 1 plus a random 0 to 1.
		this._targetUpdateTime = BehaveMoveSpearThrower.TARGET_UPDATE_TIME_BASE + UnityEngine.Random.Range(0f, BehaveMoveSpearThrower.TARGET_UPDATE_TIME_RANDOM);
	}

	public const float TARGET_UPDATE_TIME_BASE = 1f;

	public const float TARGET_UPDATE_TIME_RANDOM = 1f;

	private float _targetUpdateTime;

	private float _baseNavmeshSpeed;

	private bool _pathValid;

	/// <summary>
	/// Set once a joiner has been sent toward its formation spot; cleared whenever the actor isn't
	/// joining, so a later join triggers again.
	/// </summary>
	private bool _startedJoiningFormation;
}
