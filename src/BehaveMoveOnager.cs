/*
 * Drives a unit to its spawn position at four times its base speed while a movement sound plays.
 * After that it stays put, retargeting and turning toward the nearest target. A short timer of 0.1
 * to 0.3 seconds paces these steps. The spawn leg is set straight through the agent's destination
 * rather than a computed path.
 */
#pragma warning disable 0109
#pragma warning disable 1591

using UnityEngine;

public class BehaveMoveOnager : BehaveBase
{
	public const float TARGET_UPDATE_TIME_BASE = 0.1f;

	public const float TARGET_UPDATE_TIME_RANDOM = 0.2f;

	private float _targetUpdateTime;

	private float _baseNavmeshSpeed;

	/// <summary>
	/// The source of the current move sound. It is null when none is held, which lets the next trip
	/// to spawn fire a new one.
	/// </summary>
	private AudioSource _moveAudioSrc;

	protected override bool _pShouldUpdate
	{
		get
		{
			return base._pShouldUpdate;
		}
	}

	public BehaveMoveOnager()
		: base()
	{
		_behave = (int)eBehaviourProject.WELRALIA_MOVE_ONAGER;
	}

	public override void InitialiseData()
	{
		_targetUpdateTime = Random.Range(0f, 0.2f);
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		_baseNavmeshSpeed = ownerActor._pNavMeshAgent.speed;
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
		if (ownerActor._pTargetActor != null && !ownerActor._pTargetActor.gameObject.activeInHierarchy)
		{
			ownerActor.FindNearestTarget();
		}
		if (!ownerActor._pIsAlive || ownerActor._pIsDying || ownerActor._pSwirlAttack)
		{
			if (ownerActor._pNavMeshAgent.enabled)
			{
				ownerActor._pNavMeshAgent.updatePosition = false;
				ownerActor._pNavMeshAgent.updateRotation = false;
				ownerActor._pNavMeshAgent.Stop();
			}
		}
		else
		{
			// True only while the unit is short of spawn and the game is not finished. It fires
			// the move sound once, and when it turns false the sound is stopped and forgotten.
			bool headingToSpawn = !ownerActor._pHasReachedSpawnLocation;
			headingToSpawn = headingToSpawn && !BattleGameplayController._pInstance._pGameplayFinished;
			if (SFXTriggerManager.Instance != null)
			{
				if (headingToSpawn && _moveAudioSrc == null)
				{
					// The onager type gets its own move sound; every other type on this behaviour
					// gets the ballista one.
					if (ownerActor._pActorType == ActorBaseProject.EActorType.ONAGER)
					{
						_moveAudioSrc = SFXTriggerManager.Instance.Fire("OnagerMove", ownerActor.gameObject);
					}
					else
					{
						_moveAudioSrc = SFXTriggerManager.Instance.Fire("BallistaMove", ownerActor.gameObject);
					}
				}
				if (!headingToSpawn && _moveAudioSrc != null)
				{
					if (_moveAudioSrc.isPlaying)
					{
						SoundManager.StopSFXObject(_moveAudioSrc.gameObject);
					}
					_moveAudioSrc = null;
				}
			}
			if (_targetUpdateTime < 0f)
			{
				if (!ownerActor._pHasReachedSpawnLocation)
				{
					ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed * 4f;
					ownerActor._pNavMeshAgent.destination = ownerActor._pSpawnPos;
				}
				else
				{
					ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed;
					ownerActor.FindNearestTarget();
					FaceTarget(ownerActor);
				}
				resetUpdateTime();
			}
			else
			{
				_targetUpdateTime -= Time.deltaTime;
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
		// 0.1 plus 0 to 0.2, so retargeting happens every 0.1 to 0.3 seconds.
		_targetUpdateTime = TARGET_UPDATE_TIME_BASE + Random.Range(0f, TARGET_UPDATE_TIME_RANDOM);
	}
}
