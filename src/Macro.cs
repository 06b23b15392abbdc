/*
 * Adds a unit to Soldier that registers itself as the battle controller's macro reference. It
 * draws a circle in the defend colour and switches its default move and attack behaviours between
 * melee and blocker sets, recolouring the circle to match. During a tutorial it ignores hits once
 * health is at or below a quarter. The HUD hears of every hit and of its death.
 */
using UnityEngine;

public class Macro : Soldier {

	private Color32 _attackColor = new Color32(214, 99, 0, 255);
	private Color32 _defendColor = new Color32(0, 135, 190, 255);

	public override void Initialise()
	{
		base.Initialise();
		BattleGameplayController._pInstance._pMacroRef = this;
		_actorType = EActorType.MACRO;

		GenerateCircle(1.2f);
		_pLineRenderer.SetColors(_defendColor, _defendColor);
	}

	public void SwitchToMeleeBehaviour() 
	{
		// The old defaults must be popped before they are reassigned, since the pop uses the
		// current enum values.
		_pBrain.PopBehaviour((int)defaultMoveBehaviour, eBType.MOVE);
		_pBrain.PopBehaviour((int)defaultAttackBehaviour, eBType.ATTACK);

		defaultAttackBehaviour = eBehaviourProject.WELRALIA_ATTACK_MELEE;
		defaultMoveBehaviour = eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE;

		// A unit still joining a formation when its behaviours change is reported to the
		// controller as stuck.
		if(_pIsJoiningFormation)
		{
			BattleGameplayController._pInstance.OnFormationJoinerStuck(this);
		}

		_pLineRenderer.SetColors(_attackColor, _attackColor);
	}

	public void SwitchToBlockerBehaviour()
	{
		_pBrain.PopBehaviour((int)defaultMoveBehaviour, eBType.MOVE);
		_pBrain.PopBehaviour((int)defaultAttackBehaviour, eBType.ATTACK);

		defaultAttackBehaviour = eBehaviourProject.WELRALIA_ATTACK_BLOCKER;
		defaultMoveBehaviour = eBehaviourProject.WELRALIA_MOVE_BLOCKER;

		if(_pIsJoiningFormation)
		{
			BattleGameplayController._pInstance.OnFormationJoinerStuck(this);
		}

		_pLineRenderer.SetColors(_defendColor, _defendColor);
	}

	public void SwitchToWhirlwindBehaviour()
	{
		// Pushed on top instead of replacing the defaults, which stay as they were.
		_pBrain.PushBehaviour((int)eBehaviourProject.WELRALIA_ATTACK_WHIRLWIND_DECAP, eBType.ATTACK);
	}

	public override void TakeDamage(float amount, Vector3 pos, Vector3 normal, int damagerActorId, bool quiet, int damageType)
	{
		bool blocked = false;
		// The check uses health before the hit: at 0.2 normalised the hit is dropped, but at 0.3
		// it is applied in full, however large.
		if(InGameTutorial._pInstance != null && _pHealthNormalised <= 0.25f)
		{
			blocked = true;
		}

		if(!blocked)
		{
			base.TakeDamage(amount, pos, normal, damagerActorId, quiet, damageType);
		}
		// Called even when the hit was blocked.
		BattleModeHUD._pInstance.OnMacroTakeDamage();
	}

	protected override void InflictDeathBlow()
	{
		// The controller and HUD are told before the base death blow runs.
		BattleGameplayController._pInstance.OnMacroDeath();
		BattleModeHUD._pInstance.OnMacroDeath();
		base.InflictDeathBlow();
	}
}
