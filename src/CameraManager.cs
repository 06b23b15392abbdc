/*
 * Drives a camera rig each frame, either through one of three zoom camera states or by easing it
 * to a target point. Awake registers the singleton and builds the states in side-on, iso, top-down
 * order. Update tracks left-mouse drags to flag whether the camera was moved. It then runs any
 * active tween, or, unless the flow is on a shop screen or the tutorial locks the camera, updates
 * the current state and clamps X and Z to fixed bounds. changeCamera exits the current state,
 * steps the index and enters the new state.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour 
{
	// Constants
	private const float CONSTRAINT_X_MIN = -25f;
	private const float CONSTRAINT_X_MAX = 45f;
	private const float CONSTRAINT_Z_MIN = -33f;
	private const float CONSTRAINT_Z_MAX = 5f;
	// Singleton Instance
	private static CameraManager _instance;
	// Public Variables
	public CameraState_Zoom _sideOnCam;
	public CameraState_Zoom _isoCam;
	public CameraState_Zoom _topDownCam;
	public float _killCamMoviInTime = 2f;
    public float _killCamInTime = 1f;
    public float _killCamMoveOutTime = 2f;
    public float _killCamHeight = 3f;
	public bool _doUseKillCam = false;
    public Camera _gameCamera = null;
	// Private Variables
	private string _currentCameraTypeName = string.Empty;
	private CameraState[] _cameraStates;
	private KillCamState _killCamState;
	private float _killCamStageTime;

	private bool _isUsingKillCam = false;
	private Vector3 _killCamViewPosition;
	private Vector3 _killCamViewRotation;
	private Vector3 _killCamStartPos;

	private bool _isTweening = false;
	private Vector3 _tweenStartPos;
	private Vector3 _tweenEndPos;
	private float _tweenDuration;
	private float _tweenStartTime;
	private Easing.EaseType _tweenEase;

	/// <summary>
	/// Starts at 1 to match the state Start enters directly, so the recorded name is the iso
	/// state's.
	/// </summary>
	private int _currentCamIndex = 1;

    private bool _consideredAltered = false;
    private float _moveDist = 0f;
    private bool _moveIsLive = false;
    private Vector3 _lastKnownPos = Vector3.zero;
    private float _lastMoveDelta = 0f;

	public static CameraManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public bool _pConsideredAltered
	{
		get { return _consideredAltered; }
	}

	public bool _pConsideredMoving
	{
		// True while a drag is held, or while a tween runs and the last frame moved by a nonzero
		// amount.
		get { return _moveIsLive || (_isTweening && !Mathf.Approximately(_lastMoveDelta, 0f)); }
	}
	
	void Awake()
	{
		_instance = this;
		_cameraStates = new CameraState[] { _sideOnCam, _isoCam, _topDownCam };
	}

	void OnDestroy() {
		_instance = null;
	}
	
	void Start() 
	{
		if(_gameCamera != null && _cameraStates.Length > 0) 
		{
			_cameraStates[1].EnterState(_gameCamera);
			_currentCameraTypeName = _cameraStates[_currentCamIndex]._stateName;
		}
	}
	
	void Update() 
	{
		if(Input.GetKeyDown(KeyCode.Mouse0))
        {
            // A new press restarts drag tracking from the current position, so movement from
            // earlier drags is not counted.
            _consideredAltered = false;
            _moveDist = 0f;
            _lastKnownPos = transform.position;
            _moveIsLive = true;
        }

        if(Input.GetKeyUp(KeyCode.Mouse0))
        {
            _moveIsLive = false;
        }

        // Squared movement since the previous frame, taken every frame even with no drag, so
        // _pConsideredMoving can use it during tweens.
        _lastMoveDelta = (_lastKnownPos - transform.position).sqrMagnitude;

        if(_moveIsLive)
        {
            _moveDist += _lastMoveDelta;

            // Sums squared per-frame steps, not distance: five frames of 0.3 units add 5 × 0.09 =
            // 0.45 and count as altered, but fifty frames of 0.05 units add only 0.125, so a slow
            // 2.5-unit drag does not.
            if(_moveDist >= 0.25f)
            {
                _consideredAltered = true;
            }
        }

        // Stored after the delta so the next frame measures only its own movement.
        _lastKnownPos = transform.position;

        // While tweening, the shop and tutorial checks, the state update and the clamping are all
        // skipped, so the tween alone sets the position.
        if (_isTweening) {
			UpdateTween();
		} else {
            string currentLocation = Facades<FlowFacade>.Instance.CurrentLocation;

            if (currentLocation == WAITING_FOR_SHOP_SCREEN || currentLocation == PURCHASE_FAILED_SCREEN ||
                currentLocation == SHOP_SCREEN)
            {
                return;
            }

            if (InGameTutorial._pInstance != null && !InGameTutorial._pInstance._pPlayerCanMoveCamera)
            {
                return;
            }

            if (_isUsingKillCam)
            {
                UpdateKillCam();
            }
            else
            {
                _cameraStates[_currentCamIndex].Update(RealTime.deltaTime);
            }
            // Runs after the state moves the camera, so whatever the state does, X and Z end
            // within the bounds.
            UpdateConstraints();
		}
	}


	public void TweenTo(Vector3 position, float duration, Easing.EaseType easeType) {
		
		_isTweening = true;
		_tweenStartPos = transform.position;
		_tweenEndPos = position;
		_tweenDuration = duration;
		// Timed with Time.time, so tween progress follows scaled game time.
		_tweenStartTime = Time.time;
		_tweenEase = easeType;

	}
	
	public void changeCamera(bool doNext) 
	{

        _cameraStates[_currentCamIndex].ExitState();
		
		// Steps one state forward or back; with three states the index range passed is 0 to 2.
		_currentCamIndex = Utils.Wrap(_currentCamIndex + (doNext ? 1 : -1), 0, _cameraStates.Length - 1);
		
        _cameraStates[_currentCamIndex].EnterState(_gameCamera);
		
		_currentCameraTypeName = _cameraStates[_currentCamIndex]._stateName;

    }

	public void killInProgress(int attackerId, int victimId) 
	{
	}

	private void UpdateKillCam() {

		if(!_isUsingKillCam) return;
	}

	private void UpdateConstraints() {

		Vector3 camPos = transform.position;
		// Only X and Z are clamped; the state keeps full control of height.
		camPos.x = Mathf.Clamp(camPos.x, CONSTRAINT_X_MIN, CONSTRAINT_X_MAX);
		camPos.z = Mathf.Clamp(camPos.z, CONSTRAINT_Z_MIN, CONSTRAINT_Z_MAX);
		transform.position = camPos;

	}

	private void UpdateTween() {
		float elapsedTime = Time.time - _tweenStartTime;
		
		// At or past the duration it snaps to the end point and stops tweening, so a zero-duration
		// tween jumps in one frame.
		if(elapsedTime >= _tweenDuration) {
			transform.position = _tweenEndPos;
			_isTweening = false;
		} else {
			Vector3 curPos = Easing.Ease(_tweenEase, elapsedTime, _tweenDuration, _tweenStartPos, _tweenEndPos);
			transform.position = curPos;
		}
	}

	private enum KillCamState {
		MOVING_IN,
		IN,
		MOVING_OUT
	}

	public string CurrentCameraTypeName
	{
		get
		{
		    return _currentCameraTypeName;
		}
	}

	/// <summary>
	/// Flow location paths checked in Update; while the flow is at any of them the camera state
	/// does not update.
	/// </summary>
	private readonly string WAITING_FOR_SHOP_SCREEN = "FrontEndFlow.BattleFlow.BattleShopFlow.WaitingForShop";
	private readonly string PURCHASE_FAILED_SCREEN = "FrontEndFlow.BattleFlow.BattleShopFlow.PurchaseFailed";
	private readonly string SHOP_SCREEN = "FrontEndFlow.BattleFlow.BattleShopFlow.BattleShopFlow";
}
