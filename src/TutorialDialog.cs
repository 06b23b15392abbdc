using UnityEngine;

/// <summary>
/// The fort tutorial's dialog. While DISABLE_ALL_BUTTONS is true every fort button and building
/// tap is locked.
/// </summary>
public class TutorialDialog : MonoBehaviour
{
	public static bool DISABLE_ALL_BUTTONS = false;
}
