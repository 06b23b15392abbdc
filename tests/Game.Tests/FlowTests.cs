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
}
