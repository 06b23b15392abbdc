/*
 * Serializable mapping from a portrait identifier to its sprite name and its display-name
 * localisation key.
 */
using UnityEngine;
[System.Serializable]
public class DialogueImageTexture
{
	public DialogueImage _imageId;
	public string _imageName;
	public string _displayNameLocalID;	
}
