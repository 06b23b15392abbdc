using UnityEngine;
using System.Collections.Generic;

namespace GameDefines
{
	/// <summary>
	/// The player's currencies, the label tints and the state of the battle being played.
	/// </summary>
	public static class GlobalDefines
	{
		public static Currency Gems		= new Currency(Currencies.GEMS);
		public static Currency Denarii	= new Currency(Currencies.DENARII);
		public static Currency Food		= new Currency(Currencies.FOOD);
		public static Currency Wood		= new Currency(Currencies.WOOD);
		public static Currency Score	= new Currency(Currencies.SCORE);

		public static readonly Color COLOR_NORMAL		= Color.white;
		public static readonly Color COLOR_ERROR		= new Color(1f, 0.25f, 0.2f, 1f);
		public static readonly Color COLOR_DISABLED		= new Color(0.5f, 0.5f, 0.5f, 1f);
		public static readonly Color COLOR_TEXT_UNIT	= new Color(0.3f, 0.2f, 0.1f, 1f);

		/// <summary>
		/// One name per enemy killed and one troop id per Roman lost in the current battle.
		/// </summary>
		public static List<string> ENEMIES_KILLED	= new List<string>();
		public static List<string> TROOPS_LOST		= new List<string>();

		public static string LEVEL_SELECTED = string.Empty;

		private const int SCORE_PER_KILL = 10;
		private const int SCORE_PER_LOSS = 5;
		private const int SCORE_FOR_WIN = 100;

		/// <summary>
		/// 10 a kill, less 5 a troop lost, and 100 more for a win; it may be negative.
		/// </summary>
		public static int calculateScore(bool win)
		{
			int score = ENEMIES_KILLED.Count * SCORE_PER_KILL - TROOPS_LOST.Count * SCORE_PER_LOSS;
			if (win)
			{
				score += SCORE_FOR_WIN;
			}
			return score;
		}
	}
}
