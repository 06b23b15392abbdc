/*
 * Performs a single spinning sweep that kills targets it passes close to. InitialiseData switches
 * off automatic retargeting, raises the swirl flags, starts the weapon trail and plays a sound.
 * After a 1.5-second wind-up, OnUpdate turns a direction vector about the vertical axis at 500
 * degrees per second. Each frame it picks the nearest target facing that direction and, if it is
 * close, deals damage equal to its health. After a full turn, or on the owner's death, the flags
 * and trail are restored and the behaviour pops itself.
 */
using UnityEngine;
public class BehaveAttackWhirlwindDecap : BehaveBase {
    
	/// <summary>
	/// Compared against a squared distance, so the actual reach is 5 units.
	/// </summary>
	private const float DECAP_MAX_DISTANCE              = 25f;
	
	private const float ROTATE_SPEED = 500f;
	private const float SPIN_DELAY = 1.5f;
	
	private float _currentAngle;
	private float _spinDelay;
	
	
	public BehaveAttackWhirlwindDecap() {
		
		_behave = (int)eBehaviourProject.WELRALIA_ATTACK_WHIRLWIND_DECAP;
	}
	

	// Accessors
	
	protected override bool _pShouldUpdate { get { return base._pShouldUpdate; } }
	
	
	public override void InitialiseData() {
		
		_currentAngle = 0f;
		
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		ownerActor._pAutomaticRetarget = false;
		ownerActor._pAnimator.SetBool("IsSwirlAttack", true);
		ownerActor._pSwirlAttack = true;

		_spinDelay = SPIN_DELAY;

        if (ownerActor.weaponTrail != null)
        {
            ownerActor.weaponTrail.Emit = true;
        }


        if (SFXTriggerManager.Instance != null)
        {
            // The sound plays on the shared dummy object, which is first moved to the owner's
            // position.
            GameObject dummyObj = BattleGameplayController._pInstance._pDummyObject;
            dummyObj.transform.position = ownerActor.transform.position;

            SFXTriggerManager.Instance.Fire("Decapitate", dummyObj);
        }
	}
	

	protected override void OnUpdate() {
		
		if (_pOwnerBrain._pOwnerActor == null) { return; }
		if (BattleGameplayController._pInstance == null) { return; }
		
		if (!BattleGameplayController._pInstance._pGameplayStarted) { return; }
		

        // Wait until delay expired
        if (_spinDelay > 0f)
        {
            _spinDelay -= Time.deltaTime;
            return;
        }


		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		
		
		// Sweep direction: the owner's current forward vector turned by _currentAngle about the
		// world up axis.
		Vector3 forward = Quaternion.AngleAxis(_currentAngle, Vector3.up) * ownerActor.transform.forward;

		// Draw start-ish line
		Debug.DrawLine(ownerActor.transform.position, ownerActor.transform.position + forward * 10f);
		
		
		// At 500 degrees per second a full turn takes 0.72 s; at 60 frames per second the angle
		// first reaches 360 on about the 44th frame.
		_currentAngle += Time.deltaTime * ROTATE_SPEED;
		
		
		// The turn check comes before the death check and ends the sweep as soon as the angle
		// reaches 360, with no hit test on that frame.
		if (_currentAngle >= 360f) {

			ownerActor._pAutomaticRetarget = true;
			ownerActor._pSwirlAttack = false;
            
			ownerActor._pAnimator.SetBool("IsSwirlAttack", false);

            if (ownerActor.weaponTrail != null)
            {
                // Stop trail
                ownerActor.weaponTrail.Emit = false;
            }

			_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_WHIRLWIND_DECAP, eBType.ATTACK);
            return;
		}
		

		if (!_pOwnerBrain._pOwnerActor._pIsAlive || ownerActor._pIsDying) {
			
			ownerActor._pAutomaticRetarget = true;
			ownerActor._pSwirlAttack = false;
            
            ownerActor._pAnimator.SetBool("IsMelee", false);
            ownerActor._pAnimator.SetBool("IsSwirlAttack", false);

            if (ownerActor.weaponTrail != null)
            {
                ownerActor.weaponTrail.Emit = false;
            }

			_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_WHIRLWIND_DECAP, eBType.ATTACK);
		
        	return;
		}
		
		
		// Retargets along the current sweep direction each frame.
		ownerActor.FindNearestFacingTarget(forward);
		if (ownerActor._pTargetActor == null) { return; }
		
		float dSqr = (ownerActor._pTargetActor.transform.position - ownerActor.transform.position).sqrMagnitude;
		// Example: a target 4 units away gives 16 and is hit; at 5 units the value is 25 and it is
		// skipped.
		if (dSqr >= DECAP_MAX_DISTANCE) { return; }
		
		Debug.DrawLine(ownerActor.transform.position, ownerActor._pTargetActor.transform.position, Color.yellow);
		ActorBaseProject targetActor = ownerActor._pTargetActor;
		if (targetActor != null && !targetActor._pIsDying && targetActor._pIsAlive)
		{
            // One call deals the target's whole remaining health as damage.
            targetActor.TakeDamage(targetActor._pHealth, targetActor.transform.position,
                                                targetActor.transform.forward, ownerActor._pIdActor );
        }
		
	}
	
	
	protected override void OnFixedUpdate() { }
	
	
	/// <summary>
	/// Clears the swirl animator flag that InitialiseData raised, so the animator sees it set only
	/// until this method first runs.
	/// </summary>
	protected override void OnLateUpdate() {

        ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
	    ownerActor._pAnimator.SetBool("IsSwirlAttack", false);
    }
	
	
	protected override void OnShutdown() { }
	
	protected override void OnPause() { }
	protected override void OnUnPause() { }
    public override void OnDrawGizmos() { }
}
