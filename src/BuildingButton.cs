using UnityEngine;

/// <summary>
/// Shows a building's picture and localised name. The building id is also its sprite name.
/// </summary>
public class BuildingButton : MonoBehaviour
{
	public UISprite _buildingSprite;
	public UILabel _nameLabel;

	public void configureButton(string buildingId)
	{
		_buildingSprite.spriteName = buildingId;
		_nameLabel.text = BuildingManager.Instance.getLocalBuildingName(buildingId);
	}
}
