/*
 * Counts down five seconds and then asks the owner actor to run its post-death sequence. Unlike
 * the attack behaviours, it updates whenever it is unpaused and has an owner, rather than
 * deferring to the base check.
 */
using UnityEngine;
public class BehaveMiscDeathWelralia : BehaveBase {
    
	private const float TIME_UNTIL_DESPAWN = 5f;
	
	private float _removeTimer;
	
	
	
	public BehaveMiscDeathWelralia() {
		
		_behave = (int)eBehaviourProject.WELRALIA_MISC_DEATH;
	}
	
	
	// Accessors
	
	protected override bool _pShouldUpdate { get { return !_paused && _pHasOwner; } }

    public override void InitialiseData() {

		_removeTimer = TIME_UNTIL_DESPAWN;

	}
	
	
	protected override void OnUpdate() {
		
		if (_pOwnerBrain._pOwnerActor == null) { return; }

        // The timer is not reset, so once it expires PostDeathSequence is called on every update
        // for as long as this behaviour keeps updating.
        if (_removeTimer <= 0f) {
			ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
			ownerActor.PostDeathSequence();
		} else {
			_removeTimer -= Time.deltaTime;
		}
		
	}
	
	
	protected override void OnFixedUpdate() { }
	protected override void OnLateUpdate() { }
	
	protected override void OnShutdown() { }
	
	
	protected override void OnPause() { }
	protected override void OnUnPause() { }
    public override void OnDrawGizmos() { }
}
