using UnityEngine;

/// <summary>
/// Owner of the fort's 3D scene: the camera that renders the buildings, the layers their colliders
/// are on, and each building's group of objects.
/// </summary>
public class BuildingGameObjects : MonoBehaviour
{
	private static BuildingGameObjects _instance;

	public static BuildingGameObjects Instance
	{
		get
		{
			return _instance;
		}
	}

	public Camera _buildingCam;

	// Layers of the BuildingColliders, for taps on buildings.
	public int _buildingRaycastMask;

	public BuildingObjectGroup[] _buildingGroups;

	private void Awake()
	{
		_instance = this;
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// The group of objects of that building, or null.
	/// </summary>
	public BuildingObjectGroup getGameObjects(string buildingId)
	{
		for (int i = 0; i < _buildingGroups.Length; i++)
		{
			if (_buildingGroups[i]._buildingId == buildingId)
			{
				return _buildingGroups[i];
			}
		}
		return null;
	}
}
