using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
	[Fact]
	public void LoadingScreenShowsTheTipsAndQuotesInTurn()
	{
		Make<TroopManager>("Troops").startInitialising();
		Make<TipsManager>("Tips");
		Make<QuoteManager>("Quotes");
		LoadingWQuote.DO_PAUSE_LOADING = false;
		GameObject screen = new GameObject("Loading");
		screen.SetActive(false);
		LoadingWQuote loading = SceneKit.Wire(screen.AddComponent<LoadingWQuote>());

		string[] tips = { "Tips.Text_00", "Tips.Text_01", "Tips.Text_02" };
		string[] quotes = { "Quotes.Quote_00", "Quotes.Quote_01", "Quotes.Quote_02", "Quotes.Quote_03" };
		int tipsShown = 0;
		int quotesShown = 0;
		for (int show = 0; show < 12; show++)
		{
			loading.ShowScreen();
			Assert.NotEmpty(loading._quoteLabel.text);
			if (loading._loadingImagePanel.gameObject.activeInHierarchy)
			{
				Assert.Equal(LocalisationFacade.Instance.GetString(quotes[quotesShown++ % 4]), loading._quoteLabel.text);
				continue;
			}
			int tip = tipsShown++ % 3;
			Assert.Equal(LocalisationFacade.Instance.GetString(tips[tip]), loading._quoteLabel.text);
			Assert.Equal(tip != 2, loading._quoteTitleLabel.gameObject.activeInHierarchy);
			Assert.Equal(tip == 1, loading._loadingTipTexture.gameObject.activeInHierarchy);
			Assert.Equal(tip == 2, loading._tipsUnitPanel.gameObject.activeInHierarchy);
			if (tip == 1)
			{
				Assert.Equal(256, loading._loadingTipTexture.width);
			}
			if (tip == 2)
			{
				Assert.Equal("LEGIONARY", loading._tipsUnitPanelUnit.spriteName);
			}
		}
		Assert.True(tipsShown >= 3 && quotesShown >= 1);
	}

	private static string[] Row(LeaderboardRow row)
	{
		return row.gameObject.activeInHierarchy ? new string[] { row._rankLabel.text, row._nameLabel.text, row._scoreLabel.text } : null;
	}

	[Fact]
	public void LeaderboardShowsTheServersRankedRowsAndThePageAroundMyRank()
	{
		Make<SFXTriggerManager>("SFX")._triggers = new List<SFXTriggerManager.Trigger>();
		FacebookFacade facebook = new FacebookFacade();
		Facades<FacebookFacade>.Register(facebook);
		facebook.Login(null);
		facebook.RefreshUserInfo(null);
		facebook.RefreshFriends(null);
		for (int i = 1; i <= 8; i++)
		{
			GameServer.RegisterPlayer("p" + i, "Player " + i);
			GameServer.SavePlayer("p" + i, i * 100, new Dictionary<string, string>());
		}
		// The score earned before signing in goes up with the registration.
		GameDefines.GlobalDefines.Score.AddToCurrency(350);
		DatabaseManager database = Make<DatabaseManager>("Database");
		database.Initialise();
		Frames(1);
		Assert.True(database.IsReady);

		GameObject screen = new GameObject("Leaderboard");
		screen.SetActive(false);
		Leaderboard board = screen.AddComponent<Leaderboard>();
		board._rows = SceneKit.Many<LeaderboardRow>("Row", screen.transform, 3);
		SceneKit.Wire(board);
		board.ShowScreen();
		Assert.True(board._spinner.gameObject.activeInHierarchy);
		Frames(1);
		Assert.Equal(new string[] { "1", "Player 8", "800" }, Row(board._rows[0]));
		Assert.Equal(new string[] { "3", "Player 6", "600" }, Row(board._rows[2]));
		Assert.False(board._spinner.gameObject.activeInHierarchy);
		Assert.False(board._upButton.isEnabled);
		Assert.True(board._downButton.isEnabled);

		// 9 players: mine is 6th, so the page around it starts at the 5th.
		board.OnMyScorePressed();
		Frames(1);
		Assert.Equal(new string[] { "5", "Player 4", "400" }, Row(board._rows[0]));
		Assert.Equal(new string[] { "6", facebook._pUserName, "350" }, Row(board._rows[1]));
		Assert.True(board._upButton.isEnabled);
		Assert.True(board._topScoresButton.gameObject.activeInHierarchy);

		board.OnDownPressed();
		Frames(1);
		Assert.Equal(new string[] { "9", "Player 1", "100" }, Row(board._rows[1]));
		Assert.Null(Row(board._rows[2]));
		Assert.False(board._downButton.isEnabled);

		// Offline the request fails: the rows stay cleared and the spinner keeps turning.
		Engine.Offline = true;
		board.OnUpPressed();
		Frames(1);
		Assert.Null(Row(board._rows[0]));
		Assert.True(board._spinner.gameObject.activeInHierarchy);
	}
}
