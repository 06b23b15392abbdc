/*
 * Runs one enemy's melee loop each update, once the owner actor, the battle controller and a
 * started, unfinished battle all exist. The animator's IsMelee flag stays on only while the actor
 * is alive, settled in formation and in range of a living target. Damage waits for the actor's
 * _pWantMeleeAttackDamage request and is then spaced out by _nextAttackTimer. On death or a
 * missing target the behaviour pops itself from the brain under the ATTACK type.
 */
using UnityEngine;

//------------------------------------------------------------------------
// Welralia enemy AI behave that handles melee to the death attacks
//------------------------------------------------------------------------

public class BehaveAttackBlockerWelralia : BehaveBase
{
	/// <summary>
	/// Seconds between hits; at 60 frames per second, 0.5 takes about 30 frames to count down to
	/// zero.
	/// </summary>
	private const float DELAY_BETWEEN_ATTACKS = 0.5f;
	
	/// <summary>
	/// Starts at 0, so the first request lands at once; between hits it keeps falling below zero
	/// until a hit resets it.
	/// </summary>
	private float			_nextAttackTimer;

	//------------------------------------------------------------------------
	
	public BehaveAttackBlockerWelralia() :
	base()
	{
		_behave = (int)eBehaviourProject.WELRALIA_ATTACK_BLOCKER;
	}
	
	//------------------------------------------------------------------------
	
	protected override bool _pShouldUpdate 
	{ 
		get
		{
			return base._pShouldUpdate; 
		}
	}
	
	//------------------------------------------------------------------------
	
	public override void InitialiseData()
	{
	}
	
	//------------------------------------------------------------------------
	
	protected override void OnUpdate()
	{
		if (_pOwnerBrain._pOwnerActor == null)
		{
			return;
		}
		
		if (BattleGameplayController._pInstance == null)
		{
			return;
		}
		
		if (BattleGameplayController._pInstance._pGameplayStarted == false)
		{
			return;
		}
		
		ActorBaseProject castActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		
		if(BattleGameplayController._pInstance._pGameplayFinished)
		{
			// A finished battle only drops the pose and leaves the behaviour on the brain, unlike
			// the death case below.
			castActor._pAnimator.SetBool("IsMelee", false);
			return;
		}
	
		if(_pOwnerBrain._pOwnerActor._pIsAlive == false || castActor._pIsDying)
		{
			castActor._pAnimator.SetBool("IsMelee", false);
			_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_BLOCKER, eBType.ATTACK);
			return;
		}
		
		// An actor moving to its formation slot does not swing, even when a target is already in
		// range.
		if(castActor._pIsJoiningFormation && castActor._pHasReachedFormationLocation == false)
		{
			castActor._pAnimator.SetBool("IsMelee", false);
			return;
		}
		
		if(castActor._pInAttackRange == false || castActor._pTargetActor._pIsDying)
		{
			castActor._pAnimator.SetBool("IsMelee", false);
			return;
		}
		
		castActor._pAnimator.SetBool("IsMelee", true);
	
		// A request made while the timer is still positive is left set here and is taken on the
		// first frame the timer reaches zero.
		if(_nextAttackTimer <= 0 && castActor._pWantMeleeAttackDamage)
		{
			castActor._pWantMeleeAttackDamage = false;
			
			_nextAttackTimer = DELAY_BETWEEN_ATTACKS; // delay before next attack
			
			ActorBaseProject damageTarget = castActor._pTargetActor;
			if(damageTarget != null)
			{
				if (!damageTarget._pIsDying && damageTarget._pIsAlive)
				{
					// For example, base 10 with a bonus of 2 deals 12, while a barbarian with base
					// 10 deals 10.
					float boost = BattleGameplayController._pInstance._pCurrentAttackBonus;
					if (castActor._pActorType == ActorBaseProject.EActorType.BARBARIAN) {
						boost = 0f; // barbarians ignore tribal attack bonus.
					}
                    damageTarget.TakeDamage(castActor.baseDamage + boost, damageTarget.transform.position, damageTarget.transform.forward, castActor._pIdActor);
				}
			}
			else
			{
				castActor._pAnimator.SetBool("IsMelee", false);
				_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_BLOCKER, eBType.ATTACK);
			}
		}
		else
		{
			_nextAttackTimer -= Time.deltaTime;
		}
		
	}
	
	//------------------------------------------------------------------------
	
	protected override void OnFixedUpdate()
	{
	}
	
	//------------------------------------------------------------------------

	protected override void OnLateUpdate()
	{
	}

	//------------------------------------------------------------------------
	
	protected override void OnShutdown()
	{

	}
	
	//------------------------------------------------------------------------
	
	protected override void OnPause()
	{
	
	}

	//------------------------------------------------------------------------
	
	protected override void OnUnPause()
	{
	}
	
	//------------------------------------------------------------------------
	
	public override void OnDrawGizmos()
	{
	}	
	
	//------------------------------------------------------------------------
}
