/*
 * Builds the battle's UI screens under the UI root. Build calls one builder per screen; each
 * builder makes a node named as the flow finds it, adds the screen component, creates the child
 * widgets the screen's fields point to, and binds buttons to method names on the screen.
 * STOCK_TROOPS is computed once and shared by the troop-stock bar and both results screens.
 * LevelScenes.LEVELS feeds the enemy heads and the level rows.
 */
using UnityEngine;

/// <summary>
/// The battle's screens under the UI root, each named as the flow names it, with the widgets its
/// fields need and its buttons bound.
/// </summary>
public static class BattleScreens
{
	// The troops the stock buttons show, in the order TroopManager.getAllTroopNames(true) gives them
	// (each button is named after its troop), and with the aquilifer every troop that can fall in
	// battle, as the results screens find them.
	private static readonly string[] STOCK_TROOPS = FortScreens.TrainableTroops();
	/// <summary>
	/// Abilities binds button i to name i, so each array's order is the order of a commander's
	/// three ability buttons.
	/// </summary>
	private static readonly string[] CATO_ABILITIES = new string[] { "HealFriendlyTroopsButton", "PlaceRallyBannerButton", "FireArrowBarrageButton" };
	private static readonly string[] MACRO_ABILITIES = new string[] { "HoldTheLineButton", "IncreaseATKButton", "DecapitateButton" };

	public static void Build(Transform uiRoot)
	{
		BuildObjectives(uiRoot);
		BuildDialogue(uiRoot);
		BuildHud(uiRoot);
		BuildWaves(uiRoot);
		BuildTroopStock(uiRoot);
		BuildPause(uiRoot);
		BuildResults(uiRoot);
		BuildSkirmishResults(uiRoot);
		BuildLevelSelect(uiRoot);
		BuildWaveComplete(uiRoot);
	}

	private static void BuildObjectives(Transform uiRoot)
	{
		BattleObjectives objectives = SceneKit.Add<BattleObjectives>("BattleObjectives", uiRoot);
		// Three labels and sprites each, matching the three challenges every level gets in
		// BootScene.
		objectives.labelObjectives = SceneKit.Many<UILabel>("labelObjectives", objectives.transform, 3);
		objectives._objectivesSprites = SceneKit.Many<UISprite>("_objectivesSprites", objectives.transform, 3);
		// The last argument is the value passed to the method; null passes none, while the level
		// rows pass their level id.
		SceneKit.Button(objectives.transform, objectives, "OnContinuePressed", null);
		SceneKit.Button(objectives.transform, objectives, "OnReturnPressed", null);
	}

	private static void BuildDialogue(Transform uiRoot)
	{
		DialogeOverlay dialogue = SceneKit.Add<DialogeOverlay>("DialogeOverlay", uiRoot);
		dialogue._panelBackground.height = 200;
		dialogue.leftSideAnchor.localPosition = new Vector3(-1000f, 0f, 0f);
		dialogue.rightSideAnchor.localPosition = new Vector3(1000f, 0f, 0f);
		SceneKit.Button(dialogue.transform, dialogue, "OnNextPressed", null);
	}

	private static void BuildHud(Transform uiRoot)
	{
		BattleModeHUD hud = SceneKit.Node("BattleModeHUD", uiRoot).AddComponent<BattleModeHUD>();
		Transform t = hud.transform;
		hud.fullHealth = Color.green;
		hud.noHealth = Color.red;
		hud.catoSwitchModebutton = SceneKit.Button(t, hud, "OnCatoSwitchMode", null);
		hud.macroSwitchModeButton = SceneKit.Button(t, hud, "OnMacroSwitchMode", null);
		// The pause button is the only entry in allGameplayButtons.
		hud.allGameplayButtons = new UIButton[] { SceneKit.Button(t, hud, "PauseButton", null) };
		hud._purchaseGemButtons = new UIButton[] { SceneKit.Button(t, hud, "OnAddGemsPressed", null) };
		hud.catoButtons = Abilities("catoButtons", t, hud, CATO_ABILITIES);
		hud.macroButtons = Abilities("macroButtons", t, hud, MACRO_ABILITIES);
		hud._healthBarManager = SceneKit.Add<HealthBarManager>("_healthBarManager", t);
		// The template bar is kept inactive, so only copies made from it appear.
		hud._healthBarManager._barPrefab.gameObject.SetActive(false);
		hud.tutorialArrowBounceAnims = SceneKit.Many<RepeatingFracAnim>("tutorialArrowBounceAnims", t, 1);
		hud._tutorialDownArrows = SceneKit.Many<UISprite>("_tutorialDownArrows", t, 2);
		hud._tutorialArrowsToggleButtons = SceneKit.Many<UISprite>("_tutorialArrowsToggleButtons", t, 2);
		hud._tutorialArrowsAbilityArea = SceneKit.Many<UISprite>("_tutorialArrowsAbilityArea", t, 2);

		// The tutorial's box comes in only when the tutorial calls it, from below (mid) or above (top).
		ScreenObjectTransitionWidget box = SceneKit.Node("_tutorialBoxWidget", t).AddComponent<ScreenObjectTransitionWidget>();
		box.propertySets = new ScreenObjectTransitionWidget.PropertySet[] { new ScreenObjectTransitionWidget.PropertySet(), new ScreenObjectTransitionWidget.PropertySet() };
		box.propertySets[0].autoTweenInOnScreenTransition = false;
		box.propertySets[0].startOffset = new Vector3(0f, -400f, 0f);
		box.propertySets[1].name = "Top";
		box.propertySets[1].autoTweenInOnScreenTransition = false;
		box.propertySets[1].startOffset = new Vector3(0f, 400f, 0f);
		hud._tutorialBoxWidget = box;
		hud._tutorialBoxLabel = SceneKit.Add<UILabel>("_tutorialBoxLabel", box.transform);
		hud._tutorialBoxButton = SceneKit.Button(box.transform, hud, "OnTutorialDismiss", null);
		// The dismiss button starts disabled.
		hud._tutorialBoxButton.isEnabled = false;
		// BootScene adds the UICamera to the root before calling Build, so this lookup finds it.
		hud.uiCameraRef = uiRoot.GetComponent<UICamera>();
		// Wire must run before the lines below, which use the particle refs. This file never sets
		// those refs, and adding a component to a null field would throw.
		SceneKit.Wire(hud);

		hud.particleRefCoins.AddComponent<ParticleSystem>();
		hud.particleRefFood.AddComponent<ParticleSystem>();
		hud.particleRefWood.AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// A commander's three ability buttons, each calling its HUD method.
	/// </summary>
	private static AbilityButton[] Abilities(string name, Transform parent, BattleModeHUD hud, string[] methods)
	{
		// Many creates one button per method name, so passing a longer name array gives more
		// buttons.
		AbilityButton[] buttons = SceneKit.Many<AbilityButton>(name, parent, methods.Length);
		for (int i = 0; i < methods.Length; i++)
		{
			SceneKit.Bind(buttons[i]._button, hud, methods[i], null);
		}
		return buttons;
	}

	private static void BuildWaves(Transform uiRoot)
	{
		WaveHudIndicator waves = SceneKit.Add<WaveHudIndicator>("WaveHudIndicator", uiRoot);
		waves._additionalWaves = SceneKit.Many<UISprite>("_additionalWaves", waves.transform, 3);
		waves._allMainTabSprites = SceneKit.Many<UISprite>("_allMainTabSprites", waves.transform, 1);
	}

	private static void BuildTroopStock(Transform uiRoot)
	{
		TroopStockOverlay stock = SceneKit.Add<TroopStockOverlay>("TroopStockOverlay", uiRoot);
		// One button per troop, in STOCK_TROOPS order.
		stock._stockButtons = new TroopStockButton[STOCK_TROOPS.Length];
		for (int i = 0; i < STOCK_TROOPS.Length; i++)
		{
			GameObject node = SceneKit.Node(STOCK_TROOPS[i], stock.transform);
			// The buttons sit 120 apart along x: troop 0 at 0, troop 3 at 360.
			node.transform.localPosition = new Vector3(120f * i, 0f, 0f);
			TroopStockButton button = node.AddComponent<TroopStockButton>();
			// The overlay updates its buttons by hand, so their own Update is switched off.
			button.enabled = false;
			button._buttonRef = SceneKit.Bind(node.AddComponent<UIButton>(), button, "OnTroopStockButtonPress", null);
			// Wire hands back the same button, and it is stored in that troop's slot.
			stock._stockButtons[i] = SceneKit.Wire(button);
		}
	}

	private static void BuildPause(Transform uiRoot)
	{
		Pause pause = SceneKit.Node("Pause", uiRoot).AddComponent<Pause>();
		// The pause screen's back button resumes the battle through OnContinuePressed.
		pause._backButton = SceneKit.Button(pause.transform, pause, "OnContinuePressed", null).gameObject;
		pause._restartButtonRef = SceneKit.Button(pause.transform, pause, "OnRestartPressed", null);
		// The restart button is kept both as a UIButton and as its GameObject.
		pause._restartButton = pause._restartButtonRef.gameObject;
		pause._returnToBaseButton = SceneKit.Button(pause.transform, pause, "OnReturnPressed", null);
		pause._challengePanel = SceneKit.Node("_challengePanel", pause.transform);
		pause.labelBattleName = SceneKit.Add<UILabel>("labelBattleName", pause._challengePanel.transform);
		pause.labelObjectives = SceneKit.Many<UILabel>("labelObjectives", pause._challengePanel.transform, 3);
		pause._objectivesColourSprites = SceneKit.Many<UISprite>("_objectivesColourSprites", pause._challengePanel.transform, 3);
	}

	private static void BuildResults(Transform uiRoot)
	{
		Victory_Defeat results = SceneKit.Node("Victory_Defeat", uiRoot).AddComponent<Victory_Defeat>();
		Transform t = results.transform;
		results._notCompleteColour = Color.gray;
		results._completeColour = Color.green;
		results.shareButton = SceneKit.Button(t, results, "OnSharePressed", null).gameObject;
		results._retryButton = SceneKit.Button(t, results, "OnRetryPressed", null);
		results._retryButtonLabel = SceneKit.Add<UILabel>("_retryButtonLabel", results._retryButton.transform);
		// The scroll sprite sits on the same object as the button that opens the scroll.
		results._scrollUnlocked = SceneKit.Button(t, results, "OnScrollPressed", null).gameObject.AddComponent<UISprite>();
		results._scoreCounter = SceneKit.Add<ScoreCounter>("_scoreCounter", t);
		results.labelObjectives = SceneKit.Many<UILabel>("labelObjectives", t, 3);
		results._objectives = SceneKit.Many<UISprite>("_objectives", t, 3);
		SceneKit.Button(t, results, "OnReturnPressed", null);
		// The unit pools read on the next two lines are not set in this file, so this call comes
		// first.
		SceneKit.Wire(results);
		results.playerUnitInfo = UnitInfos(PlayerUnits(), results.playerUnitPoolTransform);
		results.enemyUnitInfo = UnitInfos(EnemyTypes(), results.enemyUnitPoolTransform);
	}

	private static void BuildSkirmishResults(Transform uiRoot)
	{
		SkirmishResults results = SceneKit.Node("SkirmishResults", uiRoot).AddComponent<SkirmishResults>();
		results.shareButton = SceneKit.Button(results.transform, results, "OnSharePressed", null).gameObject;
		results._scoreCounter = SceneKit.Add<ScoreCounter>("_scoreCounter", results.transform);
		SceneKit.Button(results.transform, results, "OnContinuePressed", null);
		SceneKit.Wire(results);
		results.playerUnitInfo = UnitInfos(PlayerUnits(), results.playerUnitPoolTransform);
		results.enemyUnitInfo = UnitInfos(EnemyTypes(), results.enemyUnitPoolTransform);
	}

	private static string[] PlayerUnits()
	{
		// The array holds the stock troops plus one slot for the aquilifer. With 8 stock troops
		// the array has 9 entries, and the aquilifer is at index 8.
		string[] units = new string[STOCK_TROOPS.Length + 1];
		STOCK_TROOPS.CopyTo(units, 0);
		units[STOCK_TROOPS.Length] = GameDefines.TroopDefines.TROOP_AQUILIFER;
		return units;
	}

	private static string[] EnemyTypes()
	{
		// One enemy type per level, in level order. If two levels share a type, both get a head
		// with the same name.
		string[] types = new string[LevelScenes.LEVELS.Length];
		for (int i = 0; i < types.Length; i++)
		{
			types[i] = LevelScenes.LEVELS[i]._enemyType;
		}
		return types;
	}

	/// <summary>
	/// A results head per unit, named as the results screen finds it, kept under its pool.
	/// </summary>
	private static ResultsScreenUnitInfo[] UnitInfos(string[] names, Transform pool)
	{
		// Each head has a transition widget on its own object, a child splat widget, and a label.
		// The label has its own widget and a ScoreCounter that writes into it.
		ResultsScreenUnitInfo[] infos = new ResultsScreenUnitInfo[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			ResultsScreenUnitInfo info = SceneKit.Node(names[i], pool).AddComponent<ResultsScreenUnitInfo>();
			info.iconWidget = info.gameObject.AddComponent<ScreenObjectTransitionWidget>();
			info.splatWidget = SceneKit.Node("splatWidget", info.transform).AddComponent<ScreenObjectTransitionWidget>();
			info.label = SceneKit.Add<UILabel>("label", info.transform);
			info.labelWidget = info.label.gameObject.AddComponent<ScreenObjectTransitionWidget>();
			info.scoreCounter = info.label.gameObject.AddComponent<ScoreCounter>();
			info.scoreCounter._label = info.label;
			infos[i] = info;
		}
		return infos;
	}

	private static void BuildLevelSelect(Transform uiRoot)
	{
		LevelSelect select = SceneKit.Node("LevelSelect", uiRoot).AddComponent<LevelSelect>();
		// The array is one shorter than LEVELS because the tutorial is skipped. This needs exactly
		// one tutorial entry: with 3 levels, one of them the tutorial, there are 2 rows.
		select._levelRows = new UILabel[LevelScenes.LEVELS.Length - 1];
		int row = 0;
		for (int i = 0; i < LevelScenes.LEVELS.Length; i++)
		{
			string levelID = LevelScenes.LEVELS[i]._id;
			if (levelID == LevelScenes.TUTORIAL_LEVEL)
			{
				continue;
			}
			// The row takes the level id as its name; LevelSelect.OnShowScreen reads that name to
			// look up the level's battle info.
			select._levelRows[row] = SceneKit.Add<UILabel>(levelID, select.transform);
			// Both buttons are children of the row, so hiding an unplayable row hides its buttons.
			// Each button passes the row's level id.
			SceneKit.Button(select._levelRows[row].transform, select, "OnLevelPressed", levelID);
			SceneKit.Button(select._levelRows[row].transform, select, "OnSkirmishPressed", levelID);
			row++;
		}
		SceneKit.Button(select.transform, select, "OnBackPressed", null);
	}

	private static void BuildWaveComplete(Transform uiRoot)
	{
		WaveComplete wave = SceneKit.Add<WaveComplete>("WaveComplete", uiRoot);
		// The wave-complete screen offers the next wave or leaving.
		SceneKit.Button(wave.transform, wave, "OnNextWavePressed", null);
		SceneKit.Button(wave.transform, wave, "OnLeavePressed", null);
	}
}
