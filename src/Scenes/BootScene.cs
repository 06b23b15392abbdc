using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The boot scene: the persistent managers and facades, and the UI root with every screen.
/// </summary>
public static class BootScene
{

	// Every name the code fires: the literal ones, the UI sounds, and the troops' and enemies' sound groups.
	private static readonly string[] SOUNDS =
	{
		"ArrowBarrage", "AttackBoost", "BallistaMove", "BallistaShoot", "BurningPigExplode", "BurningPigMove",
		"CreateFormation", "Decapitate", "DefensiveBanner", "FootfallPlayer_Heavy", "FootfallPlayer_Light",
		"Footfall_Enemy", "HUDBattleFanfare", "HUDPickupDenarii", "HUDPickupFood", "HUDPickupWood", "OnagerMove",
		"OnagerShoot", "ShootBow", "SwordImpactFlesh", "SwordImpactWood", "ThrowSpear", "GUIPress", "GUIBack",
		"RomanDie", "RomanHit", "BanditDie"
	};

	public static void Build()
	{
		Facades<FacebookFacade>.Register(new FacebookFacade());
		Facades<TrackingFacade>.Register(new TrackingFacade());

		// The start-up queue runs the initialisers in the order they wake: time first, the economy,
		// the challenges before the skirmish records, the tutorial (which grants the first currencies),
		// then billing.
		Manager<TimeManager>(true);
		Manager<BuildingManager>(true);
		Manager<TroopManager>(true);
		ChallengeManager challenges = Manager<ChallengeManager>(false);
		challenges.battleInfo = new ChallengeManager.BattleInfo[]
		{
			Level(LevelScenes.LEVELS[0]._id, Goal(ChallengeManager.eChallengeType.WIN_BATTLE, 0, 0),
				Goal(ChallengeManager.eChallengeType.KEEP_BOTH_ALIVE, 0, 0), Goal(ChallengeManager.eChallengeType.DONT_LOSE_SOLDIERS, 5, 0)),
			Level(LevelScenes.LEVELS[1]._id, Goal(ChallengeManager.eChallengeType.WIN_BATTLE, 0, 0),
				Goal(ChallengeManager.eChallengeType.KILL_FRENZY, 5, 3), Goal(ChallengeManager.eChallengeType.MINIMAL_SOLDIERS_USED, 10, 0)),
			Level(LevelScenes.LEVELS[2]._id, Goal(ChallengeManager.eChallengeType.USE_SPECIFIC_NUMBER_OFFICER_ABILITIES, 2, 0),
				Goal(ChallengeManager.eChallengeType.SPEND_MINIMUM_GEMS, 10, 0), Goal(ChallengeManager.eChallengeType.USE_PREMIUM_UNIT, 0, 0))
		};
		challenges.gameObject.SetActive(true);
		Manager<SkirmishManager>(true);
		Manager<TutorialManager>(true);
		Manager<UnibillInitialiser>(true);

		Manager<DatabaseManager>(true);
		Manager<DailyRewardsManager>(true);
		Manager<ExternalMessageHandler>(true);
		Manager<TipsManager>(true);
		Manager<QuoteManager>(true);
		Icons(SceneKit.Wire(Manager<IconManager>(true)));

		SFXTriggerManager sfx = Manager<SFXTriggerManager>(true);
		// SFXTriggerManager does not keep itself across scene loads: its object is kept here.
		Object.DontDestroyOnLoad(sfx.gameObject);
		sfx._overrides = new List<string>();
		sfx._triggers = new List<SFXTriggerManager.Trigger>();
		for (int i = 0; i < SOUNDS.Length; i++)
		{
			sfx.AddTrigger()._name = SOUNDS[i];
			sfx._triggers[i]._default._clipName = SOUNDS[i];
		}

		DialogueManager dialogue = Manager<DialogueManager>(true);
		dialogue._imageTextures = new DialogueImageTexture[0];
		dialogue._dialogueChains = new DialogueChain[]
		{
			Chain(LevelScenes.LEVELS[0]._id, "Tutorial.OfficerIntro", "Tutorial.YourObjective"),
			Chain(LevelScenes.LEVELS[1]._id, "Dialogue.Level_01_0", "Dialogue.Level_01_1"),
			Chain(LevelScenes.LEVELS[2]._id, "Dialogue.Level_02_0", "Dialogue.Level_02_1"),
			Chain("TutorialEnd", "Dialogue.TutorialEnd_0", "Dialogue.TutorialEnd_1")
		};

		ScrollManager scrolls = Manager<ScrollManager>(true);
		scrolls._scrollData = new ScrollData[LevelScenes.LEVELS.Length];
		for (int i = 0; i < LevelScenes.LEVELS.Length; i++)
		{
			string key = "Scrolls." + LevelScenes.LEVELS[i]._id;
			scrolls._scrollData[i] = new ScrollData();
			scrolls._scrollData[i]._linkedMission = LevelScenes.LEVELS[i]._id;
			scrolls._scrollData[i]._localisedTitleKey = key + ".Title";
			scrolls._scrollData[i]._localisedBodyKeyOne = key + ".Body1";
			scrolls._scrollData[i]._localisedBodyKeyTwo = key + ".Body2";
			scrolls._scrollData[i]._localisedBodyKeyThree = key + ".Body3";
		}

		// The UI root: the flow on it and the UI camera, every screen under it, woken together.
		GameObject uiRoot = SceneKit.Node("UIRoot", null);
		uiRoot.SetActive(false);
		uiRoot.AddComponent<FlowFacade>();
		uiRoot.AddComponent<Camera>().orthographicSize = 1f;
		uiRoot.AddComponent<UICamera>();
		FrontEndScreens.Build(uiRoot.transform);
		FortScreens.Build(uiRoot.transform);
		BattleScreens.Build(uiRoot.transform);
		uiRoot.SetActive(true);
	}

	/// <summary>
	/// A root object of its own; when not woken, its Awake waits until the scene has set its data.
	/// </summary>
	private static T Manager<T>(bool wake) where T : Component
	{
		GameObject node = SceneKit.Node(typeof(T).Name, null);
		node.SetActive(wake);
		return node.AddComponent<T>();
	}

	private static ChallengeManager.BattleInfo Level(string id, params ChallengeManager.ChallengeInfo[] goals)
	{
		ChallengeManager.BattleInfo level = new ChallengeManager.BattleInfo();
		level.levelID = id;
		level.challengeInfo = goals;
		return level;
	}

	/// <summary>
	/// One challenge; its text key is named after its type.
	/// </summary>
	private static ChallengeManager.ChallengeInfo Goal(ChallengeManager.eChallengeType type, int param1, int param2)
	{
		ChallengeManager.ChallengeInfo goal = new ChallengeManager.ChallengeInfo();
		goal.challengeType = type;
		goal.challengeLocalisationString = "Challenges." + type;
		goal.param1 = param1;
		goal.param2 = param2;
		return goal;
	}

	private static DialogueChain Chain(string name, params string[] keys)
	{
		DialogueChain chain = new DialogueChain();
		chain._name = name;
		chain._chain = new DialogueEntry[keys.Length];
		for (int i = 0; i < keys.Length; i++)
		{
			chain._chain[i] = new DialogueEntry();
			chain._chain[i]._localisationId = keys[i];
		}
		return chain;
	}

	/// <summary>
	/// The icons as "Atlas.Sprite": resources on the HUD atlas, the rest on the units atlas.
	/// </summary>
	private static void Icons(IconManager icons)
	{
		icons._denariiIcon = "HUD.Denarii";
		icons._foodIcon = "HUD.Food";
		icons._woodIcon = "HUD.Wood";
		icons._numTroopsIcon = "HUD.Troops";
		icons._numArtilleryIcon = "HUD.Artillery";
		icons._woodBuildingIcon = "Units.Wood";
		icons._unitEnhancerBuildingIcon = "Units.UnitEnhancer";
		icons._warehouseBuildingIcon = "Units.Warehouse";
		icons._officersHouseBuildingIcon = "Units.OfficersHouse";
		icons._legionaryTroopIcon = "Units.LEGIONARY";
		icons._veliteTroopIcon = "Units.VELITES";
		icons._auxiliaryTroopIcon = "Units.AUXILIARY";
		icons._pilumThrowerTroopIcon = "Units.PILUM_THROWER";
		icons._ballistaTroopIcon = "Units.BALLISTA";
		icons._onagerTroopIcon = "Units.ONAGER";
		icons._burningPigsTroopIcon = "Units.BURNING_PIGS";
		icons._praetorianTroopIcon = "Units.PRAETORIAN";
		icons._macroSpecialAbility_2 = "HUD.MacroSpecial2";
		icons._macroSpecialAbility_3 = "HUD.MacroSpecial3";
		icons._catoSpecialAbility_1 = "HUD.CatoSpecial1";
		icons._catoSpecialAbility_2 = "HUD.CatoSpecial2";
		icons._catoSpecialAbility_3 = "HUD.CatoSpecial3";
	}
}
