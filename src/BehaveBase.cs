/// <summary>
/// One behaviour in a brain's stack. The brain attaches it, then calls InitialiseData; the
/// per-frame hooks run only while it is the top of its stack (not paused) and has an owner.
/// </summary>
public abstract class BehaveBase
{
	protected int _behave;
	protected bool _paused;
	private BrainActorBase _ownerBrain;

	protected BehaveBase()
	{
	}

	public int _pBehave
	{
		get { return _behave; }
	}

	protected BrainActorBase _pOwnerBrain
	{
		get { return _ownerBrain; }
	}

	protected bool _pHasOwner
	{
		get { return _ownerBrain != null && _ownerBrain._pOwnerActor != null; }
	}

	protected virtual bool _pShouldUpdate
	{
		get { return !_paused && _pHasOwner; }
	}

	public abstract void InitialiseData();
	protected abstract void OnUpdate();
	protected abstract void OnFixedUpdate();
	protected abstract void OnLateUpdate();
	protected abstract void OnShutdown();
	protected abstract void OnPause();
	protected abstract void OnUnPause();
	public abstract void OnDrawGizmos();

	// Drivers called by the brain
	public void Attach(BrainActorBase brain, int behaviour)
	{
		_ownerBrain = brain;
		// The brain's id wins over the one the constructor wrote, so pops and lookups match the push.
		_behave = behaviour;
		_paused = false;
	}

	public void Update()
	{
		if (_pShouldUpdate)
		{
			OnUpdate();
		}
	}

	public void FixedUpdate()
	{
		if (_pShouldUpdate)
		{
			OnFixedUpdate();
		}
	}

	public void LateUpdate()
	{
		if (_pShouldUpdate)
		{
			OnLateUpdate();
		}
	}

	public void DrawGizmos()
	{
		if (_pHasOwner)
		{
			OnDrawGizmos();
		}
	}

	public void Pause()
	{
		_paused = true;
		OnPause();
	}

	public void UnPause()
	{
		_paused = false;
		OnUnPause();
	}

	// The owner is still set during OnShutdown, so movers can restore their agent's speed.
	public void Shutdown()
	{
		OnShutdown();
		_ownerBrain = null;
	}
}
