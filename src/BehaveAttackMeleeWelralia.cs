/*
 * Runs the standard melee loop for an enemy each update, once the owner actor, the battle
 * controller and a started, unfinished battle all exist. It drives either IsMelee or IsSpearMelee
 * on the animator, depending on the actor's weapon. Every stop case clears both flags, so no stale
 * pose survives. Hits wait for the actor's _pWantMeleeAttackDamage request, are spaced by
 * _nextAttackTimer, and can report a praetorian kill to ChallengeManager. On death or a missing
 * target the behaviour pops itself from the brain.
 */
using UnityEngine;

//------------------------------------------------------------------------
// Welralia enemy AI behave that handles melee attacks
//------------------------------------------------------------------------

public class BehaveAttackMeleeWelralia : BehaveBase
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
	
	public BehaveAttackMeleeWelralia() :
	base()
	{
		_behave = (int)eBehaviourProject.WELRALIA_ATTACK_MELEE;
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
			castActor._pAnimator.SetBool("IsMelee", false);
			castActor._pAnimator.SetBool("IsSpearMelee", false);
			return;
		}
	
		if(_pOwnerBrain._pOwnerActor._pIsAlive == false || castActor._pIsDying)
		{
			castActor._pAnimator.SetBool("IsMelee", false);
			castActor._pAnimator.SetBool("IsSpearMelee", false);
			_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_MELEE, eBType.ATTACK);
			return;
		}
		
		// While the tutorial holds enemies still, they stand idle but keep this behaviour on the
		// brain.
		if (InGameTutorial._pInstance != null && !InGameTutorial._pInstance._pEnemiesCanMove)
		{
			castActor._pAnimator.SetBool("IsMelee", false);
			castActor._pAnimator.SetBool("IsSpearMelee", false);
			return;
		}
		
		// The check here is on _pHoldingFormation, so an actor joining a formation swings only
		// once it is holding it.
		if(castActor._pIsJoiningFormation && castActor._pHoldingFormation == false)
		{
			castActor._pAnimator.SetBool("IsMelee", false);
			castActor._pAnimator.SetBool("IsSpearMelee", false);
			return;
		}
		
		if(castActor._pInAttackRange == false || castActor._pTargetActor._pIsDying)
		{
			castActor._pAnimator.SetBool("IsMelee", false);
			castActor._pAnimator.SetBool("IsSpearMelee", false);
			return;
		}

		// Only the chosen flag is set true; the other keeps whatever value the last stop case gave
		// it.
		string meleeString = castActor._pUsesSpear ? "IsSpearMelee" : "IsMelee";
		castActor._pAnimator.SetBool(meleeString, true);
	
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
                    // The challenge is notified when a praetorian's strike is the one that kills.
                    if (ChallengeManager._pInstance != null && castActor.isPraetorian && damageTarget._pIsDying) {
                        ChallengeManager._pInstance.OnEnemyDefeatedByPraetorian();
                    }
				}
			}
			else
			{
				castActor._pAnimator.SetBool("IsMelee", false);
				castActor._pAnimator.SetBool("IsSpearMelee", false);
				_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_MELEE, eBType.ATTACK);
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
