using UnityEngine;

/// <summary>
/// The build menu: one button per building, each opening that building's upgrade (the scene binds
/// them to BaseBuilding.OnUpgradeBuildingPressed).
/// </summary>
public class BuildingOverlay : ProjectScreenBase
{
	public BuildingButton[] _buildingButtons;

	// The building each button shows, in the buttons' order.
	public string[] _buildingIds;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		for (int i = 0; i < _buildingButtons.Length; i++)
		{
			_buildingButtons[i].configureButton(_buildingIds[i]);
		}
	}

	public override void OnBackPressed()
	{
		SoundGUIBack();
		navigate("Back");
	}
}
