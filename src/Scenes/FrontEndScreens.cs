using UnityEngine;

/// <summary>
/// The front end's screens under the UI root: start-up, sign-in, daily reward, story scrolls,
/// leaderboard, gem shop, and the on-screen log.
/// </summary>
public static class FrontEndScreens
{
	public static void Build(Transform uiRoot)
	{
		SceneKit.Add<TitleLoader>("TitleLoader", uiRoot);
		SceneKit.Add<Logos>("Logos", uiRoot)._logosToDisplay = new Texture[] { new Texture2D(512, 256) };

		LoadingWQuote loading = SceneKit.Add<LoadingWQuote>("LoadingWQuote", uiRoot);
		// Continue, shown once loading is done, drops the pauser, then follows the flow's Continue link.
		SceneKit.Bind(loading._continueButton, loading, "onContinuePressed", null);
		SceneKit.Bind(loading._continueButton, uiRoot.GetComponent<FlowFacade>(), "navigate", "Continue");
		// The unit's picture and figures sit on the tip's unit panel, hidden with it.
		Component[] onUnitPanel = { loading._tipsUnitPanelUnit, loading._tipsUnitPanelAttack, loading._tipsUnitPanelHealth, loading._tipsUnitPanelAttackShadow, loading._tipsUnitPanelHealthShadow };
		for (int i = 0; i < onUnitPanel.Length; i++)
		{
			onUnitPanel[i].transform.parent = loading._tipsUnitPanel.transform;
		}

		ConnectionLost connection = SceneKit.Add<ConnectionLost>("ConnectionLost", uiRoot);
		SceneKit.Bind(connection.retryButton.AddComponent<UIButton>(), connection, "OnRetryPressed", null);

		FacebookSignIn signIn = SceneKit.Add<FacebookSignIn>("FacebookSignIn", uiRoot);
		SceneKit.Button(signIn._facebookPopUp.transform, signIn, "OnSignInPressed", null);
		SceneKit.Button(signIn._facebookPopUp.transform, signIn, "OnCancelPressed", null);

		// A panel per day, and one per item of a day's reward.
		DailyRewardOverlay reward = SceneKit.Add<DailyRewardOverlay>("DailyRewardOverlay", uiRoot);
		reward._progressPanels = SceneKit.Many<RewardProgressPanel>("_progressPanels", reward.transform, DailyRewardsManager.Instance._dailyRewards.Length);
		reward._rewardPanels = SceneKit.Many<RewardPanel>("_rewardPanels", reward.transform, DailyRewardsManager.Instance._dailyRewards[0]._rewards.Length);
		SceneKit.Button(reward.transform, reward, "OnContinuePressed", null);

		Leaderboard board = SceneKit.Add<Leaderboard>("Leaderboard", uiRoot);
		board._rows = SceneKit.Many<LeaderboardRow>("_rows", board.transform, 5);
		SceneKit.Bind(board._friendsButton, board, "OnFriendsPressed", null);
		SceneKit.Bind(board._highScoresButton, board, "OnHighScoresPressed", null);
		SceneKit.Bind(board._myScoreButton, board, "OnMyScorePressed", null);
		SceneKit.Bind(board._topScoresButton, board, "OnTopScorePressed", null);
		SceneKit.Bind(board._upButton, board, "OnUpPressed", null);
		SceneKit.Bind(board._downButton, board, "OnDownPressed", null);
		SceneKit.Button(board.transform, board, "OnBackPressed", null);

		// A button per scroll with its title; the click goes through StoryButton (sound, then the scroll).
		StorySegments story = SceneKit.Add<StorySegments>("StorySegments", uiRoot);
		ScrollData[] scrolls = ScrollManager.Instance._scrollData;
		story._storyButtons = SceneKit.Many<StoryButton>("_storyButtons", story.transform, scrolls.Length);
		for (int i = 0; i < scrolls.Length; i++)
		{
			story._storyButtons[i]._nameLabel.text = LocalisationFacade.Instance.GetString(scrolls[i]._localisedTitleKey);
			SceneKit.Bind(story._storyButtons[i]._button, story._storyButtons[i], "OnPress", null);
		}
		SceneKit.Button(story.transform, story, "OnBackPressed", null);

		StorySegmentScroll scroll = SceneKit.Add<StorySegmentScroll>("StorySegmentScroll", uiRoot);
		SceneKit.Button(scroll.transform, scroll, "OnBackPressed", null);

		// A row per gem pack of the store (WaitingForShop.GEM_AMMOUNTS).
		PurchaseGemsOverlay shop = SceneKit.Add<PurchaseGemsOverlay>("PurchaseGemsOverlay", uiRoot);
		shop._gemTitles = SceneKit.Many<UILabel>("_gemTitles", shop.transform, 5);
		shop._gemImage = SceneKit.Many<UISprite>("_gemImage", shop.transform, 5);
		shop._gemAmmounts = SceneKit.Many<UILabel>("_gemAmmounts", shop.transform, 5);
		shop._gemCosts = SceneKit.Many<UILabel>("_gemCosts", shop.transform, 5);
		for (int i = 1; i <= 5; i++)
		{
			SceneKit.Button(shop.transform, shop, "OnPurchaseGems" + i + "Pressed", null);
		}
		SceneKit.Button(shop.transform, shop, "OnBackPressed", null);

		// The fake success and failure buttons are for the editor only: off in the game.
		WaitingForShop waiting = SceneKit.Add<WaitingForShop>("WaitingForShop", uiRoot);
		waiting._testSuccess.gameObject.SetActive(false);
		waiting._testFailure.gameObject.SetActive(false);

		Purchase_Success_Failure result = SceneKit.Add<Purchase_Success_Failure>("Purchase_Success_Failure", uiRoot);
		SceneKit.Button(result.transform, result, "OnOKPressed", null);

		GameObject log = SceneKit.Node("OutputDebugToNGUILabel", uiRoot);
		log.AddComponent<UILabel>();
		log.AddComponent<OutputDebugToNGUILabel>();
	}
}
