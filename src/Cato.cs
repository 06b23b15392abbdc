/*
 * Makes this soldier kind register itself with the battle controller and draw a 1.2-unit floor
 * circle on initialise. It switches between melee and blocker behaviour pairs and recolours the
 * circle orange for attack or blue for defence. It reports damage and death to both the controller
 * and the HUD.
 */
using UnityEngine;

public class Cato : Soldier
{
	public Cato()
	{
	}

	public override void Initialise()
	{
		base.Initialise();
		BattleGameplayController._pInstance._pCatoRef = this;
		this._actorType = ActorBaseProject.EActorType.CATO;
		this.GenerateCircle(1.2f);
		this._pLineRenderer.SetColors(this._defendColor, this._defendColor);
	}

	public void SwitchToMeleeBehaviour()
	{
		// The pops use the current defaults before these are replaced, so the brain drops the old
		// behaviours and not the new ones. A soldier still joining a formation is reported as
		// stuck.
		this._pBrain.PopBehaviour((int)this.defaultMoveBehaviour, eBType.MOVE);
		this._pBrain.PopBehaviour((int)this.defaultAttackBehaviour, eBType.ATTACK);
		this.defaultAttackBehaviour = eBehaviourProject.WELRALIA_ATTACK_MELEE;
		this.defaultMoveBehaviour = eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE;
		if (this._pIsJoiningFormation)
		{
			BattleGameplayController._pInstance.OnFormationJoinerStuck(this);
		}
		this._pLineRenderer.SetColors(this._attackColor, this._attackColor);
	}

	public void SwitchToBlockerBehaviour()
	{
		this._pBrain.PopBehaviour((int)this.defaultMoveBehaviour, eBType.MOVE);
		this._pBrain.PopBehaviour((int)this.defaultAttackBehaviour, eBType.ATTACK);
		this.defaultAttackBehaviour = eBehaviourProject.WELRALIA_ATTACK_BLOCKER;
		this.defaultMoveBehaviour = eBehaviourProject.WELRALIA_MOVE_BLOCKER;
		if (this._pIsJoiningFormation)
		{
			BattleGameplayController._pInstance.OnFormationJoinerStuck(this);
		}
		this._pLineRenderer.SetColors(this._defendColor, this._defendColor);
	}

	public override void TakeDamage(float amount, Vector3 pos, Vector3 normal, int damagerActorId, bool quiet, int damageType)
	{
		bool blocked = false;
		// In the tutorial, hits are ignored once health is at or below a quarter. Health is judged
		// before the hit, so at 30 of 100 a hit of 40 still lands in full.
		if (InGameTutorial._pInstance != null && this._pHealthNormalised <= 0.25f)
		{
			blocked = true;
		}
		if (!blocked)
		{
			base.TakeDamage(amount, pos, normal, damagerActorId, quiet, damageType);
		}
		BattleModeHUD._pInstance.OnCatoTakeDamage();
	}

	protected override void InflictDeathBlow()
	{
		BattleGameplayController._pInstance.OnCatoDeath();
		BattleModeHUD._pInstance.OnCatoDeath();
		base.InflictDeathBlow();
	}

	private Color32 _attackColor = new Color32(214, 99, 0, byte.MaxValue);

	private Color32 _defendColor = new Color32(0, 135, 190, byte.MaxValue);
}
