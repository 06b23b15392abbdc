using UnityEngine;

/// <summary>
/// One camera mode: the pose the camera takes on entering it, and one-finger drag to pan over the
/// ground (x/z). Updated by CameraManager on real time, so it also runs while the game is paused.
/// </summary>
[System.Serializable]
public class CameraState
{
	public string _stateName;
	public Vector3 _position;
	public Vector3 _rotation;
	// World units the camera moves per pixel of drag.
	public float _panSpeed = 0.05f;

	protected Camera _cam;

	private bool _dragging = false;
	private Vector2 _lastTouchPos;

	public virtual void EnterState(Camera cam)
	{
		_cam = cam;
		_cam.transform.position = _position;
		_cam.transform.eulerAngles = _rotation;
	}

	public virtual void ExitState()
	{
		_cam = null;
		_dragging = false;
	}

	public virtual void Update(float deltaTime)
	{
		if (_cam == null || Input.touchCount != 1)
		{
			_dragging = false;
			return;
		}
		Vector2 touchPos = Input.touches[0].position;
		if (_dragging)
		{
			// The ground follows the finger, so the camera moves the other way.
			Vector3 pos = _cam.transform.position;
			pos.x -= (touchPos.x - _lastTouchPos.x) * _panSpeed;
			pos.z -= (touchPos.y - _lastTouchPos.y) * _panSpeed;
			_cam.transform.position = pos;
		}
		_lastTouchPos = touchPos;
		_dragging = true;
	}
}
