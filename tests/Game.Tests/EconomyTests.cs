using System.Reflection;
using UnityEngine;
using GameDefines;
using Xunit;

public class EconomyTests : GameTest
{
	public EconomyTests()
	{
		GameServer.Offline = false;
		GameServer.ClockOffsetSeconds = 0;
	}

	private static void Boot()
	{
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<TimeManager>();
		managers.AddComponent<BuildingManager>();
		managers.AddComponent<TroopManager>();
		Frames(2);
	}

	/// <summary>
	/// The managers, a flow that has started, and the fort's parts that the economy screens call.
	/// </summary>
	private static void Fort()
	{
		Make<FlowFacade>("UIRoot");
		Boot();
		Facades<TrackingFacade>.Register(new TrackingFacade());
		Part<SFXTriggerManager>();
		Part<IconManager>();
		Part<ExternalMessageHandler>();
		Part<BuildingGameObjects>();
		Part<ResourcesOverlay>();
		Part<TroopStockOverlayFort>();
		Part<BaseBuilding>();
	}

	/// <summary>
	/// A part whose empty fields each get a bare child object (the game's own components filled
	/// alike), an empty array or an empty list; it wakes once filled.
	/// </summary>
	private static T Part<T>() where T : Component
	{
		return (T)Fill(new GameObject(typeof(T).Name), typeof(T), 0);
	}

	private static Component Fill(GameObject obj, System.Type type, int depth)
	{
		obj.SetActive(false);
		Component part = (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(obj, null);
		foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			System.Type fieldType = field.FieldType;
			if (field.GetValue(part) != null)
			{
				continue;
			}
			if (fieldType.IsArray)
			{
				field.SetValue(part, System.Array.CreateInstance(fieldType.GetElementType(), 0));
			}
			else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
			{
				field.SetValue(part, System.Activator.CreateInstance(fieldType));
			}
			else if (fieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(fieldType))
			{
				GameObject child = new GameObject(field.Name);
				child.transform.parent = obj.transform;
				if (fieldType == typeof(GameObject))
				{
					field.SetValue(part, child);
				}
				else if (fieldType.Assembly == typeof(BaseBuilding).Assembly && depth < 2)
				{
					field.SetValue(part, Fill(child, fieldType, depth + 1));
				}
				else
				{
					field.SetValue(part, typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(fieldType).Invoke(child, null));
				}
			}
		}
		obj.SetActive(true);
		return part;
	}

	[Fact]
	public void UpgradeIsPaidAndStartedThroughTheUpgradeScreen()
	{
		Fort();
		GlobalDefines.Denarii.AddToCurrency(125);
		GlobalDefines.Food.AddToCurrency(100);
		UpgradeBuildingOverlay overlay = Part<UpgradeBuildingOverlay>();
		overlay._upgradeEffects = new UpgradeUnlocks[] { Part<UpgradeUnlocks>(), Part<UpgradeUnlocks>() };
		UpgradeBuildingOverlay.BUILDING_ID = "Barracks";
		overlay.ShowScreen();
		Assert.True(overlay._upgradeButton._pIsEnabled);

		overlay.OnUpgradePressed();

		Assert.Equal(75, GlobalDefines.Denarii._displayValue);
		Assert.Equal("75", ResourcesOverlay.Instance._foodLabel.text);
		Assert.Equal("Barracks", BuildingManager.Instance.getNameOfBuildingUpgradeInProgress());
		Assert.Equal(0f, TimeManager.Instance.GetDecimalProgress("Barracks"));
		Assert.Equal(0, BuildingManager.Instance.getBuilding("Barracks")._buildingLevel);
	}

	[Fact]
	public void ConfirmedTroopGoesIntoStock()
	{
		Fort();
		BuildingManager.Instance.InstantlyUpgradeBuilding(BuildingManager.Instance.getBuilding("Barracks"));
		GlobalDefines.Denarii.AddToCurrency(20);
		GlobalDefines.Food.AddToCurrency(10);
		TrainTroopsConfirmOverlay confirm = Part<TrainTroopsConfirmOverlay>();
		TrainTroopsConfirmOverlay.TROOP_ID = "LEGIONARY";
		confirm.ShowScreen();
		Assert.Equal("100", confirm._troopHealth.text);

		confirm.OnUpgradePressed();

		Assert.Equal(1, TroopManager.Instance.getTroop("LEGIONARY")._pNumStock);
		Assert.Equal(0, GlobalDefines.Denarii._displayValue + GlobalDefines.Food._displayValue);
	}

	[Fact]
	public void ShortfallIsPricedInGemsAndPaidForATroop()
	{
		Fort();
		GlobalDefines.Food.AddToCurrency(10);
		GlobalDefines.Gems.AddToCurrency(5);
		NotEnoughResourcesOverlay.BUILDING_ID = "NotSet";
		NotEnoughResourcesOverlay.TROOP_ID = "LEGIONARY";
		NotEnoughResourcesOverlay shortfall = Part<NotEnoughResourcesOverlay>();
		shortfall.ShowScreen();
		Assert.Equal("20", shortfall._diffDenariiLabel.text);
		Assert.Equal("2", shortfall._gemsButtonLabel.text);

		shortfall.OnGemsPressed();

		Assert.Equal(3, GlobalDefines.Gems._displayValue);
		Assert.Equal(0, GlobalDefines.Food._displayValue);
		Assert.Equal(1, TroopManager.Instance.getTroop("LEGIONARY")._pNumStock);
	}

	[Fact]
	public void UpgradeCompletesWhenItsTimerEnds()
	{
		Boot();
		BuildingData barracks = BuildingManager.Instance.getBuilding("Barracks");
		BuildingManager.Instance.StartUpgrade(barracks);
		Assert.True(barracks._pIsUpgrading);

		Frames(barracks.getNextLevel()._levelCost._upgradeSeconds * 30 + 2);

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
			Engine.Reset(_dataFolder, 1);
			Boot();
			DailyRewardsManager rewards = new GameObject("Rewards").AddComponent<DailyRewardsManager>();
			Assert.True(rewards.processDailyRewards());
			Assert.False(rewards.processDailyRewards());
			Assert.Equal(indices[i], rewards.LastRewardIndex);
		}
		Assert.Equal(50 + 75 + 50, GlobalDefines.Denarii._displayValue);
	}
}
