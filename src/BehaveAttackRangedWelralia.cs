/*
 * Runs an archer's ranged attack each frame. It keeps a pooled arrow seated on the bow attach
 * point and sets the IsRanged animator flag while a live target is in range. The arrow is launched
 * when the cooldown has run out and the actor's _pWantFireBow flag is set. The actor's _pArrowObj
 * mirrors the seated arrow and is cleared at launch. Gameplay end, a tutorial freeze and leaving
 * range all lower IsRanged, and a dead owner or missing target also pops the behaviour.
 */
using UnityEngine;
public class BehaveAttackRangedWelralia : BehaveBase {
    
	
	/// <summary>
	/// Cooldown in seconds after each fire attempt. InitialiseData never sets the timer, so a new
	/// instance starts at zero and its first shot depends only on _pWantFireBow.
	/// </summary>
	private const float DELAY_BETWEEN_ATTACKS		= 2f;
	
	
	public const float ARROW_FLIGHT_SPEED_MAX		= 0.9f;
	public const float ARROW_FLIGHT_SPEED_MIN		= 0.1f;

    private const string ARROW_OBJ = "Arrow";
	
	
	
	private float _nextAttackTimer;
	
	/// <summary>
	/// The seated arrow, and after launch the arrow in flight, until that object is no longer
	/// active.
	/// </summary>
	private GameObject _arrowObj;

	
	
	public BehaveAttackRangedWelralia() {
		
		_behave = (int)eBehaviourProject.WELRALIA_ATTACK_RANGED;
	}
	
	
	// Accessors
	
	protected override bool _pShouldUpdate { get { return base._pShouldUpdate; } }
	
	
	public override void InitialiseData() {

        ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		
	}
	
	
	protected override void OnUpdate() {
		
		if (_pOwnerBrain._pOwnerActor == null) { return; }
		if (BattleGameplayController._pInstance == null) { return; }
		
		if (!BattleGameplayController._pInstance._pGameplayStarted) { return; }

        ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
        if (BattleGameplayController._pInstance._pGameplayFinished) {
            // Gameplay end is handled before the spawn check, so the ranged animation stops even
            // for units still walking in.
            ownerActor._pAnimator.SetBool("IsRanged", false);
            return;
        }


        if (!ownerActor._pHasReachedSpawnLocation) { return; }

        if (BattleGameplayController._pInstance._pGameplayFinished)
        {
            ownerActor._pAnimator.SetBool("IsRanged", false);
            return; 
        }

        // During a tutorial phase that holds enemies still, the archer lowers its bow and skips
        // everything below, including arrow upkeep.
        if (InGameTutorial._pInstance != null && !InGameTutorial._pInstance._pEnemiesCanMove)
        {
            ownerActor._pAnimator.SetBool("IsRanged", false);
            return;
        }

        // A replacement is fetched only when the held arrow is gone or inactive, so the bow stays
        // empty while a launched arrow is still active.
        if ((_arrowObj == null || !_arrowObj.activeInHierarchy))
        {
            _arrowObj = PrepopulatedObjectPool.Instance.getObject(ARROW_OBJ);
            ownerActor._pArrowObj = _arrowObj;

            
            // Points the arrow along the line from the sword attach point to the bow attach point.
            Vector3 dir = (ownerActor.attachPointBow.position - ownerActor.attachPointSword.position).normalized;
            
            _arrowObj.transform.parent = ownerActor.attachPointBow;
            _arrowObj.transform.localPosition = Vector3.zero;
            _arrowObj.transform.forward = dir;
            _arrowObj.transform.localScale = Vector3.one;
        }

        // Re-aims the arrow every frame while it is seated so it tracks both attach points as they
        // move; a launched arrow has no parent and is left to Projectile.
        if (_arrowObj.transform.parent != null)
        {
            _arrowObj.transform.forward = (ownerActor.attachPointBow.position - ownerActor.attachPointSword.position).normalized;
        }
        
		if (!_pOwnerBrain._pOwnerActor._pIsAlive || ownerActor._pIsDying) {
            ownerActor._pAnimator.SetBool("IsRanged", false);
			_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_RANGED, eBType.ATTACK);
		
        	return;
		}
		
		// Retargets every frame before the range test, so _pTargetActor is the nearest candidate
		// at this moment.
		ownerActor.FindNearestTarget();
		
		if (!ownerActor._pInAttackRange || ownerActor._pTargetActor._pIsDying) {
            Debug.DrawLine(ownerActor.transform.position, ownerActor.transform.position + Vector3.up * 5f, Color.red);
            ownerActor._pAnimator.SetBool("IsRanged", false);
			return;
		}

        //if we're here we need to shoot arrows
        Debug.DrawLine(ownerActor.transform.position, ownerActor.transform.position + Vector3.up * 5f, Color.blue);
        ownerActor._pAnimator.SetBool("IsRanged", true);

        // Fire attempt: the flag and the cooldown are used up even when no arrow leaves, because
        // the target is dying or no active arrow is held.
        if (_nextAttackTimer <= 0f && ownerActor._pWantFireBow)
        {
            ownerActor._pWantFireBow = false;
            
            _nextAttackTimer = DELAY_BETWEEN_ATTACKS;

            ActorBaseProject targetActor = ownerActor._pTargetActor;
            if (targetActor != null)
            {
                if (!targetActor._pIsDying && targetActor._pIsAlive && _arrowObj != null && _arrowObj.activeInHierarchy)
                {
                    _arrowObj.transform.parent = null;
                    Projectile projectile = _arrowObj.GetComponent<Projectile>();
                    

                    float dSqr = (projectile.transform.position - targetActor.transform.position).sqrMagnitude;

                    // Example: a squared distance of 750 gives n = 0.25 and a speed of 0.3; a
                    // value of 3000 or more clamps to 0.9.
                    float n = dSqr * (1f / 3000f);

                    float speed = Mathf.Lerp(ARROW_FLIGHT_SPEED_MIN, ARROW_FLIGHT_SPEED_MAX, n);
             
                    if( SFXTriggerManager.Instance != null )
                        SFXTriggerManager.Instance.Fire( "ShootBow", projectile.gameObject);
                    
                    // Releases the actor's reference before launch, while _arrowObj still holds
                    // the flying arrow.
                    ownerActor._pArrowObj = null;
                    
                    // Aims one unit above the target's origin and passes the target itself along
                    // with the damage and the owner.
                    projectile.BeginTravel( projectile.transform.position, targetActor.transform.position + Vector3.up, speed, targetActor, ownerActor.baseDamage, ownerActor);
                }
            }
            else
            {
                ownerActor._pAnimator.SetBool("IsRanged", false);
                _pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_RANGED, eBType.ATTACK);
            }
        }
        else
        {
            // Counts down only on frames without a fire attempt; once below zero it keeps falling
            // until _pWantFireBow is set.
            _nextAttackTimer -= Time.deltaTime;
        }
		
	}
	
	
	protected override void OnFixedUpdate() { }
	protected override void OnLateUpdate() { }
	
	protected override void OnShutdown() { }
	
	
	protected override void OnPause() { }
	protected override void OnUnPause() { }
    public override void OnDrawGizmos() { }
}
