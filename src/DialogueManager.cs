/*
 * Scene-persistent singleton that holds the configured dialogue chains and portrait mappings and
 * searches them linearly, by chain name or by portrait identifier. Awake keeps the object across
 * scene loads and publishes it through Instance, and OnDestroy clears Instance. Each lookup
 * returns the first match, or null.
 */
using UnityEngine;

public class DialogueManager : MonoBehaviour {
	
	private static DialogueManager _instance;
	public static DialogueManager Instance
	{
		get
		{
			return _instance;	
		}
	}
	public DialogueChain[] _dialogueChains;
	public DialogueImageTexture[] _imageTextures;
	
	void Awake()
	{
		DontDestroyOnLoad( gameObject );
		_instance = this;
	}
	
	void OnDestroy()
	{
		_instance = null;	
	}
	
	
	public DialogueChain getDialogueChain(string chainId){
		for (int i = 0; i < _dialogueChains.Length; i++)
		{
			// The first chain whose name matches wins, so a later chain with the same name is
			// never returned.
			if (_dialogueChains[i]._name == chainId)
			{
				return _dialogueChains[i];	
			}
		}
		
		return null;
	}
	
	public string getDialogueTexture(DialogueImage imageEnum)
	{
		for (int i = 0; i < _imageTextures.Length; i++)
		{
			// Null slots are skipped, and the first entry whose identifier matches is returned.
			if (_imageTextures[i] != null && _imageTextures[i]._imageId == imageEnum)
			{
				return _imageTextures[i]._imageName;	
			}
		}
		
		return null;
	}
	
	public string getDialogueUnitName(DialogueImage imageEnum)
	{
		for (int i = 0; i < _imageTextures.Length; i++)
		{
			if (_imageTextures[i] != null && _imageTextures[i]._imageId == imageEnum)
			{
				return _imageTextures[i]._displayNameLocalID;	
			}
		}
		
		return null;
	}
	
	public void setDialogueImage(ref UISprite uiSprite, DialogueImage image)
	{
		// Receives null when the image has no mapping.
		uiSprite.spriteName = getDialogueTexture(image);
	}	
}
