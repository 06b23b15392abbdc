/*
 * Moves a standard-bearer to its spawn position, holds it there briefly, then walks it to the
 * offscreen player spawn point and removes it. Movement is re-decided every one to two seconds
 * rather than each frame: each pass re-paths at four times the agent's base speed while
 * travelling, or stops the agent once it has arrived. _pHasReachedSpawnLocation and _headingToExit
 * select the phase. The static _active flag, shared by every instance and read through _pActive,
 * is true from InitialiseData until removal or shutdown. TryPathToDestination and PlaceOnNavmesh
 * together recover an agent that cannot path by warping it onto nearby navmesh.
 */
using UnityEngine;
using System;

public class BehaveMoveAquiliferWelralia : BehaveBase {
    
	public const float TIME_TO_KEEP_STAFF_ALOFT = 1f;

    public const float TARGET_UPDATE_TIME_BASE = 1f;
    public const float TARGET_UPDATE_TIME_RANDOM = 1f;

    /// <summary>
    /// Compared with a squared distance as EXIT_DISTANCE squared, which is 9.
    /// </summary>
    public const float EXIT_DISTANCE = 3f;
	
	
	private float _targetUpdateTime;
    /// <summary>
    /// Agent speed saved at start; travel uses four times this value and every stop restores it.
    /// </summary>
    private float _baseNavmeshSpeed;
	
	private bool _headingToExit;
	/// <summary>
	/// Seconds left to hold position after arrival; counted down every frame but checked only on
	/// retarget passes.
	/// </summary>
	private float _staffHoldTime;

    private bool _pathValid;

    /// <summary>
    /// Static, so it reflects whichever instance last set or cleared it.
    /// </summary>
    private static bool _active;

	
	public BehaveMoveAquiliferWelralia() {
		
		_behave = (int)eBehaviourProject.WELRALIA_MOVE_AQUILIFER;
	}

    public static bool _pActive { get { return _active; } }

    protected override bool _pShouldUpdate { get { return base._pShouldUpdate; } }
	
	
	public override void InitialiseData() {
		
        // A random first delay of up to a second spreads out the first retarget pass of units
        // spawned together.
        _targetUpdateTime = UnityEngine.Random.Range(0f, 1f);

        ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
        _baseNavmeshSpeed = ownerActor._pNavMeshAgent.speed;
		
		ownerActor.transform.forward = Vector3.right;
		
		TryPathToDestination(ownerActor, ownerActor._pSpawnPos);
		
		_staffHoldTime = TIME_TO_KEEP_STAFF_ALOFT;
		_headingToExit = false;
        _active = true;

        // Warps the agent onto nearby navmesh after the first path attempt; TryPathToDestination
        // already does this itself when an attempt fails.
        PlaceOnNavmesh();
	}
	
	
	protected override void OnUpdate() {
		
		if (_pOwnerBrain._pOwnerActor == null) { return; }
		
		if (BattleGameplayController._pInstance == null) { return; }
		if (!BattleGameplayController._pInstance._pGameplayStarted) { return; }

        ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
        if (ownerActor == null) { return; }


        // With automatic retargeting off the whole update is skipped, including the timers and the
        // animator flag.
        if (!ownerActor._pAutomaticRetarget)
            return;
	    
		bool isMoving = !ownerActor._pHasReachedSpawnLocation || _headingToExit;
        ownerActor._pAnimator.SetBool("IsMoving", isMoving);
		
		
		if (ownerActor._pHasReachedSpawnLocation) {
			_staffHoldTime -= Time.deltaTime;
		}
		
		// Retarget pass: it runs once the delay has run out, and resetUpdateTime then schedules
		// the next pass 1 to 2 seconds later.
		if (_targetUpdateTime < 0f) {
				
			if (!ownerActor._pHasReachedSpawnLocation) {
                ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed * 4f;
				TryPathToDestination(ownerActor, ownerActor._pSpawnPos);
			} else if (_headingToExit) {
                ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed * 4f;
				TryPathToDestination(ownerActor, BattleGameplayController._pInstance.offscreenPlayerSpawnPoint.position);

                ownerActor._pAnimator.SetBool("IsMoving", true);                ownerActor._pAnimator.SetBool("IsRaisingStaff", false);

				// Example: 2.5 units from the exit gives 6.25, below 9, so the unit is removed; at
				// 3 units the value is exactly 9 and it waits for another pass.
				float dSqr = (ownerActor.transform.position - BattleGameplayController._pInstance.offscreenPlayerSpawnPoint.position).sqrMagnitude;

				// Removal happens within EXIT_DISTANCE of the exit point.
				if (dSqr < EXIT_DISTANCE * EXIT_DISTANCE) {
                    ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed;
					ownerActor.SilentlyRemove();
                    _active = false;
				}
                
			} else {
				
				// The staff check happens only here, so leaving starts at the first pass after the
				// hold time runs out, up to two seconds late.
				if (_staffHoldTime <= 0f) {
					_headingToExit = true;
                    ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed * 4f;
                    TryPathToDestination(ownerActor, BattleGameplayController._pInstance.offscreenPlayerSpawnPoint.position);
				
				} 

                // These lines run on every arrived pass, including the one that just set
                // _headingToExit. The agent is therefore stopped at base speed on that pass, and
                // the next pass takes the exit branch and re-paths at four times speed.
                ownerActor._pNavMeshAgent.speed = _baseNavmeshSpeed;
				ownerActor._pNavMeshAgent.Stop();
			
			}
			
            resetUpdateTime();
        } 
        else
        {
            _targetUpdateTime -= Time.deltaTime;
        }
    }
	
	
	protected override void OnFixedUpdate() {  }
	protected override void OnLateUpdate() { }
	
	protected override void OnShutdown() {

        _active = false;

	}
	
	
	protected override void OnPause() { }
	protected override void OnUnPause() { }
    public override void OnDrawGizmos() { }


    /// <summary>
    /// Calculates a path to pos and assigns it to the agent only on success. On failure it enables
    /// the agent, warps it onto navmesh and tries once more, recording the final outcome in
    /// _pathValid.
    /// </summary>
    private void TryPathToDestination(ActorBaseProject ownerActor, Vector3 pos) {

        NavMeshPath path = new NavMeshPath();
        bool pathFound = false;
		pathFound = ownerActor._pNavMeshAgent.CalculatePath(pos, path);

        if (!pathFound)
        {
            ownerActor._pNavMeshAgent.enabled = true;
            Debug.Log("Ensuring the agent is on the navmesh....");
            PlaceOnNavmesh();
            pathFound = ownerActor._pNavMeshAgent.CalculatePath(pos, path);
        }

        _pathValid = pathFound;

        if (pathFound)
        {
            ownerActor._pNavMeshAgent.path = path;
        }
        else
        {
            Debug.Log("Aqulifer couldn't find a path");
        }
	}

    private void PlaceOnNavmesh()
    {
        ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
        Vector3 toPos = ownerActor.transform.position;
        NavMeshHit hit;

        // Area mask with the bits of the Default and PlayerSideOnly navmesh areas; if those names
        // map to areas 0 and 3, the mask is 1 | 8 = 9.
        int mask = (1 << NavMesh.GetNavMeshLayerFromName("Default")) | (1 << NavMesh.GetNavMeshLayerFromName("PlayerSideOnly"));
        // Searches up to 5 units from the current position; when nothing is found the agent is
        // left where it is.
        if (NavMesh.SamplePosition(toPos, out hit, 5.0f, mask))
        {
            toPos = hit.position;
            ownerActor._pNavMeshAgent.Warp(toPos);
        }
    }

    /// <summary>
    /// Draws the agent's current path in the scene view: a line from the actor to the first corner,
    /// then one between each pair of consecutive corners.
    /// </summary>
    private void DebugNavMeshPath() {
        
		ActorBaseProject ownerActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
		NavMeshPath navPath = ownerActor._pNavMeshAgent.path;
		
		
		if (navPath != null) {
			for (int i = 0; i < navPath.corners.Length; i++) {
				if (i == 0) {
					Debug.DrawLine(ownerActor.transform.position, new Vector3(navPath.corners[i].x, navPath.corners[i].y, navPath.corners[i].z));
				} else {
					Debug.DrawLine(new Vector3(navPath.corners[i].x, navPath.corners[i].y, navPath.corners[i].z), new Vector3(navPath.corners[i - 1].x, navPath.corners[i - 1].y, navPath.corners[i - 1].z));
				}
			}
		} else {
			Debug.Log("No path to debug");
		}
	}
	
	
	private void resetUpdateTime() {
        // The next pass comes after the one-second base plus a random part of up to one second,
        // giving 1 to 2 seconds in total.
        _targetUpdateTime = TARGET_UPDATE_TIME_BASE + UnityEngine.Random.Range(0f, TARGET_UPDATE_TIME_RANDOM);
    }
    
}
