using UnityEngine;

/// <summary>
/// Tweens a UI element in and out: its local position, scale and alpha, from the current property
/// set's start values to its final ones. It runs on real time, so it moves while the game is paused.
/// </summary>
public class ScreenObjectTransitionWidget : MonoBehaviour
{
	[System.Serializable]
	public class PropertySet
	{
		public string name = "Default";
		public bool autoTweenInOnScreenTransition = true;
		public Vector3 startPosition;
		public Vector3 finalPosition;
		public Vector3 startScale = Vector3.one;
		public float startAlpha = 1f;
		public float scaleInDelay;
		public float colorInDelay;
		public float duration = 0.3f;
		public Easing.EaseType easeType = Easing.EaseType.InOutQuad;
	}

	public PropertySet[] propertySets = new PropertySet[] { new PropertySet() };

	private int _currentSet;
	private float _elapsed;
	private bool _isTweening;
	private bool _isTweeningIn;

	public PropertySet _pCurrentPropertySet
	{
		get { return propertySets[_currentSet]; }
	}

	/// <summary>
	/// Seconds a tween-in takes, delays included.
	/// </summary>
	public float _pTweenInTime
	{
		get { return _pCurrentPropertySet.duration + Mathf.Max(_pCurrentPropertySet.scaleInDelay, _pCurrentPropertySet.colorInDelay); }
	}

	public float _pTweenOutTime
	{
		get { return _pCurrentPropertySet.duration; }
	}

	public void SetToTweenInStartPos()
	{
		transform.localPosition = _pCurrentPropertySet.startPosition;
	}

	public void SetToTweenInStartScale()
	{
		transform.localScale = _pCurrentPropertySet.startScale;
	}

	public void SetToTweenInStartColor()
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.alpha = _pCurrentPropertySet.startAlpha;
		}
	}

	/// <summary>
	/// With instant true the element jumps to its final values.
	/// </summary>
	public void TweenIn(bool instant = false)
	{
		startTween(true, instant);
	}

	public void TweenOut(bool instant)
	{
		startTween(false, instant);
	}

	public bool TryChangeSet(string setName)
	{
		for (int i = 0; i < propertySets.Length; i++)
		{
			if (propertySets[i].name == setName)
			{
				_currentSet = i;
				return true;
			}
		}
		return false;
	}

	private void startTween(bool tweenIn, bool instant)
	{
		_isTweeningIn = tweenIn;
		_isTweening = true;
		_elapsed = instant ? _pTweenInTime : 0f;
		apply();
	}

	private void Update()
	{
		if (!_isTweening)
		{
			return;
		}
		_elapsed += RealTime.deltaTime;
		apply();
	}

	/// <summary>
	/// A tween-out runs the tween-in backwards, without its delays.
	/// </summary>
	private void apply()
	{
		PropertySet set = _pCurrentPropertySet;
		float positionTime = _elapsed;
		float scaleTime = _isTweeningIn ? _elapsed - set.scaleInDelay : _elapsed;
		float colorTime = _isTweeningIn ? _elapsed - set.colorInDelay : _elapsed;
		transform.localPosition = Vector3.Lerp(set.startPosition, set.finalPosition, progress(positionTime));
		transform.localScale = Vector3.Lerp(set.startScale, Vector3.one, progress(scaleTime));
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
		{
			widget.alpha = Mathf.Lerp(set.startAlpha, 1f, progress(colorTime));
		}
		if (_elapsed >= (_isTweeningIn ? _pTweenInTime : _pTweenOutTime))
		{
			_isTweening = false;
		}
	}

	/// <summary>
	/// Eased share of the way in (1 is fully in), for a part that has run for time seconds.
	/// </summary>
	private float progress(float time)
	{
		float t = Mathf.Clamp01(time / _pCurrentPropertySet.duration);
		float eased = Easing.Ease(_pCurrentPropertySet.easeType, t);
		return _isTweeningIn ? eased : 1f - eased;
	}
}
