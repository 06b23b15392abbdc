/*
 * Builds the loading screen with troop, tip and quote managers and shows it twelve times. Each
 * showing is either a quote over the loading image or the next of three tips, each tip with its
 * own layout.
 */
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
	[Fact]
	public void LoadingScreenShowsTheTipsAndQuotesInTurn()
	{
		// TroopManager is started first, since the third tip shows the LEGIONARY unit sprite.
		Make<TroopManager>("Troops").startInitialising();
		Make<TipsManager>("Tips");
		Make<QuoteManager>("Quotes");
		LoadingWQuote.DO_PAUSE_LOADING = false;
		GameObject screen = new GameObject("Loading");
		// Unity runs a component's Awake on an inactive object only when that object is activated.
		// Adding it while inactive lets SceneKit.Wire set its fields first.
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
				// Quotes keep their own counter, so they cycle through the four keys in order,
				// apart from the tips.
				Assert.Equal(LocalisationFacade.Instance.GetString(quotes[quotesShown++ % 4]), loading._quoteLabel.text);
				continue;
			}
			// Tips cycle through three layouts. Tip 0 has a title only, tip 1 adds a texture 256
			// wide, and tip 2 drops the title and shows the unit panel.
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
		// The twelve showings must include every tip at least once and at least one quote.
		Assert.True(tipsShown >= 3 && quotesShown >= 1);
	}
}
