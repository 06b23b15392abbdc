/*
 * Runs an attack behaviour for its owning actor each frame. It does nothing until the owner, the
 * battle controller and started gameplay all exist. After gameplay finishes it only clears the
 * melee animator flag. When the actor dies or starts dying it also pops itself from the brain's
 * attack slot. Otherwise, the first time the actor reaches its spawn location, it raises the staff
 * and heals player units.
 */
using UnityEngine;

public class BehaveAttackAquiliferWelralia : BehaveBase
{
    protected override bool _pShouldUpdate { get { return base._pShouldUpdate; } }

    public BehaveAttackAquiliferWelralia() : base()
    {
        _behave = (int)eBehaviourProject.WELRALIA_ATTACK_AQUILIFER;
    }

    const float DELAY_BETWEEN_ATTACKS = 0.5f;

    float _nextAttackTimer;
    bool _startedHoldingStaffUp;

    public override void InitialiseData()
    {
        // Only the staff flag is reset, so the raise and the heal can fire again after
        // re-initialisation; _nextAttackTimer keeps whatever value it had.
        _startedHoldingStaffUp = false;
    }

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

        if (!BattleGameplayController._pInstance._pGameplayStarted)
        {
            return;
        }

        ActorBaseProject actor = (ActorBaseProject)_pOwnerBrain._pOwnerActor;
        if (BattleGameplayController._pInstance._pGameplayFinished)
        {
            actor._pAnimator.SetBool("IsMelee", false);
            return;
        }

        // Both flags are tested so the behaviour leaves as soon as dying begins, not only once the
        // actor is fully dead.
        if (!_pOwnerBrain._pOwnerActor._pIsAlive || actor._pIsDying)
        {
            actor._pAnimator.SetBool("IsMelee", false);
            _pOwnerBrain.PopBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_AQUILIFER, eBType.ATTACK);
            return;
        }

        // The flag limits the raise and HealPlayerUnits to one run per initialisation instead of
        // every frame spent at the spawn location.
        if (actor._pHasReachedSpawnLocation && !_startedHoldingStaffUp)
        {
            actor._pAnimator.SetBool("IsRaisingStaff", true);
            _startedHoldingStaffUp = true;
            BattleGameplayController._pInstance.HealPlayerUnits();
        }

        // The timer cycles: from 0 it is set to 0.5, then it loses the frame time each frame until
        // it reaches zero or below and is set to 0.5 again.
        if (_nextAttackTimer <= 0f)
        {
            _nextAttackTimer = DELAY_BETWEEN_ATTACKS;
        }
        else
        {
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
