using UnityEngine;
using GameDefines;
using Xunit;

public class EconomyTests : GameTest
{
	private static void Boot()
	{
		GameObject managers = new GameObject("Managers");
		managers.AddComponent<TimeManager>();
		managers.AddComponent<BuildingManager>();
		managers.AddComponent<TroopManager>();
		Frames(2);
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
}
