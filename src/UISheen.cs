using UnityEngine;

/// <summary>
/// A one-shot glint: the sheen widget shows and slides across its button from _fromX to _toX
/// (local x), then hides again. Runs on real time.
/// </summary>
public class UISheen : MonoBehaviour
{
	public UIWidget _sheen;
	public float _fromX = -100f;
	public float _toX = 100f;
	public float _duration = 0.5f;

	private float _startTime;
	private bool _playing = false;

	public void Play()
	{
		_startTime = RealTime.time;
		_playing = true;
		_sheen.alpha = 1f;
	}

	void Update()
	{
		if (!_playing)
		{
			return;
		}
		float fraction = (RealTime.time - _startTime) / _duration;
		Vector3 pos = _sheen.transform.localPosition;
		pos.x = Mathf.Lerp(_fromX, _toX, fraction);
		_sheen.transform.localPosition = pos;
		if (fraction >= 1f)
		{
			_playing = false;
			_sheen.alpha = 0f;
		}
	}
}
