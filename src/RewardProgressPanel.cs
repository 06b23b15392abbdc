/*
 * Marks one day in the daily reward progress. The title comes from the day-number key; the icon
 * shows and the background is opaque for reached days, and otherwise fades to a quarter alpha.
 */
using UnityEngine;

public class RewardProgressPanel : MonoBehaviour
{
	private const string DAY_TEMPLATE = "DailyRewards.Day_{0}";

	public UISprite _progressBg;
	public UISprite _progressIcon;
	public UILabel _titleLabel;

	public void setState(int day, bool active)
	{
		// Day 3 looks up "DailyRewards.Day_3".
		_titleLabel.text = LocalisationFacade.Instance.GetString( string.Format( DAY_TEMPLATE, day.ToString() ) );
		_progressIcon.enabled = active? true : false;
		_progressBg.alpha = active? 1f : 0.25f;
	}
}
