// Stands in for NGUI's UIButton: onClick holds what a click calls (the host's press runs it); a disabled button is
// tinted grey and takes no clicks; its normal sprite is shown on the UISprite of its own GameObject.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool _isEnabled = true;
	Color _defaultColor = Color.white;
	string _normalSprite;

	// As in NGUI, a switched-off component also reads as not enabled.
	public bool isEnabled
	{
		get { return enabled && _isEnabled; }
		set
		{
			if (_isEnabled == value)
			{
				return;
			}
			_isEnabled = value;
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				if (!value)
				{
					_defaultColor = widget.color;
				}
				widget.color = value ? _defaultColor : Color.gray;
			}
		}
	}

	public string normalSprite
	{
		get
		{
			UISprite sprite = GetComponent<UISprite>();
			if (_normalSprite == null && sprite != null)
			{
				_normalSprite = sprite.spriteName;
			}
			return _normalSprite;
		}
		set
		{
			_normalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.spriteName = value;
			}
		}
	}
}
