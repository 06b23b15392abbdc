using UnityEngine;

public class StorySegments : ProjectScreenBase
{
	private static StorySegments _instance;
	public static StorySegments Instance
	{
		get { return _instance; }
	}

	public StoryButton[] _storyButtons;
	public Color _normalColour;
	public Color _newColour;

	private void Awake()
	{
		_instance = this;

		// The instance outlives scene loads. OnDestroy clears the static reference, so
		// StoryButton.OnPress sees null afterwards.
		DontDestroyOnLoad( gameObject );
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	public override void PollUpdate()
	{
		for(int i=0;i<_storyButtons.Length;i++)
		{
			if( _storyButtons[i] == null )
			{
				continue;
			}

			// This runs every poll, and each call flips the sprite, so scrolls with new content
			// blink.
			if( ScrollManager.Instance.hasScrollUnviewedContent(i) )
			{
				_storyButtons[i].HighlightUnviewedContent();
			}
		}
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		for(int i=0;i<_storyButtons.Length;i++)
		{
			if( _storyButtons[i] == null )
			{
				continue;
			}

			_storyButtons[i].reset( i );
		}
	}

	public void OnScrollPressed( int scrollIndex )
	{
		// Storing the challenge count stops this scroll from blinking on later polls.
		ScrollManager.Instance.scrollWasViewed( scrollIndex );

		StorySegmentScroll.SCROLL_INDEX = scrollIndex;

		navigate( "StorySegmentScroll", false );
	}

	public override void OnBackPressed()
	{
		BaseBuilding.Instance.suspendRaycast();

		SoundGUIBack();

		navigate( "Back", false );
	}
}
