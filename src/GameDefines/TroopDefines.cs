/*
 * Holds the string IDs of troops as constants. It sorts eight of them into two groups of four,
 * core and special.
 */
using UnityEngine;

namespace GameDefines
{
	public static class TroopDefines
	{
		public const string TROOP_LEGIONARY	= "LEGIONARY";
		public const string TROOP_AUXILIARY	= "AUXILIARY";
		public const string TROOP_VELITES		= "VELITES";
		public const string TROOP_PILUM_THROWER = "PILUM_THROWER";

		public const string TROOP_BALLISTA		= "BALLISTA";
		public const string TROOP_ONAGER		= "ONAGER";
		public const string TROOP_BURNING_PIGS	= "BURNING_PIGS";
		public const string TROOP_PRAETORIAN	= "PRAETORIAN";
		
		/// <summary>
		/// These three IDs belong to neither group below, so code that walks the two arrays never
		/// meets them.
		/// </summary>
		public const string TROOP_CATO   = "CATO";
		public const string TROOP_MACRO  = "MACRO";
		public const string TROOP_AQUILIFER  = "AQUILIFER";

		/// <summary>
		/// Core and special are disjoint, and each holds four of the IDs declared above.
		/// </summary>
		public static string[] CORE_TROOPS_IDS 		= new string[] { TROOP_LEGIONARY, TROOP_VELITES, TROOP_AUXILIARY, TROOP_PILUM_THROWER };
		public static string[] SPECIAL_TROOPS_IDS 	= new string[] { TROOP_BALLISTA, TROOP_ONAGER, TROOP_BURNING_PIGS, TROOP_PRAETORIAN };
	}
}
