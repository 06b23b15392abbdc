using UnityEngine;

/// <summary>
/// A start-up step. It joins the InitialisationFacade queue in Awake, also when added at run time,
/// and the facade runs it when its turn comes: startInitialising once, then updateInitialisation
/// every frame until it reports FINISHED.
/// </summary>
public abstract class InitialisationObject : MonoBehaviour
{
	protected InitialisationState _currentState;

	protected virtual void Awake()
	{
		InitialisationFacade.Instance.addToQueue(this);
	}

	/// <summary>
	/// May be called again on a step that has finished (ConnectionLost retries).
	/// </summary>
	public virtual void startInitialising()
	{
		_currentState = InitialisationState.INITIALISING;
	}

	public virtual InitialisationState updateInitialisation()
	{
		return _currentState;
	}
}
