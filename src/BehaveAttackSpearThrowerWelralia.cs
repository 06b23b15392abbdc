/*
 * Switches a spear unit between melee and throwing while a target is in range, and applies its
 * damage on a cooldown. Each frame it sets the melee flag (IsSpearMelee or IsMelee, chosen by
 * _pUsesSpear) and IsSpearRanged from IsInMeleeRange. It shows the held spear mesh only in melee
 * and destroys any spear projectile when close. Gameplay end, death, moving into formation and
 * leaving range each reset the unit: spear shown, spear projectile destroyed and all three attack
 * flags cleared. Damage lands when the 0.5-second cooldown is over and the actor has set
 * _pWantMeleeAttackDamage.
 */
using UnityEngine;


public class BehaveAttackSpearThrowerWelralia : BehaveBase {
    
	
	private const float DELAY_BETWEEN_ATTACKS		= 0.5f;
	
	
	private float _nextAttackTimer;
	
	/// <summary>
	/// Renderer of the spear held in the hand, cached once in InitialiseData and toggled to hide
	/// that spear while throwing.
	/// </summary>
	private MeshRenderer _spearRendererRef;
	
	
	
	public BehaveAttackSpearThrowerWelralia() {
		
		_behave = (int)eBehaviourProject.WELRALIA_ATTACK_SPEAR_THROWER;
	}
	
	
	// Accessors
	
	protected override bool _pShouldUpdate { get { return base._pShouldUpdate; } }
	
	
	public override void InitialiseData() {

        ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		_spearRendererRef = ownerActor._pSpear.GetComponentInChildren<MeshRenderer>();
		
	}
	
	
	protected override void OnUpdate() {
		
		if (_pOwnerBrain._pOwnerActor == null) { return; }
		if (BattleGameplayController._pInstance == null) { return; }
		
		if (!BattleGameplayController._pInstance._pGameplayStarted) { return; }
        
        ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;

		if (BattleGameplayController._pInstance._pGameplayFinished) {
            _spearRendererRef.enabled = true;
            ownerActor.DestroySpearProjectile();
            ownerActor._pAnimator.SetBool("IsMelee", false);
            ownerActor._pAnimator.SetBool("IsSpearMelee", false);
            ownerActor._pAnimator.SetBool("IsSpearRanged", false);
            return; 
        }


        // Nothing below runs until the actor reaches its spawn location.
        if (!ownerActor._pHasReachedSpawnLocation) { return; }
		if (BattleGameplayController._pInstance._pGameplayFinished) { 
            ownerActor._pAnimator.SetBool("IsSpearRanged", false);
            return; 
        }
		
		
		
		if (!_pOwnerBrain._pOwnerActor._pIsAlive || ownerActor._pIsDying) {
            _spearRendererRef.enabled = true;
            ownerActor.DestroySpearProjectile();
            ownerActor._pAnimator.SetBool("IsMelee", false);
            ownerActor._pAnimator.SetBool("IsSpearMelee", false);
            ownerActor._pAnimator.SetBool("IsSpearRanged", false);
			_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_SPEAR_THROWER, eBType.ATTACK);
		
        	return;
		}


        // While moving into a formation it is not yet holding, the unit drops all attack
        // animation.
        if (ownerActor._pIsJoiningFormation && !ownerActor._pHoldingFormation)
        {
            _spearRendererRef.enabled = true;
            ownerActor.DestroySpearProjectile();
            ownerActor._pAnimator.SetBool("IsMelee", false);
            ownerActor._pAnimator.SetBool("IsSpearMelee", false);
            ownerActor._pAnimator.SetBool("IsSpearRanged", false);
            return;
        }
		
		
		if (!ownerActor._pInAttackRange || ownerActor._pTargetActor._pIsDying) {
			_spearRendererRef.enabled = true;
			ownerActor.DestroySpearProjectile();
			ownerActor._pAnimator.SetBool("IsSpearMelee", false);
            ownerActor._pAnimator.SetBool("IsSpearRanged", false);

            ownerActor._pAnimator.SetBool("IsMelee", false);
			return;
		}


		
		
		// This repeats the range test just passed, so the block below runs on every frame that
		// gets this far.
		bool targetInReach = ownerActor._pInAttackRange;
		targetInReach = targetInReach && !ownerActor._pTargetActor._pIsDying;
		
		
		if (targetInReach) {
			
			
			string meleeString = ownerActor._pUsesSpear ? "IsSpearMelee" : "IsMelee";
			bool inMeleeRange = ownerActor.IsInMeleeRange();

			ownerActor._pAnimator.SetBool(meleeString, inMeleeRange);
			ownerActor._pAnimator.SetBool("IsSpearRanged", !inMeleeRange);
			
			

            // At range the held spear is hidden; in melee it is shown and any thrown spear is
            // removed.
            _spearRendererRef.enabled = inMeleeRange;
			if (inMeleeRange) {
                ownerActor.DestroySpearProjectile();
			}
			
			
			
			// The same damage call serves both melee and throwing; the actor's flag decides when a
			// hit lands.
			if (_nextAttackTimer <= 0f && ownerActor._pWantMeleeAttackDamage) {
				_nextAttackTimer = DELAY_BETWEEN_ATTACKS;
				
					
				ActorBaseProject targetActor = ownerActor._pTargetActor;
				if (targetActor != null){
					
					if (!targetActor._pIsDying && targetActor._pIsAlive) {

                        // Barbarians ignore the battle-wide attack bonus: base damage 10 with a
                        // bonus of 2 deals 12, or 10 for a barbarian.
                        float attackBonus = BattleGameplayController._pInstance._pCurrentAttackBonus;
                        if (ownerActor._pActorType == ActorBaseProject.EActorType.BARBARIAN)
                            attackBonus = 0f;

						targetActor.TakeDamage(ownerActor.baseDamage + attackBonus, targetActor.transform.position,
                                            targetActor.transform.forward, ownerActor._pIdActor);

						// The flag is cleared only when damage was dealt; against a dying target
						// it stays set while the cooldown restarts.
						ownerActor._pWantMeleeAttackDamage = false;
					}
					
				
				} else {
                    _spearRendererRef.enabled = true;
                    ownerActor._pAnimator.SetBool("IsMelee", false);
                    ownerActor._pAnimator.SetBool("IsSpearMelee", false);
                    ownerActor._pAnimator.SetBool("IsSpearRanged", false);
                    ownerActor.DestroySpearProjectile();
					_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_SPEAR_THROWER, eBType.ATTACK);
				}
			
			} else {
				// The cooldown falls only on frames without a hit attempt.
				_nextAttackTimer -= Time.deltaTime;
			}

        }
		
		
	}
	
	
	protected override void OnFixedUpdate() { }
	protected override void OnLateUpdate() { }
	
	protected override void OnShutdown() { }
	
	
	protected override void OnPause() { }
	protected override void OnUnPause() { }
    public override void OnDrawGizmos() { }
}
