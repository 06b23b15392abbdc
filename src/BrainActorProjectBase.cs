/// <summary>
/// Resolves the project's Welralia behaviours for a brain owned by an ActorBaseProject.
/// GetBehaviourEnumFromNameString maps a name string to its eBehaviourProject value cast to int.
/// CreateBehaviour maps that int to a new behaviour object written through the ref parameter. Both
/// defer to the base brain for any value they don't list, so base names and ids still resolve. The
/// constructor keeps the owner in the base and also in a typed field, so _pOwnerActor gives the
/// project type without a cast. A new behaviour needs a case in both switches.
/// </summary>
public class BrainActorProjectBase : BrainActorBase
{
	private ActorBaseProject _ownerActor = null;
	public ActorBaseProject _pOwnerActor { get { return _ownerActor; } }

	public BrainActorProjectBase(ActorBaseProject actorOwner) : base(actorOwner)
	{
		_ownerActor = actorOwner;
	}

	public override int GetBehaviourEnumFromNameString(string name)
	{
		switch (name)
		{
			case "WELRALIA_ATTACK_MELEE":
				return (int)eBehaviourProject.WELRALIA_ATTACK_MELEE;
			case "WELRALIA_ATTACK_RANGED":
				return (int)eBehaviourProject.WELRALIA_ATTACK_RANGED;
			case "WELRALIA_ATTACK_BLOCKER":
				return (int)eBehaviourProject.WELRALIA_ATTACK_BLOCKER;
			case "WELRALIA_MOVE_MELEE_RANGE":
				return (int)eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE;
			case "WELRALIA_MOVE_BLOCKER":
				return (int)eBehaviourProject.WELRALIA_MOVE_BLOCKER;
			case "WELRALIA_MISC_DEATH":
				return (int)eBehaviourProject.WELRALIA_MISC_DEATH;
			case "WELRALIA_ATTACK_WHIRLWIND_DECAP":
				return (int)eBehaviourProject.WELRALIA_ATTACK_WHIRLWIND_DECAP;
			case "WELRALIA_ATTACK_AQUILIFER":
				return (int)eBehaviourProject.WELRALIA_ATTACK_AQUILIFER;
			case "WELRALIA_MOVE_AQUILIFER":
				return (int)eBehaviourProject.WELRALIA_MOVE_AQUILIFER;
			case "WELRALIA_ATTACK_SPEAR_THROWER":
				return (int)eBehaviourProject.WELRALIA_ATTACK_SPEAR_THROWER;
			case "WELRALIA_MOVE_SPEAR_THROWER":
				return (int)eBehaviourProject.WELRALIA_MOVE_SPEAR_THROWER;
			case "WELRALIA_MOVE_BURNING_PIG":
				return (int)eBehaviourProject.WELRALIA_MOVE_BURNING_PIG;
			case "WELRALIA_ATTACK_BURNING_PIG":
				return (int)eBehaviourProject.WELRALIA_ATTACK_BURNING_PIG;
			case "WELRALIA_MOVE_ONAGER":
				return (int)eBehaviourProject.WELRALIA_MOVE_ONAGER;
			case "WELRALIA_ATTACK_ONAGER":
				return (int)eBehaviourProject.WELRALIA_ATTACK_ONAGER;
		}
		return base.GetBehaviourEnumFromNameString(name);
	}

	public override void CreateBehaviour(int behaviour, ref BehaveBase newBehaviour)
	{
		switch (behaviour)
		{
			case (int)eBehaviourProject.WELRALIA_ATTACK_MELEE:
				newBehaviour = new BehaveAttackMeleeWelralia();
				break;
			case (int)eBehaviourProject.WELRALIA_ATTACK_RANGED:
				newBehaviour = new BehaveAttackRangedWelralia();
				break;
			case (int)eBehaviourProject.WELRALIA_ATTACK_BLOCKER:
				newBehaviour = new BehaveAttackBlockerWelralia();
				break;
			case (int)eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE:
				// Melee-range movement uses the shared class, not a Welralia-specific one.
				newBehaviour = new BehaveMoveMeleeRange();
				break;
			case (int)eBehaviourProject.WELRALIA_MOVE_BLOCKER:
				newBehaviour = new BehaveMoveBlockerWelralia();
				break;
			case (int)eBehaviourProject.WELRALIA_MISC_DEATH:
				newBehaviour = new BehaveMiscDeathWelralia();
				break;
			case (int)eBehaviourProject.WELRALIA_ATTACK_WHIRLWIND_DECAP:
				newBehaviour = new BehaveAttackWhirlwindDecap();
				break;
			case (int)eBehaviourProject.WELRALIA_ATTACK_AQUILIFER:
				newBehaviour = new BehaveAttackAquiliferWelralia();
				break;
			case (int)eBehaviourProject.WELRALIA_MOVE_AQUILIFER:
				newBehaviour = new BehaveMoveAquiliferWelralia();
				break;
			case (int)eBehaviourProject.WELRALIA_ATTACK_SPEAR_THROWER:
				newBehaviour = new BehaveAttackSpearThrowerWelralia();
				break;
			case (int)eBehaviourProject.WELRALIA_MOVE_SPEAR_THROWER:
				newBehaviour = new BehaveMoveSpearThrower();
				break;
			case (int)eBehaviourProject.WELRALIA_MOVE_BURNING_PIG:
				newBehaviour = new BehaveMoveBurningPig();
				break;
			case (int)eBehaviourProject.WELRALIA_ATTACK_BURNING_PIG:
				newBehaviour = new BehaveAttackBurningPig();
				break;
			case (int)eBehaviourProject.WELRALIA_MOVE_ONAGER:
				newBehaviour = new BehaveMoveOnager();
				break;
			case (int)eBehaviourProject.WELRALIA_ATTACK_ONAGER:
				newBehaviour = new BehaveAttackOnager();
				break;
			default:
				base.CreateBehaviour(behaviour, ref newBehaviour);
				break;
		}
	}
}
