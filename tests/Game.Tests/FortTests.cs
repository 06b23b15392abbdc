/*
 * Drives the fort scene through its overlays and asserts on currencies, labels, timers and troop
 * stock. Every test gets the fort from Fort(), which waits until BaseBuilding is the shown screen.
 * Built then completes a building at once, so a test can start from a finished Barracks or
 * Denarii. Each test adds exact amounts with AddToCurrency before a purchase, so the asserted
 * balances can be traced from those amounts. Tests call overlay handlers directly, advance with
 * FramesUntil or Frames, and read the current overlay by type with Shown.
 */
using UnityEngine;
using GameDefines;
using Xunit;

/// <summary>
/// Running the fort, from the boot scene with a save past the tutorial.
/// </summary>
public class FortTests : PlayTest
{
	/// <summary>
	/// Started as the host starts it, the sign-in skipped (today's reward taken already), at the fort
	/// once taps on buildings are taken again.
	/// </summary>
	private static BaseBuilding Fort()
	{
		// Set before the sign-in screen is reached, so the daily reward overlay is treated as
		// already seen and does not open on the way to the fort.
		DailyRewardOverlay.HAS_BEEN_SHOWN = true;
		ToSignIn().OnCancelPressed();
		FramesUntil("BaseBuilding");
		Frames(16);
		return Shown<BaseBuilding>();
	}

	private static BuildingData Built(string id)
	{
		// The building is fetched by id, upgraded at once, and then HandleOneTimeEvent is called.
		// Tests change fields on the returned BuildingData, such as _collectedTime, to move its
		// timers.
		BuildingData building = BuildingManager.Instance.getBuilding(id);
		BuildingManager.Instance.InstantlyUpgradeBuilding(building);
		BuildingManager.Instance.HandleOneTimeEvent();
		return building;
	}

	[Fact]
	public void FortHomeCollectsOffersStorageFullAndShinesWhenTheArmyIsFull()
	{
		BaseBuilding home = Fort();
		Assert.False(home._trainButtonWidget.gameObject.activeInHierarchy);
		Assert.True(home._buildButton.isEnabled);
		Assert.False(home._leaderboardButton.isEnabled);
		BuildingData denarii = Built("Denarii");
		// Moving _collectedTime back by 600 makes a collection due. The tap at (280, 144) then
		// collects 50 denarii, which the currency and the overlay label both show.
		denarii._collectedTime -= 600;

		Tap(new Vector2(280, 144), 2);
		Assert.Equal(50, GlobalDefines.Denarii._displayValue);
		Assert.Equal("50", ResourcesOverlay.Instance._denariiLabel.text);

		// Adding 450 to the 50 already collected makes 500 held. The next due collection then
		// brings up StorageFull instead.
		GlobalDefines.Denarii.AddToCurrency(450);
		denarii._collectedTime -= 600;
		Tap(new Vector2(280, 144), 2);
		FramesUntil("StorageFull");
		home.OnUpgradeBuildingPressed("Warehouse");
		FramesUntil("UpgradeBuildingOverlay");
		Assert.False(Shown<UpgradeBuildingOverlay>()._upgradeButton._button.isEnabled);
		// Shown for an unknown building, its poll keeps the upgrade off.
		UpgradeBuildingOverlay.BUILDING_ID = "Nowhere";
		Shown<UpgradeBuildingOverlay>().ShowScreen();
		Shown<UpgradeBuildingOverlay>().PollUpdate();
		Assert.False(Shown<UpgradeBuildingOverlay>()._upgradeButton._button.isEnabled);
		Shown<UpgradeBuildingOverlay>().OnBackPressed();
		FramesUntil("BaseBuilding");

		// The sheen is off with no army. The fort shows a troop limit of 15 ("3/15" below), so
		// adding 15 legionaries fills the army, and one frame later the sheen is fully on.
		Assert.Equal(0f, home._battleButtonSheen._sheen.alpha);
		TroopManager.Instance.InstantlyAddTroop("LEGIONARY", 15);
		Frames(1);
		Assert.Equal(1f, home._battleButtonSheen._sheen.alpha);
	}

	[Fact]
	public void BuildFromTheMenuIsPaidTimedAndCompleted()
	{
		BaseBuilding home = Fort();
		// Barracks costs 50 denarii and 25 food (its cost label below), so 125 and 100 leave 75 of
		// each once it is paid.
		GlobalDefines.Denarii.AddToCurrency(125);
		GlobalDefines.Food.AddToCurrency(100);
		home.OnBuildPressed();
		FramesUntil("BuildingOverlay");
		home.OnUpgradeBuildingPressed("Barracks");
		FramesUntil("UpgradeBuildingOverlay");
		UpgradeBuildingOverlay upgrade = Shown<UpgradeBuildingOverlay>();
		Assert.Equal("50 Denarii, 25 Food, 10s", upgrade._buildingButton._costLabel.text);
		// The second effect row names VELITES as the troop the Barracks level unlocks.
		Assert.Equal(TroopManager.Instance.getLocalisedTroopName("VELITES"), upgrade._upgradeEffects[1]._lockedValue.text);

		upgrade.OnUpgradePressed();
		FramesUntil("BaseBuilding");
		Assert.Equal("75", ResourcesOverlay.Instance._denariiLabel.text);
		Assert.Equal(75, GlobalDefines.Food._displayValue);
		// The bar is read mid-build: after 150 frames it is between 40 and 60 wide, and after 170
		// more the build has ended and the bar is hidden.
		UpgradeBar bar = home._upgradeBars[0];
		Frames(150);
		Assert.InRange(bar._foreBar.width, 40, 60);
		Frames(170);
		Assert.False(bar.gameObject.activeInHierarchy);

		// The finished build is announced once the fort is shown again. Opening the build menu and
		// going back brings up ConstructionComplete, which names the Barracks.
		home.OnBuildPressed();
		FramesUntil("BuildingOverlay");
		Shown<BuildingOverlay>().OnBackPressed();
		FramesUntil("ConstructionComplete");
		Assert.Equal(BuildingManager.Instance.getLocalBuildingName("Barracks"), Shown<ConstructionComplete>()._buildingNameLabel.text);
	}

	[Fact]
	public void ShortfallForATroopIsPricedInGemsAndPaid()
	{
		BaseBuilding home = Fort();
		Built("Barracks");
		// The first troop card is LEGIONARY, which costs 20 denarii and 10 food (the training test
		// spends exactly 20 and 10). With 25 denarii and 5 food, the shortfall is 0 denarii and 5
		// food, priced at 1 gem.
		GlobalDefines.Denarii.AddToCurrency(25);
		GlobalDefines.Food.AddToCurrency(5);
		GlobalDefines.Gems.AddToCurrency(5);
		home.OnTrainPressed();
		FramesUntil("TrainTroopsOverlay");
		Shown<TrainTroopsOverlay>()._trainTroopButtons[0].OnPress();
		FramesUntil("TrainTroopsConfirmOverlay");
		Shown<TrainTroopsConfirmOverlay>().OnUpgradePressed();
		FramesUntil("NotEnoughResources");
		NotEnoughResourcesOverlay shortfall = Shown<NotEnoughResourcesOverlay>();
		Assert.Equal("0", shortfall._diffDenariiLabel.text);
		Assert.Equal("5", shortfall._diffFoodLabel.text);
		Assert.Equal("1", shortfall._gemsButtonLabel.text);

		// Paying in gems covers the missing food and trains the troop: gems go 5 to 4, denarii 25
		// to 5, and food 5 + 5 - 10 to 0.
		shortfall.OnGemsPressed();
		FramesUntil("TrainTroopsOverlay");
		Assert.Equal(4, GlobalDefines.Gems._displayValue);
		Assert.Equal(5, GlobalDefines.Denarii._displayValue);
		Assert.Equal(0, GlobalDefines.Food._displayValue);
		Assert.Equal(1, TroopManager.Instance.getTroop("LEGIONARY")._pNumStock);
	}

	[Fact]
	public void BuildingIsFinishedNowForGemsFromItsUpgradeBar()
	{
		BaseBuilding home = Fort();
		GlobalDefines.Denarii.AddToCurrency(50);
		GlobalDefines.Food.AddToCurrency(25);
		GlobalDefines.Gems.AddToCurrency(25);
		home.OnUpgradeBuildingPressed("Barracks");
		FramesUntil("UpgradeBuildingOverlay");
		Shown<UpgradeBuildingOverlay>().OnUpgradePressed();
		FramesUntil("BaseBuilding");
		// The gem button on the first upgrade bar prices the rest of the 10s build at 8 gems,
		// leaving 25 - 8 = 17 after paying. The Barracks then reaches level 1.
		home._upgradeBars[0].OnPayGemsPressed();
		FramesUntil("FinishBuildingOverlay");
		FinishBuildingOverlay finish = Shown<FinishBuildingOverlay>();
		Assert.Equal("8", finish._buttonText.text);

		finish.OnPayPressed();
		FramesUntil("ConstructionComplete");
		Assert.Equal(17, GlobalDefines.Gems._displayValue);
		Assert.Equal(1, BuildingManager.Instance.getBuilding("Barracks")._buildingLevel);
	}

	[Fact]
	public void TrainingShowsTabsAndLockReasonsAndConfirmPutsATroopInStock()
	{
		BaseBuilding home = Fort();
		Built("Barracks");
		GlobalDefines.Denarii.AddToCurrency(20);
		GlobalDefines.Food.AddToCurrency(10);
		home.OnTrainPressed();
		FramesUntil("TrainTroopsOverlay");
		TrainTroopsOverlay train = Shown<TrainTroopsOverlay>();
		TrainTroopButton[] cards = train._trainTroopButtons;
		// With 20 denarii and 10 food, the first card has no denial. The second card's first cost
		// is shown in the error colour. The third card's denial names the Barracks it still needs.
		Assert.Equal("", cards[0]._denialTextLabel.text);
		Assert.Equal(GlobalDefines.COLOR_ERROR, cards[1]._costLabels[0].color);
		Assert.Contains(BuildingManager.Instance.getLocalBuildingName("Barracks"), cards[2]._denialTextLabel.text);
		// Switching tabs reuses the same card objects, so cards[0] now carries a special unit's
		// denial naming UnitEnhancer. Going back to the troops tab restores the troop cards before
		// the press.
		train.OnSpecialUnitsPressed();
		Assert.Contains(BuildingManager.Instance.getLocalBuildingName("UnitEnhancer"), cards[0]._denialTextLabel.text);
		train.OnTroopsPressed();

		cards[0].OnPress();
		FramesUntil("TrainTroopsConfirmOverlay");
		// With every button enabled again, confirm is enabled too.
		Shown<TrainTroopsConfirmOverlay>().setEnabledForAllButtons(true);
		// The confirm is clicked as a button rather than through its handler. It spends exactly 20
		// denarii and 10 food, so both currencies reach 0.
		Click(Shown<TrainTroopsConfirmOverlay>()._upgradeButton._button);
		FramesUntil("TrainTroopsOverlay");
		Assert.Equal(1, TroopManager.Instance.getTroop("LEGIONARY")._pNumStock);
		Assert.Equal(0, GlobalDefines.Denarii._displayValue + GlobalDefines.Food._displayValue);

		// One legionary plus 14 velites makes 15, the army limit. After 16 frames the first card
		// is denied with the TroopLimitReached text.
		TroopManager.Instance.InstantlyAddTroop("VELITES", 14);
		Frames(16);
		Assert.Equal(LocalisationFacade.Instance.GetString("TrainingOverlay.TroopLimitReached"), cards[0]._denialTextLabel.text);
	}

	[Fact]
	public void TrainingIsFinishedNowForGems()
	{
		BaseBuilding home = Fort();
		Built("Barracks");
		GlobalDefines.Gems.AddToCurrency(25);
		// Nothing in the game starts a training timer: the test starts the time event that a
		// troop's training is (TroopData._pTrainingTimeEvent).
		TroopData legionary = TroopManager.Instance.getTroop("LEGIONARY");
		// With the legionary's training event running, pressing its card opens
		// FinishTrainingOverlay instead of the confirm. The overlay prices the rest at 3 gems, so
		// 25 becomes 22, and paying puts the troop in stock and ends its training.
		TimeManager.Instance.AddTimeEvent(legionary._pTrainingTimeEvent, legionary._troopCost._trainingSeconds);
		home.OnTrainPressed();
		FramesUntil("TrainTroopsOverlay");
		Shown<TrainTroopsOverlay>()._trainTroopButtons[0].OnPress();
		FramesUntil("FinishTrainingOverlay");
		FinishTrainingOverlay finish = Shown<FinishTrainingOverlay>();
		Assert.Equal("3", finish._buttonText.text);

		finish.OnPayPressed();
		Assert.Equal(22, GlobalDefines.Gems._displayValue);
		Assert.Equal(1, legionary._pNumStock);
		Assert.False(legionary._pIsTraining);
	}

	[Fact]
	public void StockBarsShowTheArmyAndATrainingTroopOpensFinishTraining()
	{
		BaseBuilding home = Fort();
		Built("Barracks");
		TroopManager.Instance.InstantlyAddTroop("VELITES", 2);
		GlobalDefines.Denarii.AddToCurrency(20);
		GlobalDefines.Food.AddToCurrency(10);
		home.OnTrainPressed();
		FramesUntil("TrainTroopsOverlay");
		Shown<TrainTroopsOverlay>()._trainTroopButtons[0].OnPress();
		FramesUntil("TrainTroopsConfirmOverlay");
		Shown<TrainTroopsConfirmOverlay>().OnUpgradePressed();
		FramesUntil("TrainTroopsOverlay");
		Shown<TrainTroopsOverlay>().OnBackPressed();
		FramesUntil("BaseBuilding");
		TroopStockOverlayFort stock = Shown<TroopStockOverlayFort>();
		// One trained legionary and two velites fill the first two stock buttons. The third button
		// is hidden, and the total reads 3 of the 15 limit.
		Assert.Equal("x1", stock._stockButtons[0]._numberLabel.text);
		Assert.Equal("x2", stock._stockButtons[1]._numberLabel.text);
		Assert.False(stock._stockButtons[2].gameObject.activeInHierarchy);
		Assert.Equal("3/15", stock._troopTotal.text);
		// The pop of a stock rise in town ends at the icon's and label's own scale.
		TroopManager.Instance.InstantlyAddTroop("VELITES", 1);
		// 90 frames give the pop animation time to end before the scales are read.
		Frames(90);
		Assert.Equal(Vector3.one, stock._stockButtons[1]._iconSprite.transform.localScale);
		Assert.Equal(Vector3.one, stock._stockButtons[1]._numberLabel.transform.localScale);

		TroopData legionary = TroopManager.Instance.getTroop("LEGIONARY");
		// With a training event running, pressing the legionary stock button opens
		// FinishTrainingOverlay.
		TimeManager.Instance.AddTimeEvent(legionary._pTrainingTimeEvent, legionary._troopCost._trainingSeconds);
		stock.OnTroopPressed("LEGIONARY");
		FramesUntil("FinishTrainingOverlay");
	}
}
