/*
 * Shows the daily reward screen and sets the static HAS_BEEN_SHOWN flag, which FacebookSignIn
 * reads to skip this screen later in the session.
 */
using UnityEngine;

public class DailyRewardOverlay : ProjectScreenBase
{
	public static bool HAS_BEEN_SHOWN = false;
	public RewardProgressPanel[] _progressPanels;
	public RewardPanel[] _rewardPanels;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		HAS_BEEN_SHOWN = true;

		for(int i=0;i<_rewardPanels.Length;i++)
		{
			// Every panel gets the same DailyReward entry at LastRewardIndex; the loop index picks
			// which reward within that entry the panel shows.
			_rewardPanels[i].setReward( DailyRewardsManager.Instance._dailyRewards[DailyRewardsManager.Instance.LastRewardIndex], i );
		}
		for(int i=0;i<_progressPanels.Length;i++)
		{
			// Panel i stands for day i+1; with LastRewardIndex 2, the first three panels (days 1
			// to 3) are active.
			_progressPanels[i].setState( i+1, i <= DailyRewardsManager.Instance.LastRewardIndex ? true:false );
		}
	}

	public void OnContinuePressed()
	{
		SoundGUIPress();
		BaseBuilding.Instance.suspendRaycast();
		navigate( "BaseBuilding" );
	}
}
