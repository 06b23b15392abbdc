using UnityEngine;

/// <summary>
/// Shows one story scroll: its title and its three paragraphs. SCROLL_INDEX is set before the flow
/// comes here (from the scroll list, or from a won battle).
/// </summary>
public class StorySegmentScroll : ProjectScreenBase
{
	public static int SCROLL_INDEX = 0;

	public UILabel _titleLabel;
	public UILabel _bodyLabel;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		_titleLabel.text = ScrollManager.Instance.getLocalTitle(SCROLL_INDEX);
		ScrollData scroll = ScrollManager.Instance.getScrollData(SCROLL_INDEX);
		if (scroll == null)
		{
			_bodyLabel.text = "";
			return;
		}
		_bodyLabel.text = LocalisationFacade.Instance.GetString(scroll._localisedBodyKeyOne) + "\n\n"
			+ LocalisationFacade.Instance.GetString(scroll._localisedBodyKeyTwo) + "\n\n"
			+ LocalisationFacade.Instance.GetString(scroll._localisedBodyKeyThree);
	}
}
