using UnityEngine;

/// <summary>
/// A screen the flow shows and hides. Showing activates it, snaps its transition widgets to their
/// start and tweens in those set to tween in by themselves; exiting tweens them all out, then
/// deactivates it. The flow drives the timing on real time, so screens also come and go at
/// timeScale 0.
/// </summary>
public class ScreenBase : MonoBehaviour
{
	protected bool _isVisible;

	private ScreenObjectTransitionWidget[] _widgets = new ScreenObjectTransitionWidget[0];

	// Each timer is negative while not running.
	private float _showTimer = -1f;
	private float _exitDelay = -1f;
	private float _exitTimer = -1f;

	/// <summary>
	/// Shown, with its show transition over.
	/// </summary>
	internal bool _pIsShowComplete
	{
		get { return _isVisible && _showTimer < 0f; }
	}

	/// <summary>
	/// The flow's way in: visible and active even where an override skips the base ShowScreen.
	/// </summary>
	internal void FlowShow()
	{
		_isVisible = true;
		gameObject.SetActive(true);
		ShowScreen();
	}

	public virtual void ShowScreen()
	{
		_isVisible = true;
		_exitDelay = -1f;
		_exitTimer = -1f;
		gameObject.SetActive(true);
		_widgets = GetComponentsInChildren<ScreenObjectTransitionWidget>();
		float tweenTime = 0f;
		for (int i = 0; i < _widgets.Length; i++)
		{
			_widgets[i].SetToTweenInStartPos();
		}
		for (int i = 0; i < _widgets.Length; i++)
		{
			if (_widgets[i].propertySets[0].autoTweenInOnScreenTransition)
			{
				_widgets[i].TweenIn(false);
				tweenTime = Mathf.Max(tweenTime, _widgets[i]._pTweenInTime);
			}
		}
		OnShowScreen();
		_showTimer = -1f;
		if (tweenTime > 0f)
		{
			_showTimer = tweenTime;
		}
		else
		{
			OnScreenShowComplete();
		}
	}

	protected virtual void OnShowScreen()
	{
	}

	protected virtual void OnScreenShowComplete()
	{
	}

	/// <summary>
	/// Starts the tween-out after additionalDelay seconds and returns how long the whole exit takes.
	/// The flow follows flowLinkOnComplete once every leaving screen's time has passed.
	/// </summary>
	public virtual float ExitScreen(string flowLinkOnComplete, float additionalDelay)
	{
		_isVisible = false;
		_showTimer = -1f;
		_exitDelay = additionalDelay;
		if (additionalDelay <= 0f)
		{
			beginTweenOut();
		}
		return Mathf.Max(additionalDelay, 0f) + tweenOutTime();
	}

	public virtual float getExitTime()
	{
		return tweenOutTime();
	}

	protected virtual void OnScreenExitComplete()
	{
	}

	/// <summary>
	/// Called by the flow once a frame with the real time passed.
	/// </summary>
	internal void UpdateTransition(float deltaTime)
	{
		if (_showTimer >= 0f)
		{
			_showTimer -= deltaTime;
			if (_showTimer < 0f)
			{
				OnScreenShowComplete();
			}
		}
		if (_exitDelay >= 0f)
		{
			_exitDelay -= deltaTime;
			if (_exitDelay < 0f)
			{
				beginTweenOut();
			}
		}
		else if (_exitTimer >= 0f)
		{
			_exitTimer -= deltaTime;
			if (_exitTimer < 0f)
			{
				OnScreenExitComplete();
				gameObject.SetActive(false);
			}
		}
	}

	private void beginTweenOut()
	{
		_exitDelay = -1f;
		for (int i = 0; i < _widgets.Length; i++)
		{
			_widgets[i].TweenOut(false);
		}
		_exitTimer = tweenOutTime();
	}

	private float tweenOutTime()
	{
		float time = 0f;
		for (int i = 0; i < _widgets.Length; i++)
		{
			time = Mathf.Max(time, _widgets[i]._pTweenOutTime);
		}
		return time;
	}
}
