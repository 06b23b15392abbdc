using UnityEngine;

/// <summary>
/// The objects of one fort building, as the fort scene sets them: its floating resources icon and
/// its world bounds.
/// </summary>
[System.Serializable]
public class BuildingObjectGroup
{
	public string _buildingId;

	// The "resources ready" icon; may be null.
	public GameObject _resourceIconObject;

	// .center anchors the upgrade bar and the collect effect.
	public Bounds _objectBounds;
}
