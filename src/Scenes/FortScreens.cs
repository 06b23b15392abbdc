using UnityEngine;
using GameDefines;

/// <summary>
/// The fort's screens under the UI root, each named as the flow names it, with the widgets their
/// fields need and their buttons bound to what the player presses.
/// </summary>
public static class FortScreens
{
	public static void Build(Transform uiRoot)
	{
		BaseBuilding home = Home(uiRoot);
		SceneKit.Wire(Screen<ResourcesOverlay>(uiRoot));
		TroopStock(uiRoot);
		Tutorial(home, BuildMenu(uiRoot, home));
		StorageFull storageFull = Screen<StorageFull>(uiRoot);
		SceneKit.Button(storageFull.transform, home, "OnUpgradeBuildingPressed", BuildingDefines.WAREHOUSE_BUILDING);
		SceneKit.Button(storageFull.transform, storageFull, "OnBackPressed", null);
		Upgrade(uiRoot);

		FinishBuildingOverlay finish = Screen<FinishBuildingOverlay>(uiRoot);
		finish._gemsButton = SceneKit.Button(finish.transform, finish, "OnPayPressed", null);
		finish._backButton = SceneKit.Button(finish.transform, finish, "OnBackPressed", null);
		SceneKit.Wire(finish);

		ConstructionComplete complete = Screen<ConstructionComplete>(uiRoot);
		complete._levelsSprite = SceneKit.Add<UISprite>("_levelsSprite", complete.transform);
		complete._oldLevelLabel = SceneKit.Add<UILabel>("_oldLevelLabel", complete._levelsSprite.transform);
		complete._newLevelLabel = SceneKit.Add<UILabel>("_newLevelLabel", complete._levelsSprite.transform);
		SceneKit.Button(complete.transform, complete, "OnBackPressed", null);
		SceneKit.Wire(complete);

		Train(uiRoot);

		FinishTrainingOverlay finishTraining = Screen<FinishTrainingOverlay>(uiRoot);
		finishTraining._gemsButton = SceneKit.Button(finishTraining.transform, finishTraining, "OnPayPressed", null);
		SceneKit.Button(finishTraining.transform, finishTraining, "OnBackPressed", null);
		SceneKit.Wire(finishTraining);

		NotEnoughResourcesOverlay shortfall = Screen<NotEnoughResourcesOverlay>(uiRoot);
		shortfall._gemsButton = SceneKit.Button(shortfall.transform, shortfall, "OnGemsPressed", null);
		SceneKit.Button(shortfall.transform, shortfall, "OnBackPressed", null);
		SceneKit.Wire(shortfall);
	}

	/// <summary>
	/// A screen object named after its class, as the flow finds it; the caller sets the game's own
	/// parts, then wires the rest.
	/// </summary>
	private static T Screen<T>(Transform uiRoot) where T : ProjectScreenBase
	{
		return SceneKit.Node(typeof(T).Name, uiRoot).AddComponent<T>();
	}

	/// <summary>
	/// The fort's home screen, seen through the UI root's camera. One upgrade bar: only one upgrade
	/// runs at a time. The train and build buttons sit in the widgets the screen hides; the sheens on
	/// the battle button, hidden until they play.
	/// </summary>
	private static BaseBuilding Home(Transform uiRoot)
	{
		BaseBuilding home = Screen<BaseBuilding>(uiRoot);
		Transform t = home.transform;
		home._baseBuildingUICam = uiRoot.GetComponent<Camera>();
		UpgradeBar bar = SceneKit.Add<UpgradeBar>("_upgradeBars0", t);
		SceneKit.Bind(bar._gemsButton, bar, "OnPayGemsPressed", null);
		home._upgradeBars = new UpgradeBar[] { bar };
		home._cheatObjects = new GameObject[0];
		home._trainButtonWidget = SceneKit.Add<UIWidget>("_trainButtonWidget", t);
		home._trainButton = SceneKit.Button(home._trainButtonWidget.transform, home, "OnTrainPressed", null);
		home._buildButtonWidget = SceneKit.Add<UIWidget>("_buildButtonWidget", t);
		home._buildButton = SceneKit.Button(home._buildButtonWidget.transform, home, "OnBuildPressed", null);
		home._battleButton = SceneKit.Button(t, home, "OnBattlePressed", null);
		home._battleButtonSheen = SceneKit.Add<UISheen>("_battleButtonSheen", home._battleButton.transform);
		home._battleSwordsSheen = SceneKit.Add<UISheen>("_battleSwordsSheen", home._battleButton.transform);
		home._battleButtonSheen._sheen.alpha = 0f;
		home._battleSwordsSheen._sheen.alpha = 0f;
		home._scrollsButton = SceneKit.Button(t, home, "OnStoryPressed", null);
		home._leaderboardButton = SceneKit.Button(t, home, "OnLeaderboardPressed", null);
		home._facebookButton = SceneKit.Button(t, home, "OnFacebookPressed", null);
		home._gemsButton = SceneKit.Button(t, home, "OnMoreGemsPressed", null);
		SceneKit.Wire(home);
		return home;
	}

	/// <summary>
	/// The trainable troops as the data lists them: the core troops, then the special ones.
	/// </summary>
	public static string[] TrainableTroops()
	{
		string[] ids = new string[TroopDefines.CORE_TROOPS_IDS.Length + TroopDefines.SPECIAL_TROOPS_IDS.Length];
		TroopDefines.CORE_TROOPS_IDS.CopyTo(ids, 0);
		TroopDefines.SPECIAL_TROOPS_IDS.CopyTo(ids, TroopDefines.CORE_TROOPS_IDS.Length);
		return ids;
	}

	/// <summary>
	/// One stock button per trainable troop, stacked 50 apart (40 high), each its own UIButton calling
	/// TroopStockOverlayFort.OnTroopPressed with its troop: the overlay configures button i with the
	/// i-th trainable troop of the data, which lists the core troops, then the special ones.
	/// </summary>
	private static void TroopStock(Transform uiRoot)
	{
		TroopStockOverlayFort stock = Screen<TroopStockOverlayFort>(uiRoot);
		stock.gameObject.AddComponent<UIPanel>();
		string[] ids = TrainableTroops();
		stock._stockButtons = new TroopStockButton[ids.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			TroopStockButton button = SceneKit.Node("_stockButtons" + i, stock.transform).AddComponent<TroopStockButton>();
			// As in battle, the overlay updates its buttons by hand.
			button.enabled = false;
			button.transform.localPosition = new Vector3(0f, 50f * i, 0f);
			button.gameObject.AddComponent<UISprite>().height = 40;
			button._buttonRef = SceneKit.Bind(button.gameObject.AddComponent<UIButton>(), stock, "OnTroopPressed", ids[i]);
			button._trainingProgress = SceneKit.Add<UIWidget>("_trainingProgress", button.transform);
			button._trainingProgressBar = SceneKit.Add<UISprite>("_trainingProgressBar", button._trainingProgress.transform);
			stock._stockButtons[i] = SceneKit.Wire(button);
		}
		SceneKit.Wire(stock);
	}

	/// <summary>
	/// The build menu: a button for each building, opening its upgrade.
	/// </summary>
	private static BuildingOverlay BuildMenu(Transform uiRoot, BaseBuilding home)
	{
		BuildingOverlay menu = Screen<BuildingOverlay>(uiRoot);
		menu._buildingIds = new string[] { BuildingDefines.TOWN_HALL_BUILDING, BuildingDefines.RALLY_BUILDING, BuildingDefines.BARRACKS_BUILDING,
			BuildingDefines.OFFICER_BUILDING, BuildingDefines.UNIT_ENHANCER_BUILDING, BuildingDefines.WOOD_BUILDING, BuildingDefines.FOOD_BUILDING,
			BuildingDefines.DENARII_BUILDING, BuildingDefines.WAREHOUSE_BUILDING };
		menu._buildingButtons = new BuildingButton[menu._buildingIds.Length];
		for (int i = 0; i < menu._buildingIds.Length; i++)
		{
			menu._buildingButtons[i] = SceneKit.Add<BuildingButton>("_buildingButtons" + i, menu.transform);
			SceneKit.Bind(menu._buildingButtons[i].gameObject.AddComponent<UIButton>(), home, "OnUpgradeBuildingPressed", menu._buildingIds[i]);
		}
		SceneKit.Button(menu.transform, menu, "OnBackPressed", null);
		return menu;
	}

	/// <summary>
	/// The fort tutorial's dialog, on the home screen so that it shows with every fort screen: its text,
	/// Continue, and the arrow, which points from where it stands (the arrow sprite is on it) and flips
	/// for targets above the screen's middle.
	/// </summary>
	private static void Tutorial(BaseBuilding home, BuildingOverlay menu)
	{
		TutorialDialog dialog = SceneKit.Node("TutorialDialog", home.transform).AddComponent<TutorialDialog>();
		dialog._continueButton = SceneKit.Button(dialog.transform, dialog, "OnContinuePressed", null);
		dialog._arrow = SceneKit.Node("_arrow", dialog.transform).AddComponent<TutorialArrow>();
		dialog._arrow._arrowWidget = dialog._arrow.gameObject.AddComponent<UISprite>();
		dialog._arrow._flipArrowWidget = SceneKit.Add<UIWidget>("_flipArrowWidget", dialog.transform);
		dialog._buildMenu = menu;
		SceneKit.Wire(dialog);
	}

	/// <summary>
	/// The upgrade screen: the building's picture, two rows for what the next level brings, the upgrade
	/// and back buttons. The upgrade button starts off, as its ThumbsButton's flag does: the screen
	/// switches it only when its check disagrees with that flag.
	/// </summary>
	private static void Upgrade(Transform uiRoot)
	{
		UpgradeBuildingOverlay upgrade = Screen<UpgradeBuildingOverlay>(uiRoot);
		Transform t = upgrade.transform;
		upgrade._buildingButton = SceneKit.Add<BuildingButton>("_buildingButton", t);
		upgrade._upgradeButton = SceneKit.Add<ThumbsButton>("_upgradeButton", t);
		SceneKit.Bind(upgrade._upgradeButton._button, upgrade, "OnUpgradePressed", null).isEnabled = false;
		upgrade._upgradeEffects = SceneKit.Many<UpgradeUnlocks>("_upgradeEffects", t, 2);
		upgrade._backButton = SceneKit.Button(t, upgrade, "OnBackPressed", null);
		SceneKit.Wire(upgrade);
	}

	/// <summary>
	/// The training screen: four cards (each tab has four troops), the tabs and back; and its confirm
	/// screen, whose card only shows the troop.
	/// </summary>
	private static void Train(Transform uiRoot)
	{
		TrainTroopsOverlay train = Screen<TrainTroopsOverlay>(uiRoot);
		train._trainTroopButtons = new TrainTroopButton[TroopDefines.CORE_TROOPS_IDS.Length];
		for (int i = 0; i < train._trainTroopButtons.Length; i++)
		{
			train._trainTroopButtons[i] = Card("_trainTroopButtons" + i, train.transform);
			SceneKit.Bind(train._trainTroopButtons[i]._troopButton, train._trainTroopButtons[i], "OnPress", null);
		}
		SceneKit.Button(train.transform, train, "OnTroopsPressed", null);
		SceneKit.Button(train.transform, train, "OnSpecialUnitsPressed", null);
		SceneKit.Button(train.transform, train, "OnBackPressed", null);

		TrainTroopsConfirmOverlay confirm = Screen<TrainTroopsConfirmOverlay>(uiRoot);
		confirm._troopButton = Card("_troopButton", confirm.transform);
		confirm._upgradeButton = SceneKit.Add<ThumbsButton>("_upgradeButton", confirm.transform);
		SceneKit.Bind(confirm._upgradeButton._button, confirm, "OnUpgradePressed", null);
		confirm._backButton = SceneKit.Button(confirm.transform, confirm, "OnBackPressed", null);
		SceneKit.Wire(confirm);
	}

	/// <summary>
	/// A troop card with four cost slots: denarii, food, wood and gems at most.
	/// </summary>
	private static TrainTroopButton Card(string name, Transform parent)
	{
		TrainTroopButton card = SceneKit.Node(name, parent).AddComponent<TrainTroopButton>();
		card._costIconSprites = SceneKit.Many<UISprite>("_costIconSprites", card.transform, 4);
		card._costLabels = SceneKit.Many<UILabel>("_costLabels", card.transform, 4);
		return SceneKit.Wire(card);
	}
}
