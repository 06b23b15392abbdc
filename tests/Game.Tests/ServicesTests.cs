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
		LoadingWQuote loading = screen.AddComponent<LoadingWQuote>();
		loading._actionLabel = Make<UILabel>("_actionLabel", screen.transform);
		loading._quoteLabel = Make<UILabel>("_quoteLabel", screen.transform);
		loading._quoteTitleLabel = Make<UILabel>("_quoteTitleLabel", screen.transform);
		loading._continueButton = Make<UIButton>("_continueButton", screen.transform);
		loading._loadingImagePanel = Make<UISprite>("_loadingImagePanel", screen.transform);
		loading._loadingTipTexture = Make<UITexture>("_loadingTipTexture", screen.transform);
		loading._fullBookPromo = Make<UITexture>("_fullBookPromo", screen.transform);
		loading._tipsUnitPanel = Make<UITexture>("_tipsUnitPanel", screen.transform);
		loading._tipsUnitPanelUnit = Make<UISprite>("_tipsUnitPanelUnit", screen.transform);
		loading._tipsUnitPanelAttack = Make<UILabel>("_tipsUnitPanelAttack", screen.transform);
		loading._tipsUnitPanelHealth = Make<UILabel>("_tipsUnitPanelHealth", screen.transform);
		loading._tipsUnitPanelAttackShadow = Make<UILabel>("_tipsUnitPanelAttackShadow", screen.transform);
		loading._tipsUnitPanelHealthShadow = Make<UILabel>("_tipsUnitPanelHealthShadow", screen.transform);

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
}
