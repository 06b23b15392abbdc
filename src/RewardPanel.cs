/*
 * Shows one reward from a DailyReward: a title, a sprite and a quantity. The reward value's string
 * form picks the troop or the resource localisation table, and the stripped prefix gives both the
 * key and the sprite name.
 */
using UnityEngine;

public class RewardPanel : MonoBehaviour
{
	private const string DAY_TEMPLATE = "DailyRewards.Day_{0}";
	private const string REWARD_TEMPLATE = "{0} {1}";
	private const string TITLE_RESOURCE = "Resources";
	private const string TITLE_TROOP = "TroopNames";

	public UILabel _titleLabel;
	public UILabel _rewardQuantity;
	public UISprite _rewardImage;

	public void setReward(DailyReward rewardToShow, int i)
	{
		if(rewardToShow == null)
		{
			return;
		}
		// i indexes the entry's reward list; the caller passes the panel's position, so the list
		// needs at least as many rewards as there are panels.
		string reward =  rewardToShow._rewards[i]._reward.ToString();
		if(reward.Contains( "TROOP_" ))
		{
			// For example, "TROOP_X" gives the key "TroopNames.X" and the sprite "X".
			_titleLabel.text = LocalisationFacade.Instance.GetString( TITLE_TROOP + "." + reward.Replace( "TROOP_", string.Empty ) );
			_rewardImage.spriteName = reward.Replace( "TROOP_", string.Empty );
		}
		else
		{
			// Any value without "TROOP_" is treated as a resource; "RESOURCE_" is stripped if
			// present.
			_titleLabel.text = LocalisationFacade.Instance.GetString( TITLE_RESOURCE + "." + reward.Replace( "RESOURCE_", string.Empty ) );
			_rewardImage.spriteName = reward.Replace( "RESOURCE_", string.Empty ); 
		}
		_rewardQuantity.text = rewardToShow._rewards[i]._quantity.ToString();
	}
}
