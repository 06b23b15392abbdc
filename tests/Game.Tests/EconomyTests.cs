using System.IO;
using UnityEngine;
using GameDefines;
using Xunit;

public class EconomyTests
{
	public EconomyTests()
	{
		string folder = Path.Combine(Path.GetTempPath(), "economy-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Engine.Reset(folder, 1);
		GameServer.Offline = false;
		GameServer.ClockOffsetSeconds = 0;
	}

	private static void Boot()
	{
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<TimeManager>();
		managers.AddComponent<BuildingManager>();
		managers.AddComponent<TroopManager>();
		while (!InitialisationFacade.Instance._pIsComplete)
		{
			Engine.RunFrame();
		}
	}

	[Fact]
	public void UpgradeIsPaidTimedAndCompleted()
	{
		Boot();
		GlobalDefines.Denarii.AddToCurrency(125);
		GlobalDefines.Food.AddToCurrency(100);
		BuildingData barracks = BuildingManager.Instance.getBuilding("Barracks");
		BuildingData.LevelCost cost = barracks.getNextLevel()._levelCost;
		Assert.True(barracks._pCanPlayerAffordUpgrade && barracks._pHaveBuildingRequirementsForNextLevelBeenMet);

		Assert.True(GlobalDefines.Denarii.SubtractFromCurrency(cost._denariiCost) && GlobalDefines.Wood.SubtractFromCurrency(cost._woodCost) && GlobalDefines.Food.SubtractFromCurrency(cost._foodCost));
		BuildingManager.Instance.StartUpgrade(barracks);

		Assert.Equal(125 - cost._denariiCost, GlobalDefines.Denarii._displayValue);
		Assert.Equal("Barracks", BuildingManager.Instance.getNameOfBuildingUpgradeInProgress());
		Assert.True(barracks._pIsUpgrading);
		Assert.Equal(0, barracks._buildingLevel);
		for (int i = 0; i < cost._upgradeSeconds * 30 + 2; i++)
		{
			Engine.RunFrame();
		}
		Assert.Equal(1, barracks._buildingLevel);
		Assert.Null(BuildingManager.Instance.getNameOfBuildingUpgradeInProgress());
		Assert.Equal(-1f, TimeManager.Instance.GetDecimalProgress("Barracks"));
		Assert.Equal("Barracks", BuildingManager.Instance.HandleOneTimeEvent());
		Assert.False(BuildingManager.Instance._pHasUnhandledTimeEvents);
	}

	[Fact]
	public void SpendIsAllOrNothing()
	{
		GlobalDefines.Gems.AddToCurrency(10);
		Assert.False(GlobalDefines.Gems.SubtractFromCurrency(11));
		Assert.Equal(10, GlobalDefines.Gems._displayValue);
		Assert.True(GlobalDefines.Wood.SubtractFromCurrency(0));
		Assert.True(GlobalDefines.Gems.SubtractFromCurrency(10));
		Assert.Equal(0, GlobalDefines.Gems._displayValue);
	}

	[Fact]
	public void ProgressIsMinusOneWhenNothingRuns()
	{
		Boot();
		TroopData legionary = TroopManager.Instance.getTroop("LEGIONARY");
		Assert.Equal(-1f, legionary.getTrainingProgress());
		Assert.False(legionary._pIsTraining);
		Assert.True(TroopManager.Instance._pCanTrainMore);
		TimeManager.Instance.AddTimeEvent("CatoSpecial1", 30);
		Assert.Equal(0f, TimeManager.Instance.GetDecimalProgress("CatoSpecial1"));
	}

	[Fact]
	public void TimeIsNotValidatedOfflineAndARetryValidatesIt()
	{
		GameServer.Offline = true;
		Boot();
		Assert.False(TimeManager.Instance._pHasValidatedTime);
		GameServer.Offline = false;
		TimeManager.Instance.startInitialising();
		Assert.Equal(InitialisationState.FINISHED, TimeManager.Instance.updateInitialisation());
		Assert.True(TimeManager.Instance._pHasValidatedTime);
	}

	[Fact]
	public void DailyRewardAdvancesOnDaysInARowAndStartsOverAfterAMissedDay()
	{
		int[] dayOffsets = { 0, 1, 3 };
		int[] indices = { 0, 1, 0 };
		for (int i = 0; i < dayOffsets.Length; i++)
		{
			GameServer.ClockOffsetSeconds = dayOffsets[i] * 86400L;
			Engine.Reset(Engine.DataFolder, 1);
			Boot();
			DailyRewardsManager rewards = new GameObject("Rewards").AddComponent<DailyRewardsManager>();
			Assert.True(rewards.processDailyRewards());
			Assert.False(rewards.processDailyRewards());
			Assert.Equal(indices[i], rewards.LastRewardIndex);
		}
		Assert.Equal(50 + 75 + 50, GlobalDefines.Denarii._displayValue);
	}
}
