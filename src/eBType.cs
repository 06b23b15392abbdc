/// <summary>
/// The kinds of behaviour stack a brain keeps; the top of each stack runs every frame.
/// </summary>
public enum eBType
{
	MOVE,
	ATTACK,
	MISC,
}
