using UnityEngine;

/// <summary>
/// A camera mode that also zooms: a two-finger pinch moves the camera along its view, kept
/// between _minHeight and _maxHeight.
/// </summary>
[System.Serializable]
public class CameraState_Zoom : CameraState
{
	public float _minHeight = 10f;
	public float _maxHeight = 40f;
	// World units moved along the view per pixel the fingers spread or close.
	public float _zoomSpeed = 0.05f;

	private float _lastPinch = -1f;

	public override void ExitState()
	{
		base.ExitState();
		_lastPinch = -1f;
	}

	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
		if (_cam == null || Input.touchCount < 2)
		{
			_lastPinch = -1f;
			return;
		}
		float pinch = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);
		if (_lastPinch >= 0f)
		{
			Vector3 pos = _cam.transform.position + _cam.transform.forward * ((pinch - _lastPinch) * _zoomSpeed);
			if (pos.y >= _minHeight && pos.y <= _maxHeight)
			{
				_cam.transform.position = pos;
			}
		}
		_lastPinch = pinch;
	}
}
