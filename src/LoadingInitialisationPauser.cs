/*
 * Holds initialisation in the INITIALISING state until more than _delayTime seconds of RealTime
 * have passed since startInitialising, then reports FINISHED on the next update.
 */
using UnityEngine;
using System.Collections;	// Required to use Coroutines

public class LoadingInitialisationPauser : InitialisationObject 
{
	public float _delayTime = 5.0f;
	private float _startTime = -1.0f;

	public override void startInitialising()
	{
		base._currentState = InitialisationState.INITIALISING;
		_startTime = RealTime.time;
	}
	
	public override InitialisationState updateInitialisation()
	{
		if (RealTime.time - _startTime > _delayTime)
		{
			base._currentState = InitialisationState.FINISHED;
		}

		return _currentState;
	}
}
