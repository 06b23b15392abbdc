/*
 * Tests battle units by running the game frame by frame. Most tests first build a small battle
 * world with BuildBattle. They then spawn units through CreateActor or
 * CombatSimulation.PlaceNewTroop and step time with Frames or Engine.RunFrame. Each test checks
 * health, the alive and dying flags, reuse through the pool, or the stacks of behaviours kept by
 * the actor's brain, which is read from a private field by reflection. The last test needs no
 * world: ProbeBrain and ProbeBehave log every lifecycle call the brain makes, which shows the
 * order of init, pause, update, late, unpause and shutdown.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Battle units through the game's own spawn calls, pool (filled with the game's prefabs), brain and
/// behaviours, in the smallest battle world they run in.
/// </summary>
public class BattleUnitTests : GameTest
{
	/// <summary>
	/// These are kept as ints because the brain reports the current behaviour of each type as an
	/// int id, and the asserts compare against that.
	/// </summary>
	private const int MELEE = (int)eBehaviourProject.WELRALIA_ATTACK_MELEE;
	private const int WHIRLWIND = (int)eBehaviourProject.WELRALIA_ATTACK_WHIRLWIND_DECAP;

	// Records each call the brain makes, and pops itself on update when told to.
	private class ProbeBehave : BehaveBase
	{
		public List<string> _log;
		public bool _popSelf;

		/// <summary>
		/// The suffix would show that InitialiseData ran before the brain was attached. The last
		/// test expects a plain "1.init", so the brain is already set when a behaviour is
		/// initialised.
		/// </summary>
		public override void InitialiseData() { _log.Add(_behave + ".init" + (_pOwnerBrain != null ? "" : " without brain")); }
		protected override void OnUpdate()
		{
			_log.Add(_behave + ".update");
			if (_popSelf)
			{
				// This always pops from the MOVE stack, the only stack the last test pushes probes
				// onto. It pops its own id, so the probe is shut down during its own update.
				_pOwnerBrain.PopBehaviour(_behave, eBType.MOVE);
			}
		}
		protected override void OnFixedUpdate() { }
		protected override void OnLateUpdate() { _log.Add(_behave + ".late"); }
		protected override void OnShutdown() { _log.Add(_behave + ".shutdown"); }
		protected override void OnPause() { _log.Add(_behave + ".pause"); }
		protected override void OnUnPause() { _log.Add(_behave + ".unpause"); }
		public override void OnDrawGizmos() { }
	}

	private class ProbeBrain : BrainActorBase
	{
		/// <summary>
		/// Every probe this brain creates shares this list, so one list shows the order of calls
		/// across all behaviours.
		/// </summary>
		public List<string> _log = new List<string>();

		public ProbeBrain(ActorBase owner) : base(owner) { }

		public override void CreateBehaviour(int behaviour, ref BehaveBase newBehaviour)
		{
			// Ids of 10 or more leave newBehaviour untouched, which the last test uses to show
			// that pushing such an id changes nothing. Id 3 makes a probe that pops itself.
			if (behaviour < 10)
			{
				ProbeBehave probe = new ProbeBehave();
				probe._log = _log;
				probe._popSelf = behaviour == 3;
				newBehaviour = probe;
			}
		}
	}

	private static BrainActorBase Brain(ActorBase actor)
	{
		// Reads the private _brain field of ActorBase. If that field is renamed, GetField gives
		// null and this call throws NullReferenceException.
		return (BrainActorBase)typeof(ActorBase).GetField("_brain", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(actor);
	}

	private static TroopData Troop(string name, int hitPoints, int attack)
	{
		// Only the name, prefab name, hit points and attack are set; every other combat stat keeps
		// its default.
		TroopData data = new TroopData();
		data._name = name;
		data._prefabName = name;
		data._combatStats = new TroopData.CombatStats();
		data._combatStats._hitPoints = hitPoints;
		data._combatStats._attack = attack;
		return data;
	}

	private static void BuildBattle()
	{
		SkirmishManager skirmish = Make<SkirmishManager>("Skirmish");
		InitialisationFacade.Instance.removeFromQueue(skirmish);
		GridManager grid = Make<GridManager>("Grid");
		grid.topLeft = new GameObject("TopLeft").transform;
		grid.bottomRight = new GameObject("BottomRight").transform;
		// The grid spans x from -10 to 10 and z from 4 to -4 between these two corner markers.
		grid.topLeft.position = new Vector3(-10f, 0f, 4f);
		grid.bottomRight.position = new Vector3(10f, 0f, -4f);
		grid._numColoums = 11;
		BattleGameplayController battle = Make<BattleGameplayController>("Battle");
		battle.gridManagerRef = grid;
		battle.offscreenPlayerSpawnPoint = new GameObject("Offscreen").transform;
		// The first test finds a soldier created at (-4, 0, 0) standing here at (-10, 0, 0) right
		// after spawning.
		battle.offscreenPlayerSpawnPoint.position = new Vector3(-10f, 0f, 0f);
		Make<CombatSimulation>("Combat");
		// Only its kill-cam hook is reached; its Update would need the flow.
		Make<CameraManager>("Camera").enabled = false;
		Make<splatManager>("Splats");
		// Units wait for a shown HUD; the HUD itself is not under test here.
		GameObject hud = new GameObject("HUD");
		hud.SetActive(false);
		// Puts the component into BattleModeHUD's private static _instance by reflection, so the
		// game finds this HUD even though its object stays inactive.
		typeof(BattleModeHUD).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, hud.AddComponent<BattleModeHUD>());

		GameObject poolObj = new GameObject("Pool");
		// The pool's object stays inactive while Prefabs.Fill stocks it and is switched on only
		// afterwards, so the pool starts up with its prefabs already in place.
		poolObj.SetActive(false);
		Prefabs.Fill(poolObj.AddComponent<PrepopulatedObjectPool>());
		poolObj.SetActive(true);
		Frames(1);
		// This is set only after one frame has run, so the new components have started before
		// gameplay counts as begun.
		battle._pGameplayStarted = true;
	}

	private static Soldier SpawnSoldier(TroopData data)
	{
		// Every soldier spawned here faces +x and starts with the melee attack and melee-range
		// move behaviours. Once an earlier soldier has died and gone back to the pool, the pool
		// hands back that same Soldier.
		return (Soldier)Soldier.CreateActor("Soldier", new Vector3(-4f, 0f, 0f), Quaternion.LookRotation(Vector3.right), eBehaviourProject.WELRALIA_ATTACK_MELEE, eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE, data);
	}

	[Fact]
	public void UnitsCloseInStrikeThroughTheirAnimationAndTheLoserDiesBackIntoThePool()
	{
		BuildBattle();
		Soldier soldier = SpawnSoldier(Troop("LEGIONARY", 30, 5));
		// The barbarian (1000 hit points, attack 20) outclasses the soldier (30 and 5), so the
		// soldier is the one expected to die.
		Barbarian barbarian = (Barbarian)Barbarian.CreateActor("Barbarian", new Vector3(6f, 0f, 0f), Quaternion.LookRotation(-Vector3.right), eBehaviourProject.WELRALIA_ATTACK_MELEE, eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE, Troop("BARBARIAN", 1000, 20), false);
		Assert.Equal(30f, soldier._pHealth);
		Assert.Equal(new Vector3(-10f, 0f, 0f), soldier.transform.position);

		// Tracks the smallest squared gap seen, which is compared with MELEE_RANGE_SQR so no
		// square root is needed. The loop ends when the soldier starts dying, or after at most 600
		// frames.
		float closest = float.MaxValue;
		for (int i = 0; i < 20 * 30 && !soldier._pIsDying; i++)
		{
			Engine.RunFrame();
			float gap = (barbarian.transform.position - soldier.transform.position).sqrMagnitude;
			closest = gap < closest ? gap : closest;
		}

		Assert.True(closest < ActorBaseProject.MELEE_RANGE_SQR);
		// Damage is dealt only on the swing's impact event: both sides struck.
		Assert.True(barbarian._pHealth < 1000f && soldier._pHealth < 30f);
		// A dying unit still counts as alive until its death has played out.
		Assert.True(soldier._pIsDying && soldier._pIsAlive);
		// A head or an arm flies off as it falls.
		Assert.Contains(Engine.FindAll<SeveredBodypart>(), part => part.gameObject.activeInHierarchy);

		// 152 more frames let the death finish. The soldier is then switched off and back in the
		// pool, which getObject proves by handing out its very object.
		Frames(5 * 30 + 2);
		Assert.False(soldier.gameObject.activeInHierarchy);
		Assert.False(soldier._pIsAlive);
		Assert.True(barbarian._pIsAlive && !barbarian._pIsDying);
		Assert.Same(soldier.gameObject, PrepopulatedObjectPool.Instance.getObject("Soldier"));
	}

	// Each special unit, placed as a tap on the field places it, strikes a harmless enemy
	// that holds its ground 14 units ahead; the pig blows itself up doing so.
	[Fact]
	public void ArchersPilumThrowersSiegeEnginesThePigAndThePraetorianEachStrike()
	{
		BuildBattle();
		// Starting the TroopManager loads the game's troop data, whose prefab names and default
		// behaviours are used to place each kind below.
		Make<TroopManager>("Troops").startInitialising();
		string[] kinds = { "VELITES", "PILUM_THROWER", "BALLISTA", "ONAGER", "BURNING_PIGS", "PRAETORIAN" };
		for (int i = 0; i < kinds.Length; i++)
		{
			TroopData data = TroopManager.Instance.getTroop(kinds[i]);
			ActorBaseProject unit = (ActorBaseProject)CombatSimulation.Instance.PlaceNewTroop(new Vector3(-6f, 0f, 0f), data._prefabName, data._combatStats.defaultAttackBehaviour, data._combatStats.defaultMoveBehaviour, data);
			Barbarian enemy = (Barbarian)Barbarian.CreateActor("Barbarian", new Vector3(8f, 0f, 0f), Quaternion.LookRotation(-Vector3.right), eBehaviourProject.WELRALIA_ATTACK_BLOCKER, eBehaviourProject.WELRALIA_MOVE_BLOCKER, Troop("BARBARIAN", 100000, 0), false);
			// Runs for at most 750 frames and stops at the first damage the enemy takes.
			for (int frame = 0; frame < 25 * 30 && enemy._pHealth == 100000f; frame++)
			{
				Engine.RunFrame();
			}
			Assert.True(enemy._pHealth < 100000f, kinds[i] + " never struck");
			// Passes only when the unit is alive for every kind except BURNING_PIGS, which must be
			// dead.
			Assert.Equal(kinds[i] != "BURNING_PIGS", unit._pIsAlive);
			if (unit._pIsAlive)
			{
				// Both units are removed before the next kind, so no unit from one round fights in
				// the next.
				unit.SilentlyRemove();
			}
			enemy.SilentlyRemove();
		}
	}

	// A praetorian's strikes count toward its challenge only when they fell the enemy: three
	// strikes on an enemy still standing meet no goal of one kill.
	[Fact]
	public void APraetoriansStrikesThatFellNoEnemyMeetNoPraetorianGoal()
	{
		BuildBattle();
		Make<TroopManager>("Troops").startInitialising();
		GameObject holder = new GameObject("Challenges");
		// The manager's object stays inactive until battleInfo is filled in, so the manager starts
		// with the level and its goals already set.
		holder.SetActive(false);
		ChallengeManager challenges = holder.AddComponent<ChallengeManager>();
		ChallengeManager.ChallengeInfo goal = new ChallengeManager.ChallengeInfo();
		goal.challengeType = ChallengeManager.eChallengeType.DEFEAT_ENEMY_WITH_PRAETORIAN;
		goal.param1 = 1;
		ChallengeManager.BattleInfo level = new ChallengeManager.BattleInfo();
		level.levelID = "Level_01";
		// All three challenges of the level are this one-kill praetorian goal.
		level.challengeInfo = new ChallengeManager.ChallengeInfo[] { goal, goal, goal };
		challenges.battleInfo = new ChallengeManager.BattleInfo[] { level };
		holder.SetActive(true);
		challenges.BeginChallenge();

		TroopData data = TroopManager.Instance.getTroop("PRAETORIAN");
		CombatSimulation.Instance.PlaceNewTroop(new Vector3(-6f, 0f, 0f), data._prefabName, data._combatStats.defaultAttackBehaviour, data._combatStats.defaultMoveBehaviour, data);
		Barbarian enemy = (Barbarian)Barbarian.CreateActor("Barbarian", new Vector3(8f, 0f, 0f), Quaternion.LookRotation(-Vector3.right), eBehaviourProject.WELRALIA_ATTACK_BLOCKER, eBehaviourProject.WELRALIA_MOVE_BLOCKER, Troop("BARBARIAN", 100000, 0), false);
		// Stops once three strikes have landed. With an attack of 10, for example, the loop ends
		// when health falls to 99970.
		for (int frame = 0; frame < 25 * 30 && enemy._pHealth > 100000 - 3 * data._combatStats._attack; frame++)
		{
			Engine.RunFrame();
		}

		// Exactly three strikes, each dealing the praetorian's attack, leave the 100000-point
		// enemy far from falling.
		Assert.Equal(100000 - 3 * data._combatStats._attack, enemy._pHealth);
		challenges.EndChallenge(true);
		Assert.False(goal._pHasCompleted);
	}

	[Fact]
	public void AUnitTakenAgainFromThePoolStartsAFreshLife()
	{
		BuildBattle();
		Soldier first = SpawnSoldier(Troop("LEGIONARY", 30, 5));
		Frames(30);
		// 100 damage is more than its 30 hit points, so this one blow kills it.
		first.TakeDamage(100f, first.transform.position, first.transform.forward, 0);
		// Dying pushes the death behaviour onto the MISC stack and leaves the melee attack on top
		// of the ATTACK stack.
		Assert.Equal(MELEE, Brain(first).GetCurrentBehaviourFromType(eBType.ATTACK));
		Assert.Equal((int)eBehaviourProject.WELRALIA_MISC_DEATH, Brain(first).GetCurrentBehaviourFromType(eBType.MISC));
		Frames(5 * 30 + 2);
		Assert.False(first.gameObject.activeInHierarchy);

		// The pool gives back the dead soldier's object, now with 50 hit points. Every check below
		// is therefore about state from the first life being reset.
		Soldier second = SpawnSoldier(Troop("LEGIONARY", 50, 5));
		Assert.Same(first, second);
		Assert.True(second._pIsAlive && !second._pIsDying);
		Assert.Equal(50f, second._pHealth);
		Assert.Equal(BrainActorBase.NO_BEHAVIOUR, Brain(second).GetCurrentBehaviourFromType(eBType.MISC));
		Frames(6 * 30);
		Assert.True(second.gameObject.activeInHierarchy && second._pIsAlive);
		// After 180 frames the reused soldier is still active and has its default melee-range move
		// behaviour on top.
		Assert.Equal((int)eBehaviourProject.WELRALIA_MOVE_MELEE_RANGE, Brain(second).GetCurrentBehaviourFromType(eBType.MOVE));
	}

	[Fact]
	public void TheDefaultBehaviourIsPushedOnceAndAgainWhenGoneButNotOverTheWhirlwind()
	{
		BuildBattle();
		Soldier soldier = SpawnSoldier(Troop("LEGIONARY", 30, 5));
		Frames(10);
		BrainActorBase brain = Brain(soldier);
		Assert.Equal(MELEE, brain.GetCurrentBehaviourFromType(eBType.ATTACK));
		brain.PopBehaviour(MELEE, eBType.ATTACK);
		// Ten frames pushed it only once, so nothing is left underneath.
		Assert.Equal(BrainActorBase.NO_BEHAVIOUR, brain.GetCurrentBehaviourFromType(eBType.ATTACK));
		Frames(1);
		// One frame with the ATTACK stack empty is enough for the default to be pushed again.
		Assert.Equal(MELEE, brain.GetCurrentBehaviourFromType(eBType.ATTACK));

		// The whirlwind covers the melee attack. Two frames later it is still on top, so the
		// default is not pushed over it.
		brain.PushBehaviour(WHIRLWIND, eBType.ATTACK, false);
		Frames(2);
		Assert.Equal(WHIRLWIND, brain.GetCurrentBehaviourFromType(eBType.ATTACK));
		brain.PopBehaviour(WHIRLWIND, eBType.ATTACK);
		Assert.Equal(MELEE, brain.GetCurrentBehaviourFromType(eBType.ATTACK));
	}

	[Fact]
	public void TheBrainRunsTheTopsPausesWhatItCoversAndPopsFromAnywhere()
	{
		GameObject owner = new GameObject("Owner");
		owner.SetActive(false);
		// The owner's object is inactive, so only the calls made here drive the brain.
		ProbeBrain brain = new ProbeBrain(owner.AddComponent<Soldier>());
		List<string> log = brain._log;

		brain.PushBehaviour(1, eBType.MOVE);
		brain.PushBehaviour(2, eBType.MOVE);
		brain.UpdateBehaviours();
		// Pushing initialises the new behaviour and then pauses the one it covers. An update runs
		// update and late only on the top behaviour.
		Assert.Equal(new string[] { "1.init", "2.init", "1.pause", "2.update", "2.late" }, log.ToArray());

		log.Clear();
		brain.PushBehaviour(3, eBType.MOVE);
		// Popping 2 from under 3 shuts it down without touching the top.
		brain.PopBehaviour(2, eBType.MOVE);
		Assert.Equal(3, brain.GetCurrentBehaviourFromType(eBType.MOVE));
		// 3 pops itself during its update; 1 is uncovered.
		brain.UpdateBehaviours();
		// 1 was paused when 2 covered it. It is unpaused only when 3, the last behaviour over it,
		// pops.
		Assert.Equal(new string[] { "3.init", "2.pause", "2.shutdown", "3.update", "3.shutdown", "1.unpause", "1.late" }, log.ToArray());
		Assert.Equal(1, brain.GetCurrentBehaviourFromType(eBType.MOVE));

		log.Clear();
		// 42 creates no behaviour and 7 is not on the stack, so neither call changes the stack or
		// the log.
		brain.PushBehaviour(42, eBType.MOVE);
		brain.PopBehaviour(7, eBType.MOVE);
		Assert.Equal(1, brain.GetCurrentBehaviourFromType(eBType.MOVE));
		// Clearing shuts down whatever is left, which here is only 1.
		brain.ClearBehaviours();
		Assert.Equal(new string[] { "1.shutdown" }, log.ToArray());
		Assert.Equal(BrainActorBase.NO_BEHAVIOUR, brain.GetCurrentBehaviourFromType(eBType.MOVE));
	}
}
