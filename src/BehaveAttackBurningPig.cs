/*
 * Makes an enemy explode once it is in attack range of a living target, after checking that the
 * owner actor, the battle controller and a started, unfinished battle all exist. The blast damages
 * every living, active tribesman near the pig. It then spawns a pooled explosion with sound, pops
 * this behaviour and removes the pig. A pig that dies first gets the same explosion, pop and
 * removal but deals no damage. CreateExplosionFX reads the owner actor from the brain, so it
 * relies on the owner-actor check at the top of OnUpdate.
 */
using UnityEngine;
using System.Collections.Generic;

//------------------------------------------------------------------------
// Burning pig enemy AI behave that handles attacks
//------------------------------------------------------------------------

public class BehaveAttackBurningPig : BehaveBase
{
	/// <summary>
	/// Squared blast radius, compared with squared distance so no square root is needed; it equals
	/// a radius of about 8.66 units. A tribesman offset by (6, 0, 6) has 72 and is hit, while one
	/// at (6, 0, 7) has 85 and is not.
	/// </summary>
	public const float AOE_RADIUS_SQR = 75f;

    public const string PIG_DEATH_PREFAB = "PigDeath";

	//------------------------------------------------------------------------
	
	public BehaveAttackBurningPig() :
	base()
	{
		_behave = (int)eBehaviourProject.WELRALIA_ATTACK_BURNING_PIG;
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
			return; // just do nothing...
		}
		
		if (_pOwnerBrain._pOwnerActor._pIsAlive == false || castActor._pIsDying)
		{
            // A dying pig still explodes but skips the area damage, then leaves the brain and the
            // scene in the same order as a successful blast.
            CreateExplosionFX();            // create a nice looking explosion
			_pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_BURNING_PIG, eBType.ATTACK);		
			castActor.SilentlyRemove();
			return;
		}
					
		if (castActor._pInAttackRange == false || castActor._pTargetActor._pIsDying)
		{
			return;
		}

        // Damage nearby Tribesmen in area. 
        List<TribeActorBase> tribespeople = TribeActorBase._pTribesmen;
        int numTribespeople = tribespeople.Count;
        float boost = BattleGameplayController._pInstance._pCurrentAttackBonus;
        for (int i = 0; i < numTribespeople; ++i)
        {
            // Null, inactive, dying or dead entries in the shared tribesmen list are skipped, not
            // removed.
            if (tribespeople[i] != null && tribespeople[i].gameObject.activeInHierarchy && !tribespeople[i]._pIsDying && tribespeople[i]._pIsAlive)
            {
                // The distance includes height, while the explosion effect itself is placed at
                // ground level.
                float distSq = (tribespeople[i].transform.position - castActor.transform.position).sqrMagnitude;
                if (distSq <= AOE_RADIUS_SQR)
                {
                    // Every tribesman in the blast takes the full baseDamage plus the battle
                    // bonus, with no falloff; there is no barbarian exemption here.
                    tribespeople[i].TakeDamage(castActor.baseDamage + boost, tribespeople[i].transform.position, tribespeople[i].transform.forward, castActor._pIdActor);
                    if (ChallengeManager._pInstance != null)
                    {
                        // Called once for each tribesman hit, whether or not the hit kills.
                        ChallengeManager._pInstance.OnEnemyDefeatedByPig();
                    }
                }
            }
        }

        CreateExplosionFX();            // create a nice looking explosion
        _pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_BURNING_PIG, eBType.ATTACK);
        castActor.SilentlyRemove();
    }

    private void CreateExplosionFX()
    {
        ActorBaseProject castActor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
        GameObject explosion = PrepopulatedObjectPool.Instance.getObject(PIG_DEATH_PREFAB);
        Vector3 pos = castActor.transform.position;
        // The effect is flattened to y = 0 regardless of the pig's height.
        pos.y = 0f;
        explosion.transform.position = pos;
        explosion.transform.rotation = castActor.transform.rotation;

        if (SFXTriggerManager.Instance != null)
        {
            SFXTriggerManager.Instance.Fire("BurningPigExplode", explosion);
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
