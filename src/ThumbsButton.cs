/*
 * Wraps a button and its icon so one call enables or disables both, tints the icon to match, and
 * keeps the last state for readers of _pIsEnabled.
 */
using UnityEngine;

public class ThumbsButton : MonoBehaviour {

	public UIButton			_button;
	public UISprite			_icon;
	/// <summary>
	/// The state this button's setEnabled last gave it.
	/// </summary>
	private bool 				_isEnabled = false;
	public bool _pIsEnabled{
		get{
			return _isEnabled;
		}
	}
	public void setEnabled(bool isEnabled) {
		PersonalLogs.KayLog("SET ENABLED THUMB: ==========================" + isEnabled);
		_isEnabled = isEnabled;
		_button.isEnabled = isEnabled;
		_icon.color = isEnabled ? GameDefines.GlobalDefines.COLOR_NORMAL : GameDefines.GlobalDefines.COLOR_DISABLED;
	}
}
