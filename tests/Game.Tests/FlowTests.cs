using System.Reflection;
using UnityEngine;
using Xunit;

public class FlowTests : GameTest
{
	private FlowFacade _flow;

	/// <summary>
	/// A UI root carrying the flow, with the given screens under it.
	/// </summary>
	private Transform MakeRoot()
	{
		_flow = Make<FlowFacade>("UIRoot");
		return _flow.transform;
	}

	/// <summary>
	/// A screen under the root whose widget fields each get a bare child named after the field.
	/// </summary>
	private T MakeScreen<T>(Transform root) where T : Component
	{
		T screen = Make<T>(typeof(T).Name, root);
		foreach (FieldInfo field in typeof(T).GetFields())
		{
			if (typeof(Component).IsAssignableFrom(field.FieldType) && field.GetValue(screen) == null)
			{
				GameObject widget = new GameObject(field.Name);
				widget.transform.parent = screen.transform;
				field.SetValue(screen, typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(field.FieldType).Invoke(widget, null));
			}
		}
		return screen;
	}

	[Fact]
	public void TitleHoldsUntilStartUpHasRunThenLogosFollow()
	{
		Transform root = MakeRoot();
		TitleLoader title = Make<TitleLoader>("TitleLoader", root);
		title._androidSplash = Make<UITexture>("_androidSplash", title.transform);
		title._androidSplash.enabled = false;
		Make<LoadingInitialisationPauser>("Pauser");

		Frames(2);
		Assert.Equal("FrontEndFlow.Title", _flow.CurrentLocation);
		Assert.True(title._androidSplash.enabled);
		Frames(140);
		Assert.Equal("FrontEndFlow.Title", _flow.CurrentLocation);
		Frames(20);
		Assert.Equal("FrontEndFlow.Logos", _flow.CurrentLocation);
		Assert.False(title.gameObject.activeInHierarchy);
	}

	[Fact]
	public void BootPlaysTheLogosThenLoadsUntilContinueIsPressed()
	{
		Transform root = MakeRoot();
		MakeScreen<TitleLoader>(root);
		Logos logos = MakeScreen<Logos>(root);
		logos._logosToDisplay = new Texture[] { new Texture2D(64, 32) };
		LoadingWQuote loading = MakeScreen<LoadingWQuote>(root);
		Make<TipsManager>("Tips");
		Make<QuoteManager>("Quotes");
		FlowFacade.SetFlowVariable("MainStartScreen", "Facebook");

		Frames(5);
		Assert.Equal("FrontEndFlow.Logos", _flow.CurrentLocation);
		Assert.Equal(64, logos._logoDisplayTexture.width);
		Frames(100);
		Assert.Equal("FrontEndFlow.Loading", _flow.CurrentLocation);
		Assert.NotEqual("", loading._quoteLabel.text);
		Assert.True(loading._continueButton.gameObject.activeInHierarchy);

		loading.onContinuePressed();
		Frames(3);
		Assert.Equal("FrontEndFlow.Facebook", _flow.CurrentLocation);
		Assert.False(LoadingWQuote.DO_PAUSE_LOADING);
		Assert.False(loading.gameObject.activeInHierarchy);
	}
}
