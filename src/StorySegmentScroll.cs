using UnityEngine;

/// <summary>
/// Shows one story scroll: its title and a paragraph for each objective met in its level. SCROLL_INDEX
/// is set before the flow comes here (from the scroll list, or from a won battle).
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
		// Each objective met in the scroll's level shows one more paragraph.
		string[] bodyKeys = { scroll._localisedBodyKeyOne, scroll._localisedBodyKeyTwo, scroll._localisedBodyKeyThree };
		int paragraphs = ChallengeManager._pInstance.GetBattleInfo(scroll._linkedMission)._pNumChallengesComplete;
		_bodyLabel.text = "";
		for (int i = 0; i < paragraphs && i < bodyKeys.Length; i++)
		{
			_bodyLabel.text += (i > 0 ? "\n\n" : "") + LocalisationFacade.Instance.GetString(bodyKeys[i]);
		}
	}
}
