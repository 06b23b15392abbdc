/// <summary>
/// Where DialogeOverlay's panel is in its slide.
/// </summary>
public enum DialogueState
{
	OUT,
	MOVING_IN,
	IN,
	MOVING_OUT
}
