using UnityEngine;

public class StoryButton : MonoBehaviour
{
	private const string IMG_BASE = "story";
	
	private const string IMG_STATE_LOCKED = "Locked";
	private const string IMG_STATE_UNREAD = "Unread";
	private const string IMG_STATE_READ = "Read";

	public UIButton _button;

	public UILabel _nameLabel;
	public UISprite _stateImage;

	private int _scrollIndex;

	public void reset( int scrollIndex )
	{
		// The index is stored before the null check, so OnPress still reports it.
		_scrollIndex = scrollIndex;

		if( _button == null )
		{
			return;
		}

		bool isLocked = ScrollManager.Instance.isScrollLocked( scrollIndex );

		if( isLocked )
		{
			_stateImage.spriteName = IMG_BASE + IMG_STATE_LOCKED;
		}

		_nameLabel.gameObject.SetActive( !isLocked );

		if( !isLocked )
		{
			bool hasUnviewedContent = ScrollManager.Instance.hasScrollUnviewedContent(scrollIndex);

			_stateImage.spriteName = IMG_BASE + ( hasUnviewedContent ? IMG_STATE_UNREAD : IMG_STATE_READ );
		}

		// A locked scroll stays disabled and cannot be opened.
		_button.isEnabled = !isLocked;
	}

	public void OnPress()
	{
		ProjectScreenBase.SoundGUIPress();

		if( StorySegments.Instance == null )
		{
			return;
		}

		StorySegments.Instance.OnScrollPressed( _scrollIndex );
	}

	public void HighlightUnviewedContent()
	{
		// Each call swaps read and unread, so repeated polling makes the icon blink.
		_stateImage.spriteName = ( _stateImage.spriteName == IMG_BASE + IMG_STATE_READ ? IMG_BASE + IMG_STATE_UNREAD : IMG_BASE + IMG_STATE_READ );
	}
}
