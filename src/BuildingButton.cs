using UnityEngine;

/// <summary>
/// Shows a building's picture, localised name, and what its next level costs and takes to build.
/// The building id is also its sprite name.
/// </summary>
public class BuildingButton : MonoBehaviour
{
	public UISprite _buildingSprite;
	public UILabel _nameLabel;
	public UILabel _costLabel;

	public void configureButton(string buildingId)
	{
		_buildingSprite.spriteName = buildingId;
		_nameLabel.text = BuildingManager.Instance.getLocalBuildingName(buildingId);
		// For example "100 Denarii, 50 Food, 1m"; nothing at the top level.
		BuildingData.BuildingLevel next = BuildingManager.Instance.getBuilding(buildingId).getNextLevel();
		_costLabel.text = next == null ? string.Empty : cost(next._levelCost._denariiCost, "Denarii") + cost(next._levelCost._foodCost, "Food")
			+ cost(next._levelCost._woodCost, "Wood") + TimeManager.FormatTime(next._levelCost._upgradeSeconds, true, false, true);
	}

	private static string cost(int amount, string resource)
	{
		return amount > 0 ? amount + " " + LocalisationFacade.Instance.GetString("Resources." + resource) + ", " : string.Empty;
	}
}
