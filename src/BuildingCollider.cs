/*
 * Holds a building id string on a game object for other code to read.
 */
using UnityEngine;

public class BuildingCollider : MonoBehaviour
{
	public string _buildingId;
}
