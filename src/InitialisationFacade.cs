using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One ordered queue of start-up steps, run strictly one at a time. The facade creates itself on
/// first use, so a step that wakes before anything else still finds it.
/// </summary>
public class InitialisationFacade : MonoBehaviour
{
	private static InitialisationFacade _instance;

	private List<InitialisationObject> _queue = new List<InitialisationObject>();

	// The step at the head of the queue has been started and is being polled.
	private bool _headStarted;

	public static InitialisationFacade Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject facadeObject = new GameObject("InitialisationFacade");
				DontDestroyOnLoad(facadeObject);
				_instance = facadeObject.AddComponent<InitialisationFacade>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// True while no step is waiting or running.
	/// </summary>
	public bool _pIsComplete
	{
		get { return _queue.Count == 0; }
	}

	public void addToQueue(InitialisationObject step)
	{
		_queue.Add(step);
	}

	/// <summary>
	/// Drops the step whether it is waiting, running or done, so the queue goes on without it.
	/// </summary>
	public void removeFromQueue(InitialisationObject step)
	{
		int index = _queue.IndexOf(step);
		if (index < 0)
		{
			return;
		}
		if (index == 0)
		{
			_headStarted = false;
		}
		_queue.RemoveAt(index);
	}

	private void Update()
	{
		// Steps that finish at once are run through in the same frame; the first one still
		// running ends the frame's work.
		while (_queue.Count > 0)
		{
			InitialisationObject step = _queue[0];
			if (!_headStarted)
			{
				_headStarted = true;
				step.startInitialising();
			}
			if (step.updateInitialisation() != InitialisationState.FINISHED)
			{
				return;
			}
			removeFromQueue(step);
		}
	}
}
