/*
 * Persistent singleton initialisation step for the Unibill billing library. Without validated time
 * it finishes at once. Otherwise it subscribes to the ready event, starts Unibiller and stays
 * INITIALISING until that event arrives.
 */
using UnityEngine;

public class UnibillInitialiser : InitialisationObject
{
	static UnibillInitialiser _instance;
	public static UnibillInitialiser Instance { get { return _instance; } }

	void Awake()
	{
		base.Awake();
		DontDestroyOnLoad( gameObject );
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public override void startInitialising()
	{
		if(!TimeManager.Instance._pHasValidatedTime)
		{
			_currentState = InitialisationState.FINISHED;
			return;
		}

		_currentState = InitialisationState.INITIALISING;
		// The handler is subscribed before Initialise so that a ready event raised during the call
		// is not missed.
		Unibiller.onBillerReady += onBillerReady;
		Unibiller.Initialise();
	}

	void onBillerReady( UnibillState state )
	{
		// The reported state is not inspected; any ready event ends the step.
		_currentState = InitialisationState.FINISHED;
	}
}
