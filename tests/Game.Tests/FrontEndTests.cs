using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using GameDefines;
using UnityEngine;
using Xunit;

/// <summary>
/// The front end, each test from the boot scene: start-up, connection lost, sign-in, daily reward,
/// gem shop, story scrolls, leaderboard and the on-screen log.
/// </summary>
public class FrontEndTests : PlayTest
{
	[Fact]
	public void FirstStartRunsTitleLogosAndLoadingThenTheTutorialBattleWithTheFirstCurrencies()
	{
		Boot();
		FramesUntil("Logos");
		// The title waits for the whole queue; the tutorial step saw the validated time.
		Assert.True(InitialisationFacade.Instance._pIsComplete);
		Assert.True(TimeManager.Instance._pHasValidatedTime);
		Assert.Equal(new int[] { 125, 100, 25 }, new int[] { GlobalDefines.Denarii._displayValue, GlobalDefines.Food._displayValue, GlobalDefines.Gems._displayValue });
		FramesUntil("Loading");
		// A tip or quote; the action text turns over each second while the pauser holds the loading 5 s.
		LoadingWQuote loading = Shown<LoadingWQuote>();
		Assert.NotEqual("", loading._quoteLabel.text);
		string action = loading._actionLabel.text;
		Frames(70);
		Assert.NotEqual(action, loading._actionLabel.text);
		Assert.False(loading._continueButton.gameObject.activeInHierarchy);
		Frames(90);
		// Loading done: the action text gives way to Continue, and the flow waits for it.
		Assert.False(loading._actionLabel.gameObject.activeInHierarchy);
		Frames(60);
		Assert.Equal("FrontEndFlow.Loading", Flow.CurrentLocation);
		ContinueLoading();
		FramesUntil("DialogueOverlayTutorial", 20);
	}

	[Fact]
	public void OfflineStartShowsConnectionLostAndARetryWithTheServerBackGoesOn()
	{
		GameServer.Offline = true;
		PlayerPrefs.SetInt("TutorialIndex", 50);
		Load();
		FramesUntil("ConnectionLost");
		ConnectionLost lost = Shown<ConnectionLost>();
		lost.OnRetryPressed();
		Assert.False(lost.retryButton.activeInHierarchy);
		Frames(1);
		Assert.True(lost.retryButton.activeInHierarchy);
		GameServer.Offline = false;
		lost.OnRetryPressed();
		FramesUntil("Facebook");
		Assert.True(TimeManager.Instance._pHasValidatedTime);
	}

	[Fact]
	public void SignInThenTheDailyRewardOnceASessionThenTheFort()
	{
		ToFort(true);
		Assert.True(Facades<FacebookFacade>.Instance._pIsLoggedIn);
		Assert.True(DatabaseManager.Instance.IsReady);
		// The first day's legionary is in the fort's stock bar.
		Assert.True(Shown<TroopStockOverlayFort>()._stockButtons[0].gameObject.activeInHierarchy);
		Flow.navigate("Facebook");
		Frames(10);
		Assert.Equal("FrontEndFlow.BaseBuilding", Flow.CurrentLocation);
	}

	[Fact]
	public void DailyRewardIsGrantedAndShownAdvancesOnDaysInARowAndStartsOverAfterAMissedDay()
	{
		int[] days = { 0, 1, 3 };
		int[] rewardIndex = { 0, 1, 0 };
		for (int i = 0; i < days.Length; i++)
		{
			GameServer.ClockOffsetSeconds = days[i] * 86400L;
			Engine.Reset(_dataFolder, 1);
			DailyRewardOverlay.HAS_BEEN_SHOWN = false;
			FacebookSignIn signIn = ToSignIn();
			int denarii = GlobalDefines.Denarii._displayValue;
			signIn.OnCancelPressed();
			FramesUntil("DailyReward");
			DailyRewardOverlay overlay = Shown<DailyRewardOverlay>();
			DailyReward.RewardItem first = DailyRewardsManager.Instance._dailyRewards[rewardIndex[i]]._rewards[0];
			Assert.Equal(first._quantity.ToString(), overlay._rewardPanels[0]._rewardQuantity.text);
			Assert.Equal(first._quantity, GlobalDefines.Denarii._displayValue - denarii);
			Assert.True(overlay._progressPanels[rewardIndex[i]]._progressIcon.enabled);
			Assert.False(overlay._progressPanels[rewardIndex[i] + 1]._progressIcon.enabled);
		}
	}

	[Fact]
	public void GemPurchaseAnswersUnpaidShowsTheFailureAndGoesBack()
	{
		ToFort(false);
		int gems = GlobalDefines.Gems._displayValue;
		Shown<BaseBuilding>().OnMoreGemsPressed();
		FramesUntil("PurchaseGems");
		PurchaseGemsOverlay shop = Shown<PurchaseGemsOverlay>();
		Assert.Equal("$0.99", shop._gemCosts[0].text);
		Assert.Equal("x75", shop._gemAmmounts[0].text);
		shop.OnPurchaseGems1Pressed();
		FramesUntil("PurchaseFailed");
		Assert.Equal("Purchase Failed!", Shown<Purchase_Success_Failure>()._titleLabel.text);
		Assert.Equal(gems, GlobalDefines.Gems._displayValue);
		Shown<Purchase_Success_Failure>().OnOKPressed();
		FramesUntil("PurchaseGems");
		Shown<PurchaseGemsOverlay>().OnBackPressed();
		FramesUntil("BaseBuilding");
	}

	[Fact]
	public void StoryScrollsAreLockedUnreadOrReadAndAnOpenedScrollIsMarkedViewed()
	{
		// A saved flag past the first level's three challenges is dropped, and loading goes on.
		ObscuredPrefs.SetString(ChallengeManager.CHALLENGE_SAVE_KEY,
			"[{\"name\":\"Level_FO00OF\",\"vals\":[true,false,false,true]},{\"name\":\"Level_01\",\"vals\":[true,true,false]}]");
		PlayerPrefs.SetInt("Scroll_Level_FO00OF", 1);
		ToFort(false);
		Shown<BaseBuilding>().OnStoryPressed();
		FramesUntil("StorySegments");
		StoryButton[] buttons = Shown<StorySegments>()._storyButtons;
		Assert.Equal("storyRead", buttons[0]._stateImage.spriteName);
		Assert.True(buttons[1]._button.isEnabled && ScrollManager.Instance.hasScrollUnviewedContent(1));
		Assert.Equal("storyLocked", buttons[2]._stateImage.spriteName);
		Assert.False(buttons[2]._button.isEnabled);

		buttons[1].OnPress();
		FramesUntil("StorySegmentScroll");
		Assert.Equal(LocalisationFacade.Instance.GetString("Scrolls.Level_01.Title"), Shown<StorySegmentScroll>()._titleLabel.text);
		// A paragraph for each objective met: two here, one in the first level's scroll.
		Assert.Equal(LocalisationFacade.Instance.GetString("Scrolls.Level_01.Body1") + "\n\n" + LocalisationFacade.Instance.GetString("Scrolls.Level_01.Body2"),
			Shown<StorySegmentScroll>()._bodyLabel.text);
		Assert.False(ScrollManager.Instance.hasScrollUnviewedContent(1));
		Assert.Equal(2, PlayerPrefs.GetInt("Scroll_Level_01"));
		Shown<StorySegmentScroll>().OnBackPressed();
		FramesUntil("StorySegments");
		Shown<StorySegments>()._storyButtons[0].OnPress();
		FramesUntil("StorySegmentScroll");
		Assert.Equal(LocalisationFacade.Instance.GetString("Scrolls.Level_FO00OF.Body1"), Shown<StorySegmentScroll>()._bodyLabel.text);
	}

	[Fact]
	public void LeaderboardShowsTheTopAndPagesDownAndUp()
	{
		for (int i = 1; i <= 8; i++)
		{
			GameServer.RegisterPlayer("p" + i, "Player " + i);
			GameServer.SavePlayer("p" + i, i * 100, new Dictionary<string, string>());
		}
		// The score earned before signing in goes up with the sign-in.
		GlobalDefines.Score.AddToCurrency(350);
		ToFort(true);
		Shown<BaseBuilding>().OnLeaderboardPressed();
		FramesUntil("Leaderboard");
		Leaderboard board = Shown<Leaderboard>();
		Assert.Equal("Player 8", board._rows[0]._nameLabel.text);
		Assert.True(board._friendsButton.isEnabled);
		Assert.False(board._upButton.isEnabled);
		// Shown again, its buttons wait for the rows.
		board.ShowScreen();
		Assert.False(board._myScoreButton.isEnabled);
		Frames(2);
		board.OnDownPressed();
		Frames(2);
		Assert.Equal("6", board._rows[0]._rankLabel.text);
		Assert.False(board._rows[4].gameObject.activeInHierarchy);
		Assert.False(board._downButton.isEnabled);
		board.OnUpPressed();
		Frames(2);
		Assert.Equal("1", board._rows[0]._rankLabel.text);
		Assert.True(board._downButton.isEnabled);

		// 9 players: mine is 6th, so the page of five around it starts at the 4th.
		board.OnMyScorePressed();
		Frames(2);
		Assert.Equal(new string[] { "4", "Player 5", "500" }, Row(board._rows[0]));
		Assert.Equal(new string[] { "6", FacebookFacade.LocalPlayerName, "350" }, Row(board._rows[2]));
		Assert.True(board._topScoresButton.gameObject.activeInHierarchy);

		// Offline the request fails: the rows stay cleared, the spinner stops and the buttons come back.
		Engine.Offline = true;
		board.OnUpPressed();
		Frames(2);
		Assert.Null(Row(board._rows[0]));
		Assert.False(board._spinner.gameObject.activeInHierarchy);
		Assert.True(board._topScoresButton.isEnabled);
	}

	private static string[] Row(LeaderboardRow row)
	{
		return row.gameObject.activeInHierarchy ? new string[] { row._rankLabel.text, row._nameLabel.text, row._scoreLabel.text } : null;
	}

	[Fact]
	public void OnScreenLogShowsTheNewestMessageFirst()
	{
		Boot();
		Frames(2);
		Debug.Log("An older message");
		Debug.Log("A message for the screen");
		Debug.Log("A message for the screen");
		Frames(1);
		UILabel label = Engine.FindAll<OutputDebugToNGUILabel>()[0].GetComponent<UILabel>();
		// A repeat of the newest message is dropped.
		Assert.StartsWith("Touches: 0\nA message for the screen\nAn older message\n", label.text);
	}
}
