using UnityEngine;
using GameDefines;
using Xunit;

/// <summary>
/// The fort tutorial (indices 19 to 49), from the boot scene with a save where the tutorial battle left
/// it, the first-boot currencies in hand.
/// </summary>
public class FortTutorialTests : PlayTest
{
	public FortTutorialTests()
	{
		DailyRewardOverlay.HAS_BEEN_SHOWN = true;
	}

	private static int Index
	{
		get { return TutorialManager.Instance._pCurrentTutorialIndex; }
	}

	private static TutorialDialog Dialog
	{
		get { return Shown<BaseBuilding>().GetComponentInChildren<TutorialDialog>(); }
	}

	/// <summary>
	/// Started as the host starts it, the sign-in skipped, at the screen the saved index gives.
	/// </summary>
	private static void Start()
	{
		Load();
		FramesUntil("Facebook");
		Shown<FacebookSignIn>().OnCancelPressed();
		Frames(20);
	}

	/// <summary>
	/// Continue on every text step shown.
	/// </summary>
	private static void Read()
	{
		while (Dialog._continueButton.gameObject.activeInHierarchy)
		{
			Dialog.OnContinuePressed();
			Frames(3);
		}
	}

	/// <summary>
	/// Build, pick the building, start it, then open finish-now from its bar: each time the one button
	/// the step frees.
	/// </summary>
	private static void BuildUntilFinishNow(BaseBuilding home, string id)
	{
		Read();
		Assert.True(home._buildButton.isEnabled && !home._battleButton.isEnabled);
		home.OnBuildPressed();
		FramesUntil("BuildingOverlay");
		Read();
		home.OnUpgradeBuildingPressed(id);
		FramesUntil("UpgradeBuildingOverlay");
		Assert.False(Shown<UpgradeBuildingOverlay>()._backButton.isEnabled);
		Shown<UpgradeBuildingOverlay>().OnUpgradePressed();
		FramesUntil("BaseBuilding");
		Read();
		Assert.True(home.getFirstActiveUpgradeBar()._gemsButton.isEnabled && !home._buildButton.isEnabled);
		home.getFirstActiveUpgradeBar().OnPayGemsPressed();
		FramesUntil("FinishBuildingOverlay");
		Assert.False(Shown<FinishBuildingOverlay>()._backButton.isEnabled);
	}

	private static void Complete()
	{
		FramesUntil("ConstructionComplete");
		Shown<ConstructionComplete>().OnBackPressed();
		FramesUntil("BaseBuilding");
	}

	[Fact]
	public void FollowedStepByStepTheFourBuildsAreMadeAndFinishedForGemsThenTheFortIsOpen()
	{
		PlayerPrefs.SetInt("TutorialIndex", 19);
		GlobalDefines.Denarii.AddToCurrency(125);
		GlobalDefines.Food.AddToCurrency(100);
		GlobalDefines.Gems.AddToCurrency(25);
		Start();
		BaseBuilding home = Shown<BaseBuilding>();
		Assert.Equal(LocalisationFacade.Instance.GetString("FortTutorial.Step19"), Dialog._textLabel.text);
		Assert.True(TutorialDialog.DISABLE_ALL_BUTTONS);

		string[] builds = { BuildingDefines.FOOD_BUILDING, BuildingDefines.DENARII_BUILDING, BuildingDefines.BARRACKS_BUILDING, BuildingDefines.RALLY_BUILDING };
		for (int i = 0; i < builds.Length; i++)
		{
			BuildUntilFinishNow(home, builds[i]);
			Shown<FinishBuildingOverlay>().OnPayPressed();
			Complete();
			Assert.Equal(1, BuildingManager.Instance.getBuilding(builds[i])._buildingLevel);
		}
		Assert.Equal(49, Index);
		Read();

		Assert.Equal(50, Index);
		Assert.False(TutorialDialog.DISABLE_ALL_BUTTONS);
		Assert.True(home._battleButton.isEnabled && home._buildButton.isEnabled);
		Assert.False(Dialog._textLabel.gameObject.activeInHierarchy);
		Assert.Equal(25, GlobalDefines.Denarii._displayValue);
		Assert.Equal(25, GlobalDefines.Food._displayValue);
		Assert.Equal(6, GlobalDefines.Gems._displayValue);
	}

	[Fact]
	public void RestartedAtFinishNowAfterTheBuildingIsDoneTheOverlayStepsBackToItsCompletion()
	{
		PlayerPrefs.SetInt("TutorialIndex", 19);
		GlobalDefines.Denarii.AddToCurrency(125);
		GlobalDefines.Food.AddToCurrency(100);
		Start();
		BuildUntilFinishNow(Shown<BaseBuilding>(), BuildingDefines.FOOD_BUILDING);
		Assert.Equal(26, Index);

		// A new run a minute later, as a new process starts: nothing names the building to finish.
		Engine.Reset(_dataFolder, 1);
		FinishBuildingOverlay.BUILDING_ID = "NotSet";
		GameServer.ClockOffsetSeconds = 60;
		Start();
		Assert.Equal(27, Index);
		Complete();
		GameServer.ClockOffsetSeconds = 0;
		Assert.Equal(28, Index);
		Assert.Equal(1, BuildingManager.Instance.getBuilding(BuildingDefines.FOOD_BUILDING)._buildingLevel);
		Assert.True(Shown<BaseBuilding>()._buildButton.isEnabled);
	}
}
