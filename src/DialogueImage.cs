/// <summary>
/// Identifies a dialogue portrait, which DialogueImageTexture maps to a sprite name.
/// </summary>
public enum DialogueImage {
	NONE
};
