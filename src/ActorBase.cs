using UnityEngine;

/// <summary>
/// The framework base of every battle unit: health, alive state, id, facing and the brain. The
/// per-frame step runs once a frame, whether it is reached as the Update message or through
/// ActorBaseProject.LateUpdate's base.Update().
/// </summary>
public abstract class ActorBase : MonoBehaviour
{
	private const float LOOK_HEIGHT = 1.5f;
	private const float LOOK_DISTANCE = 50f;
	private const float TURN_SPEED = 8f;

	private static int _nextIdActor = 0;

	public float _healthMaxBase = 100f;

	protected bool _alive = false;
	protected BrainActorBase _brain;
	protected Vector3 _actorLastPos;
	protected Vector3 _lookAtPosActual;

	private int _idActor;
	private float _health;
	private Vector3 _lookAtDir;
	private int _lastStepFrame = -1;

	public bool _pIsAlive
	{
		get { return _alive; }
	}

	public int _pIdActor
	{
		get { return _idActor; }
	}

	public float _pHealth
	{
		get { return _health; }
		set { _health = Mathf.Clamp(value, 0f, _pHealthMax); }
	}

	public float _pHealthMax
	{
		get { return _healthMaxBase; }
	}

	protected float _pHealthNormalised
	{
		get { return _health / _pHealthMax; }
	}

	protected Vector3 _pLookOrigin
	{
		get { return transform.position + Vector3.up * LOOK_HEIGHT; }
	}

	// A zero direction is ignored: callers pass normalised differences that can be zero.
	public Vector3 _pLookAtDir
	{
		get { return _lookAtDir; }
		set
		{
			if (value.sqrMagnitude > 0.0001f)
			{
				_lookAtDir = value;
			}
		}
	}

	public Vector3 _pTargetPos
	{
		get { return transform.position; }
	}

	protected BrainActorBase _pBrain
	{
		get { return _brain; }
	}

	public static ActorBase CreateActor(string prefabName, Vector3 position, Quaternion rotation)
	{
		GameObject actorObject = PrepopulatedObjectPool.Instance.getObject(prefabName, position);
		if (actorObject == null)
		{
			return null;
		}
		actorObject.transform.rotation = rotation;
		return actorObject.GetComponent<ActorBase>();
	}

	protected virtual void Awake()
	{
		_idActor = _nextIdActor++;
		CreateBrainForActorTypeClass();
	}

	protected virtual void Start()
	{
		Initialise();
	}

	protected void Update()
	{
		if (_lastStepFrame == Time.frameCount)
		{
			return;
		}
		_lastStepFrame = Time.frameCount;

		UpdateMovement();
		_brain.UpdateBehaviours();
		UpdateLook();
	}

	protected virtual void LateUpdate()
	{
	}

	private void FixedUpdate()
	{
		_brain.FixedUpdateBehaviours();
	}

	protected virtual void OnDestroy()
	{
		if (_brain != null)
		{
			_brain.ClearBehaviours();
		}
	}

	protected virtual void CreateBrainForActorTypeClass()
	{
		_brain = new BrainActorBase(this);
	}

	/// <summary>
	/// Runs on every enable and on Start, so it must be safe to repeat. Pushes nothing: the
	/// defaults are pushed by UpdateMovement once the unit is set up.
	/// </summary>
	public virtual void Initialise()
	{
		_alive = true;
		_brain.ClearBehaviours();
		_pHealth = _pHealthMax;
		_lookAtDir = Vector3.zero;
		_lookAtPosActual = _pLookOrigin + transform.forward * LOOK_DISTANCE;
	}

	protected virtual void UpdateMovement()
	{
	}

	// Notification only: the caller has already added the health.
	public virtual void OnHeal(float amount)
	{
	}

	public virtual void TakeDamage(float amount, Vector3 pos, Vector3 normal, int damagerActorId, bool quiet, int damageType)
	{
		_pHealth = _health - amount;
	}

	/// <summary>
	/// Final removal, after the alive flag is cleared. May be called from inside a behaviour's
	/// update.
	/// </summary>
	protected virtual void OnDeath(bool quiet = false)
	{
		_alive = false;
		_brain.ClearBehaviours();
		ReturnActor();
	}

	public virtual void ReturnActor()
	{
		Destroy(gameObject);
	}

	private void UpdateLook()
	{
		if (_lookAtDir.sqrMagnitude == 0f)
		{
			return;
		}
		Vector3 origin = _pLookOrigin;
		_lookAtPosActual = Vector3.Lerp(_lookAtPosActual, origin + _lookAtDir * LOOK_DISTANCE, Time.deltaTime * TURN_SPEED);
		Vector3 facing = _lookAtPosActual - origin;
		facing.y = 0f;
		if (facing.sqrMagnitude > 0.0001f)
		{
			transform.forward = facing.normalized;
		}
	}
}
