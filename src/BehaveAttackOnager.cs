/*
 * Drives a siege actor's timed shot. A projectile taken from the shared pool sits on the actor's
 * attach point until a fire cycle starts; it is launched a moment later, and a replacement is then
 * fetched for the next cycle. _rockObj holds the loaded projectile and _fired records whether it
 * has been launched. InitialiseData leaves the pair loaded and fired, an attack in OnUpdate clears
 * _fired, and the launch step sets it again. Onagers throw a rock at a point beside the target,
 * while other actor types fire an arrow 64 units straight ahead.
 */
using UnityEngine;

public class BehaveAttackOnager : BehaveBase {
    
	
	private const string ROCK_OBJ = "OnagerRock";
    private const string ARROW_OBJ = "BallistaArrow";

	/// <summary>
	/// Seconds between fire cycles; the countdown runs only while the owner has a target in attack
	/// range that is not dying.
	/// </summary>
	private const float DELAY_BETWEEN_ATTACKS = 15f;
	
	/// <summary>
	/// Bounds for the flight speed, which Mathf.Lerp picks from the squared launch distance divided
	/// by 3000.
	/// </summary>
	public const float ARROW_FLIGHT_SPEED_MAX		= 0.9f;
	public const float ARROW_FLIGHT_SPEED_MIN		= 0.1f;
	
	
	private Animator _animatorRef;
	
	
	private float _nextAttackTimer;
	
	
	private GameObject _rockObj;
	
	private Vector3 _rockTarget;
	
	
	/// <summary>
	/// Launch state of the projectile in _rockObj: false from the start of a fire cycle until that
	/// projectile is released.
	/// </summary>
	private bool _fired = false;
	private float _fireTimer;
	
	
	
	public BehaveAttackOnager() {
		
		_behave = (int)eBehaviourProject.WELRALIA_ATTACK_ONAGER;
		
	}
	
	
	
	// Accessors
	
	protected override bool _pShouldUpdate { get { return base._pShouldUpdate; } }
	
	
	
	public override void InitialiseData() {
		
		// The first shot waits a full delay rather than firing at once.
		_nextAttackTimer = DELAY_BETWEEN_ATTACKS;

        ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		_animatorRef = ownerActor.GetComponentInChildren<Animator>();


        // Returns a projectile still held from an earlier run to the pool, because GetProjectile
        // below keeps any existing one instead of loading a fresh object.
        if (_rockObj != null)
        {
            PrepopulatedObjectPool.Instance.disposeOfObject(_rockObj);
            _rockObj = null;
        }

        GetProjectile(ownerActor);

	    // With _rockObj set and _fired true, neither upkeep branch in OnUpdate acts, so the loaded
	    // projectile stays seated until an attack clears _fired.
	    _fired = true;

        if (ownerActor._pActorType == ActorBaseProject.EActorType.BALLISTA)
            _animatorRef.Play("Load");

	}
	
	
	protected override void OnUpdate() {
		
		if (_pOwnerBrain._pOwnerActor == null) { return; }
		if (BattleGameplayController._pInstance == null) { return; }
		
		if (!BattleGameplayController._pInstance._pGameplayStarted) { return; }
		if (BattleGameplayController._pInstance._pGameplayFinished) { return; }
		
		
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		
		bool stillWalkingToSpawn = !ownerActor._pHasReachedSpawnLocation;
		stillWalkingToSpawn = stillWalkingToSpawn && !BattleGameplayController._pInstance._pGameplayFinished;
        // Nothing below runs until the actor stands at its spawn location, so the attack timer
        // does not count down on the way there.
        if (stillWalkingToSpawn) { return; }


        // Launch step: it runs only after an attack has set _fired to false, and it comes before
        // the range and death checks, so a started shot still leaves if the target moves away.
        if (_rockObj != null && !_fired)
        {
            AnimatorStateInfo state = _animatorRef.GetCurrentAnimatorStateInfo(0);
            float st = state.normalizedTime;

            // Release delay after Fire is played: 0.05 s for onagers and 0.25 s otherwise,
            // measured by _fireTimer, which the attack resets to zero.
            float fireTime = ownerActor._pActorType == ActorBaseProject.EActorType.ONAGER ? 0.05f : 0.25f;
            _fireTimer += Time.deltaTime;
            if( _fireTimer >= fireTime )
            {
                // Non-onager shots are re-aimed at release time, so a turn during the delay
                // changes where the arrow goes.
                if (ownerActor._pActorType != ActorBaseProject.EActorType.ONAGER)
                    _rockTarget = ownerActor.transform.position +  ownerActor.transform.forward * 64f;

                _rockObj.transform.parent = null;
                Projectile projectile = _rockObj.GetComponent<Projectile>();

                // Example: a squared distance of 1500 gives n = 0.5 and a speed of 0.5. A value of
                // 3000 or more gives n of 1 or above, which Lerp clamps to the 0.9 maximum, so a
                // 64-unit arrow shot (about 4096) normally flies at 0.9.
                float dSqr = ( projectile.transform.position - _rockTarget ).sqrMagnitude;

                float n = dSqr * ( 1f / 3000f );

                float speed = Mathf.Lerp( ARROW_FLIGHT_SPEED_MIN, ARROW_FLIGHT_SPEED_MAX, n);


                projectile.BeginTravel(projectile.transform.position, _rockTarget, speed, null, ownerActor.baseDamage, ownerActor);
                // Dropping the reference hands the projectile over to Projectile; with _rockObj
                // null and _fired true, the reload branch below takes over on later frames.
                _rockObj = null;

                if( SFXTriggerManager.Instance != null && ownerActor._pActorType == ActorBaseProject.EActorType.BALLISTA )
                    SFXTriggerManager.Instance.Fire( "BallistaShoot", projectile.gameObject );

                // Restarting the delay here makes the next cycle wait a full delay counted from
                // release, not from when Fire was played.
                _nextAttackTimer = DELAY_BETWEEN_ATTACKS;
                _fired = true;
            }
        }
        else if (_rockObj == null && _fired)
        {
            AnimatorStateInfo state = _animatorRef.GetCurrentAnimatorStateInfo(0);
            // Ballistas reload only once the animator reaches the Load state, while onagers reload
            // on the next frame after launch.
            if (state.IsName("Load") || ownerActor._pActorType == ActorBaseProject.EActorType.ONAGER)
            {
                GetProjectile(ownerActor);
            }
        }


		if (!_pOwnerBrain._pOwnerActor._pIsAlive || ownerActor._pIsDying) {
			_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_ONAGER, eBType.ATTACK);
		
        	return;
		}
		
		
		// Being out of range or facing a dying target freezes the countdown instead of resetting
		// it.
		if (!ownerActor._pInAttackRange || ownerActor._pTargetActor._pIsDying) {
			return;
		}
		
		
		
		// A cycle starts only when the delay has run out, the animator is in the Stop state and a
		// target exists. Otherwise the timer stays at or below zero and the check repeats each
		// frame.
		if (_nextAttackTimer <= 0f) {

            AnimatorStateInfo state = _animatorRef.GetCurrentAnimatorStateInfo(0);
            if (state.IsName("Stop"))
            {
                ActorBaseProject targetActor = ownerActor._pTargetActor;
                if (targetActor != null)
                {
                    _nextAttackTimer = DELAY_BETWEEN_ATTACKS;

                    if (_rockObj == null || !_rockObj.activeInHierarchy)
                    {
                        GetProjectile(ownerActor);
                    }

                    _fired = false;

                    _fireTimer = 0f;

                    if (SFXTriggerManager.Instance != null && ownerActor._pActorType == ActorBaseProject.EActorType.ONAGER)
                        SFXTriggerManager.Instance.Fire("OnagerShoot", _rockObj);

                    if (ownerActor._pActorType == ActorBaseProject.EActorType.ONAGER)
                    {
                        // Onager aim point: one unit ahead of where the target faces, kept at the
                        // target's own height.
                        _rockTarget = targetActor.transform.position + targetActor.transform.forward;
                        _rockTarget.y = targetActor.transform.position.y;
                    }
                    else
                    {
                        _rockTarget = ownerActor.transform.position + ownerActor.transform.forward * 64f;
                    }

                    // Fire starts the animation that the launch step times against; the projectile
                    // leaves fireTime seconds later.
                    _animatorRef.Play("Fire");
                }
            }
		} else {
			_nextAttackTimer -= Time.deltaTime;
		}
		
	}
	
	
	protected override void OnFixedUpdate() { }
	protected override void OnLateUpdate() { }
	
	protected override void OnShutdown() { }
	
	
	protected override void OnPause() { }
	protected override void OnUnPause() { }


    /// <summary>
    /// Takes a rock for onagers or an arrow for other types from the pool and seats it on
    /// attachPointOnagerRock. It resets local position, rotation and scale so a reused pooled
    /// object carries no leftover transform, and does nothing while one is already held.
    /// </summary>
    void GetProjectile(ActorBaseProject ownerActor)
    {
        if (_rockObj != null)
            return;
        
        string rockname = ownerActor._pActorType == ActorBaseProject.EActorType.ONAGER ? ROCK_OBJ : ARROW_OBJ;

        _rockObj = PrepopulatedObjectPool.Instance.getObject( rockname );

        _rockObj.transform.parent = ownerActor.attachPointOnagerRock;
        _rockObj.transform.localPosition = Vector3.zero;
        _rockObj.transform.localRotation = Quaternion.identity;
        _rockObj.transform.localScale = Vector3.one;
    }
    public override void OnDrawGizmos() { }
}
