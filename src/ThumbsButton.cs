using UnityEngine;

public class ThumbsButton : MonoBehaviour {

	public UIButton			_button;
	public UISprite			_icon;
	/// <summary>
	/// Static, so every ThumbsButton shares one enabled flag, and _pIsEnabled reports whichever
	/// instance called setEnabled last.
	/// </summary>
	private static bool 				_isEnabled = false;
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
