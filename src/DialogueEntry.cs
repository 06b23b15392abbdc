/*
 * One serializable dialogue step, holding left and right portraits, a localisation key, and the
 * direction and time of its in and out transitions.
 */
using UnityEngine;

[System.Serializable]
public class DialogueEntry
{
	public DialogueImage _leftDialogueImage;
	public DialogueImage _rightDialogueImage;
	public string _localisationId = string.Empty;
	public TransitionDirection _inTransition;
	public float _inTransitionTime = 0.5f;
	public TransitionDirection _outTransition;
	public float _outTransitionTime = 0.25f;
}
