/*
 * Holds the string IDs of buildings as constants and groups them into resource and military lists,
 * so other code can refer to a building by one shared name.
 */
using UnityEngine;

namespace GameDefines
{
	public static class BuildingDefines
	{
		public const string TOWN_HALL_BUILDING		  = "TownHall";
		public const string BARRACKS_BUILDING		  = "Barracks";
		/// <summary>
		/// SkirmishManager looks this ID up to read the wood building's level when it picks wave
		/// rewards.
		/// </summary>
		public const string WOOD_BUILDING				= "Wood";
		public const string FOOD_BUILDING				= "Food";
		public const string DENARII_BUILDING 		= "Denarii";
		public const string UNIT_ENHANCER_BUILDING   = "UnitEnhancer";
		public const string WAREHOUSE_BUILDING		  = "Warehouse";
		public const string OFFICER_BUILDING		  = "OfficersHouse";
		public const string RALLY_BUILDING			  = "RallyPoint";

		/// <summary>
		/// TownHall is in neither of these two lists. Each list holds four IDs.
		/// </summary>
		public static string[] RESOURCE_BUILDING_IDS	= new string[] { WOOD_BUILDING, FOOD_BUILDING, DENARII_BUILDING, WAREHOUSE_BUILDING };
		public static string[] MILITARY_BUILDING_IDS	= new string[] { RALLY_BUILDING, BARRACKS_BUILDING, OFFICER_BUILDING, UNIT_ENHANCER_BUILDING };
	}
}
