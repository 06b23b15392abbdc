/*
 * Serializable, named sequence of dialogue entries that DialogueManager looks up by name.
 */
using UnityEngine;
[System.Serializable]
public class DialogueChain
{
	public string _name;
	public DialogueEntry[] _chain;
}
