using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs that the pool and the code name: units, equipment, projectiles, effects and markers.
/// The art is missing, so each is a blank placeholder: bare objects and blank materials, and the
/// units' animator clips fire the animation events at the times a swing, shot or throw would.
/// </summary>
public static class Prefabs
{
	private static Transform _shelf;
	private static List<GameObject> _prefabs = new List<GameObject>();
	private static List<int> _amounts = new List<int>();
	private static Material[] _bodies;

	/// <summary>
	/// Gives the pool its prefabs and how many of each it keeps.
	/// </summary>
	public static void Fill(PrepopulatedObjectPool pool)
	{
		_shelf = pool.transform;
		_prefabs.Clear();
		_amounts.Clear();
		_bodies = new Material[] { Blank("Body"), Blank("BodyNoLeftArm"), Blank("BodyNoRightArm"), Blank("BodyNoHead") };

		Person(Unit<Soldier>(CombatSimulation.SOLDIER_PREFAB, 10, 3.5f));
		Person(Unit<Soldier>(CombatSimulation.ARCHER_PREFAB, 10, 3.5f)).actorType = ActorBaseProject.EActorType.ARCHER;
		Person(Unit<Soldier>(CombatSimulation.BLOCKER_PREFAB, 8, 3.5f));
		Person(Unit<Soldier>(CombatSimulation.PRAETORIAN_PREFAB, 4, 3.5f)).isPraetorian = true;
		Person(Unit<Cato>(CombatSimulation.CATO_PREFAB, 1, 3.5f));
		Person(Unit<Macro>(CombatSimulation.MACRO_PREFAB, 1, 3.5f));
		// The AQUILIFER troop's prefab name (Troops.json); a second, with the second staff, answers a heal
		// paid for while the first is still on the field.
		Person(Unit<Soldier>("Aquilifer", 2, 3.5f)).actorType = ActorBaseProject.EActorType.AQUILIFER;
		Siege(Unit<Soldier>(CombatSimulation.ONAGER_PREFAB, 2, 1.5f), ActorBaseProject.EActorType.ONAGER).AddClip("Fire", null, 0.5f, false, "Stop");
		Animator ballista = Siege(Unit<Soldier>(CombatSimulation.BALLISTA_PREFAB, 2, 1.5f), ActorBaseProject.EActorType.BALLISTA);
		ballista.AddClip("Fire", null, 0.5f, false, "Load");
		ballista.AddClip("Load", null, 1f, false, "Stop");
		Siege(Unit<Soldier>(CombatSimulation.BURNING_PIG_PREFAB, 4, 5f), ActorBaseProject.EActorType.BURNINGPIG);
		Person(Unit<Barbarian>(CombatSimulation.BARBARIAN_PREFAB, 30, 3.5f));
		Person(Unit<Barbarian>(CombatSimulation.BARBARIAN_ENGLISH_PREFAB, 10, 3.5f));
		Person(Unit<Barbarian>(CombatSimulation.DRUID_PREFAB, 10, 3.5f));
		Person(Unit<Barbarian>(CombatSimulation.BANDIT_PREFAB, 10, 3.5f));

		Item(ActorBaseProject.OBJ_SWORD, 30);
		Item(ActorBaseProject.OBJ_SHIELD, 20);
		Item(ActorBaseProject.OBJ_BOW, 45);
		Item(ActorBaseProject.OBJ_STAFF, 2);
		Item(ActorBaseProject.OBJ_SPEAR, 10);
		Item(ActorBaseProject.OBJ_SHIELD_ROUND, 10);
		Item(ActorBaseProject.OBJ_SHIELD_BARBARIAN, 60);
		Item(ActorBaseProject.OBJ_AXE, 60);

		Shot(ActorBaseProject.OBJ_SPEAR_PROJECTILE, 20, 10f);
		Shot("Arrow", 90, 10f);
		Shot("OnagerRock", 4, 4f).isAOE = true;
		// The bolt flies flat, straight ahead, hurting every enemy it passes.
		Shot("BallistaArrow", 4, 500f).continuousAOE = true;

		Effect(ActorBaseProject.BLOOD_PARTICLE_NAME, 30, 1f);
		Effect(ActorBaseProject.BALLISTA_DEATH_PREFAB, 2, 3f);
		Effect(ActorBaseProject.ONAGER_DEATH_PREFAB, 2, 3f);
		Effect(BehaveAttackBurningPig.PIG_DEATH_PREFAB, 4, 3f);
		Effect("Pointer", 5, 1f);
		Item("TargetMarker", 45);
		Item("RedHeadSeverd", 10).AddComponent<SeveredBodypart>();
		Item("LeftArmSeverd", 10).AddComponent<SeveredBodypart>();
		Item("RightArmSeverd", 10).AddComponent<SeveredBodypart>();

		// The banner drops in RallyBanner's own tween (0.25 s); its drop clip plays the impact at landing.
		GameObject banner = Item(CombatSimulation.RALLY_BANNER_PREFAB, 1);
		banner.AddComponent<LineRenderer>();
		banner.AddComponent<Animator>().AddClip("Drop", null, 0.25f, false, null).AddEvent(0.25f, "TriggerFlagImpactFX");
		SceneKit.Wire(banner.AddComponent<rallyFlagFXTrigger>());
		banner.AddComponent<RallyBanner>();

		GameObject barrage = Prefab(CombatSimulation.ARROW_BARRAGE_PREFAB, 1);
		Animator volley = barrage.AddComponent<Animator>();
		volley.AddClip("Blank", null, 1f, true, null);
		volley.AddClip("ArrowBarrage", null, 2f, false, "Blank");
		barrage.AddComponent<ArrowBarrage>();

		pool._prefabs = _prefabs.ToArray();
		pool._amounts = _amounts.ToArray();
	}

	// An inactive object kept under the pool, and how many copies the pool makes of it.
	private static GameObject Prefab(string name, int amount)
	{
		GameObject prefab = SceneKit.Node(name, _shelf);
		prefab.SetActive(false);
		_prefabs.Add(prefab);
		_amounts.Add(amount);
		return prefab;
	}

	private static Material Blank(string name)
	{
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = name;
		return material;
	}

	// A bare placeholder with a mesh: equipment, markers, severed parts.
	private static GameObject Item(string name, int amount)
	{
		GameObject item = Prefab(name, amount);
		item.AddComponent<MeshRenderer>().material = Blank(name);
		return item;
	}

	private static Projectile Shot(string name, int amount, float arcDepth)
	{
		Projectile shot = Item(name, amount).AddComponent<Projectile>();
		shot.slerpYDist = arcDepth;
		return shot;
	}

	private static void Effect(string name, int amount, float lifetime)
	{
		GameObject effect = Prefab(name, amount);
		effect.AddComponent<ParticleSystem>();
		effect.AddComponent<DelayedReturnToPool>().delayUntilReturn = lifetime;
	}

	// A unit: agent, body mesh and animator on the root with the actor, its attach, sever and sound
	// points as bare children.
	private static T Unit<T>(string name, int amount, float speed) where T : ActorBaseProject
	{
		GameObject unit = Prefab(name, amount);
		unit.AddComponent<NavMeshAgent>().speed = speed;
		unit.AddComponent<SkinnedMeshRenderer>();
		unit.AddComponent<Animator>();
		T actor = SceneKit.Wire(unit.AddComponent<T>());
		actor.normalMaterial = _bodies[0];
		actor.missingLeftArmMaterial = _bodies[1];
		actor.missingRightArmMaterial = _bodies[2];
		actor.missingHeadMaterial = _bodies[3];
		actor.attachPointSword.localPosition = new Vector3(0.4f, 1f, 0.3f);
		actor.attachPointShield.localPosition = new Vector3(-0.4f, 1f, 0.3f);
		actor.attachPointBow.localPosition = new Vector3(-0.4f, 1.3f, 0.6f);
		actor.attachPointOnagerRock.localPosition = new Vector3(0f, 2f, -1f);
		actor.headSeverMarkerPoint.localPosition = new Vector3(0f, 1.8f, 0f);
		actor.leftArmSeverMarkerPoint.localPosition = new Vector3(-0.5f, 1.4f, 0f);
		actor.rightArmSeverMarkerPoint.localPosition = new Vector3(0.5f, 1.4f, 0f);
		actor.weaponTrail.transform.parent = actor.attachPointSword;
		return actor;
	}

	// A soldier's or barbarian's clips: the first whose bool is on runs, else idle.
	private static T Person<T>(T actor) where T : ActorBaseProject
	{
		Animator animator = actor.GetComponent<Animator>();
		animator.AddClip("Idle", null, 2f, true, null);
		animator.AddClip("Death", ActorBaseProject.ANIM_PARAM_DEAD, 1.5f, false, null);
		animator.AddClip("Whirlwind", ActorBaseProject.ANIM_PARAM_SWIRL_ATTACK, 1f, true, null);
		animator.AddClip("RaiseStaff", ActorBaseProject.ANIM_PARAM_RAISE_STAFF, 2f, false, null);
		animator.AddClip("Melee", ActorBaseProject.ANIM_PARAM_MELEE, 1f, true, null).AddEvent(0.2f, "AnimEventBeginMelee").AddEvent(0.5f, "AnimEventSwordImpact");
		animator.AddClip("SpearMelee", ActorBaseProject.ANIM_PARAM_SPEAR_MELEE, 1f, true, null).AddEvent(0.2f, "AnimEventBeginMelee").AddEvent(0.5f, "AnimEventSwordImpact");
		animator.AddClip("SpearThrow", ActorBaseProject.ANIM_PARAM_SPEAR_RANGED, 1.5f, true, null).AddEvent(0.4f, "AnimEventStartThrowSpear").AddEvent(1f, "AnimEventReleaseSpear");
		animator.AddClip("Shoot", ActorBaseProject.ANIM_PARAM_RANGED, 1f, true, null).AddEvent(0.6f, "AnimEventWantFirebow");
		animator.AddClip("Run", ActorBaseProject.ANIM_PARAM_MOVING, 0.6f, true, null).AddEvent(0.1f, "AnimEventOnFootfall").AddEvent(0.4f, "AnimEventOnFootfall");
		return actor;
	}

	// A siege engine or the pig: its state is played by its attack behaviour, resting in "Stop".
	private static Animator Siege(Soldier actor, ActorBaseProject.EActorType type)
	{
		actor.actorType = type;
		Animator animator = actor.GetComponent<Animator>();
		animator.AddClip("Stop", null, 1f, true, null);
		return animator;
	}
}
