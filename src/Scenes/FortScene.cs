using UnityEngine;
using GameDefines;

/// <summary>
/// The fort scene: the buildings with their colliders, and BuildingGameObjects with the camera
/// that looks down on them. The buildings stand in a 3 x 3 grid, 10 apart across and 6 apart up
/// the screen; on the 1280 x 720 screen a world unit is 36 pixels, so the grid's columns are at
/// pixels x 280, 640, 1000 and its rows at y 576, 360, 144 (y counted from the bottom).
/// </summary>
public static class FortScene
{
	private const int BUILDING_LAYER = 8;

	private static readonly string[] BUILDINGS = { BuildingDefines.TOWN_HALL_BUILDING, BuildingDefines.BARRACKS_BUILDING, BuildingDefines.RALLY_BUILDING,
		BuildingDefines.OFFICER_BUILDING, BuildingDefines.UNIT_ENHANCER_BUILDING, BuildingDefines.WAREHOUSE_BUILDING,
		BuildingDefines.DENARII_BUILDING, BuildingDefines.FOOD_BUILDING, BuildingDefines.WOOD_BUILDING };

	public static void Build()
	{
		GameObject root = SceneKit.Node("Fort", null);
		root.SetActive(false);
		BuildingGameObjects fort = root.AddComponent<BuildingGameObjects>();
		fort._buildingCam = SceneKit.Add<Camera>("_buildingCam", root.transform);
		fort._buildingCam.orthographicSize = 10f;
		fort._buildingCam.transform.eulerAngles = new Vector3(90f, 0f, 0f);
		fort._buildingCam.transform.position = new Vector3(0f, 50f, 0f);
		fort._buildingRaycastMask = 1 << BUILDING_LAYER;
		fort._buildingGroups = new BuildingObjectGroup[BUILDINGS.Length];
		for (int i = 0; i < BUILDINGS.Length; i++)
		{
			Vector3 position = new Vector3(10f * (i % 3 - 1), 0f, 6f * (1 - i / 3));
			GameObject building = SceneKit.Node(BUILDINGS[i], root.transform);
			building.layer = BUILDING_LAYER;
			building.transform.position = position;
			building.AddComponent<BuildingCollider>()._buildingId = BUILDINGS[i];
			BoxCollider box = building.AddComponent<BoxCollider>();
			box.size = new Vector3(6f, 3f, 4f);
			box.center = new Vector3(0f, 1.5f, 0f);
			BuildingObjectGroup group = new BuildingObjectGroup();
			group._buildingId = BUILDINGS[i];
			group._objectBounds = new Bounds(position + box.center, box.size);
			fort._buildingGroups[i] = group;
		}
		root.SetActive(true);
	}
}
