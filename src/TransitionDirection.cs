/// <summary>
/// Side a dialogue panel slides in from or out to. Serialized as an int in DialogueEntry.
/// </summary>
public enum TransitionDirection
{
	NONE,
	LEFT,
	RIGHT,
	BOTTOM
}
