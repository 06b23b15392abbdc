/// <summary>
/// State of one start-up step in the InitialisationFacade queue.
/// </summary>
public enum InitialisationState
{
	NOT_STARTED,
	INITIALISING,
	FINISHED
}
