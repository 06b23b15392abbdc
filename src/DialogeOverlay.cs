/*
 * Shows a chain of dialogue entries from DialogueManager one at a time on a panel that slides in
 * and out. OnShowScreen loads the chain named by the static _nextDialogue, records the panel's
 * resting position on first use, and shows the first entry. Update animates the MOVING_IN and
 * MOVING_OUT states by easing between an off-screen position and the resting position, using
 * RealTime.deltaTime. OnNextPressed starts the move-out. Once the panel is out, the next entry is
 * shown, or OnDialogueComplete navigates away after the last one.
 */
using UnityEngine;

public class DialogeOverlay : ProjectScreenBase
{
	public UISprite _panelBackground;
	public UILabel _dialogueLabel;
	public UILabel _nameLabel;
	public UISprite _leftImageLabel;
	public UISprite _rightImageLabel;
	public Transform panelMovableElement;
	public Transform leftSideAnchor;
	public Transform rightSideAnchor;
	public Transform bottomAnchor;
	/// <summary>
	/// -1 marks the resting position as not yet captured; OnShowScreen records it the first time it
	/// runs.
	/// </summary>
	private float _inYPos = -1f;
	private string _localisedStringToDisplay;
	private int _currentChainIndex;
	private DialogueState _currentState = DialogueState.OUT;
	private float _inXPos;
	private float _outXPos;
	private float _outYPos;
	private const string FALL_BACK_DIALOGUE = "Level_02";
	private float _transitionTimer;
	private DialogueChain _currentChain;
	private DialogueEntry _currentEntry;

	/// <summary>
	/// OnShowScreen reads this static chain name, which defaults to the fallback id.
	/// </summary>
	public static string _nextDialogue = FALL_BACK_DIALOGUE;

    protected override void Update()
    {
		base.Update();
		
		if(_currentState == DialogueState.MOVING_IN)
		{
			_transitionTimer -= RealTime.deltaTime;
			// The timer counts down from the entry's transition time, so percent rises from 0 to
			// 1. For example, with a time of 0.5 and a timer of 0.125, percent is 0.75. The clamp
			// holds it at 1 once the timer goes below zero.
			float percent = 1.0f-Mathf.Clamp01(_transitionTimer/_currentEntry._inTransitionTime);
			percent = Easing.Ease(Easing.EaseType.ELASTIC, percent);
			
			movePanelHorizontally(Mathf.Lerp(_outXPos,_inXPos,percent));
			movePanelVertically(Mathf.Lerp(_outYPos,_inYPos,percent));
			
			if(_transitionTimer <= 0)
			{
				_currentState = DialogueState.IN;
			}
		}
		else if(_currentState == DialogueState.MOVING_OUT)
		{
			_transitionTimer -= RealTime.deltaTime;
			float percent = 1.0f-Mathf.Clamp01(_transitionTimer/_currentEntry._outTransitionTime);
			percent = Easing.Ease(Easing.EaseType.BACKWARDS, percent);
			
			movePanelHorizontally(Mathf.Lerp(_inXPos,_outXPos,percent));
			movePanelVertically(Mathf.Lerp(_inYPos,_outYPos,percent));
			
			if(_transitionTimer <= 0)
			{
				_currentState = DialogueState.OUT;
				// Reaching OUT moves straight on to the next entry or to completion.
				OnDialogueMovedOut();
			}
		}
    }

    protected override void OnShowScreen()
    {
		base.OnShowScreen();
		
		_currentChain = DialogueManager.Instance.getDialogueChain(_nextDialogue);
		// A null, missing or empty chain completes at once without showing any entry.
		if(_currentChain == null || _currentChain._chain == null || _currentChain._chain.Length == 0 )
		{
			OnDialogueComplete();
			return;
		}
		
		if(_inYPos == -1)
		{
			_inYPos = panelMovableElement.localPosition.y;
			_inXPos = panelMovableElement.localPosition.x;
		}
		
		// Starts at -1 so that the increment in ShowNextDialogue lands on index 0.
		_currentChainIndex = -1;
		ShowNextDialogue();
    }
    
    public void OnNextPressed()
    {
		// Presses during a transition are ignored.
		if(_currentState == DialogueState.MOVING_IN || _currentState == DialogueState.MOVING_OUT)
		{
			return;
		}
		
		SoundGUIPress();
		
		if(_currentState == DialogueState.OUT)
		{
			OnDialogueMovedOut();
		}
		else
		{
			MoveCurrentDialogueOut();	
		}
    }
    
	public void OnDialogueComplete()
	{
        SoundGUIPress();
        FlowFacade.SetFlowVariable("ReturnToBaseScreen", "BaseBuilding");
		navigate("OnComplete");
	}
	
	private void MoveCurrentDialogueOut()
	{
		// The out target is the left or right anchor's x, or the resting x otherwise. BOTTOM moves
		// y to minus the panel height.
		_outXPos = _currentEntry._outTransition == TransitionDirection.LEFT ? leftSideAnchor.localPosition.x : _currentEntry._outTransition == TransitionDirection.RIGHT ? rightSideAnchor.localPosition.x : _inXPos;
		_outYPos = _currentEntry._outTransition == TransitionDirection.BOTTOM ? -_panelBackground.height : _inYPos;
		_transitionTimer = _currentEntry._outTransitionTime;
		_currentState = DialogueState.MOVING_OUT;
	}
	
	private void OnDialogueMovedOut()
	{
		// After the last index the dialogue completes instead of advancing.
		if(_currentChain._chain.Length-1 == _currentChainIndex)
		{
			OnDialogueComplete();
		}
		else
		{
			ShowNextDialogue();
		}
	}
	
	private void ShowNextDialogue()
	{
		_currentChainIndex ++;
		
		SetDialogue(_currentChain._chain[_currentChainIndex]);
	}
	
	private void SetDialogue(DialogueEntry nextEntry)
	{
		// A null entry returns early, leaving the previous entry and state in place.
		if(nextEntry == null)
		{
			return;
		}
		
		_currentEntry = nextEntry;
		
		_leftImageLabel.gameObject.SetActive(nextEntry._leftDialogueImage != DialogueImage.NONE);
		_rightImageLabel.gameObject.SetActive(nextEntry._rightDialogueImage != DialogueImage.NONE);
		
		if(nextEntry._leftDialogueImage != DialogueImage.NONE)
		{
			DialogueManager.Instance.setDialogueImage(ref _leftImageLabel, nextEntry._leftDialogueImage);
			
			string localisationId = DialogueManager.Instance.getDialogueUnitName(nextEntry._leftDialogueImage);
				
			_nameLabel.text = LocalisationFacade.Instance.GetString(localisationId);
		}
		
		if(nextEntry._rightDialogueImage != DialogueImage.NONE)
		{
			DialogueManager.Instance.setDialogueImage(ref _rightImageLabel, nextEntry._rightDialogueImage);
			
			string localisationId = DialogueManager.Instance.getDialogueUnitName(nextEntry._rightDialogueImage);
				
			// When both images are set, the right speaker's name overwrites the left's.
			_nameLabel.text = LocalisationFacade.Instance.GetString(localisationId);
		}
		
		_localisedStringToDisplay = LocalisationFacade.Instance.GetString(nextEntry._localisationId);
		
		Debug.Log("NEXT ENTRY: " + nextEntry._localisationId+" = "+_localisedStringToDisplay);
		
		_dialogueLabel.text = _localisedStringToDisplay;
		
		// With no in-transition, the panel snaps to its resting position and the entry is shown at
		// once.
		if(nextEntry._inTransition == TransitionDirection.NONE)
		{
			movePanelHorizontally(_inXPos);
			movePanelVertically(_inYPos);
			
			_currentState = DialogueState.IN;
		}
		else
		{
			// The panel starts at the off-screen spot chosen the same way as in
			// MoveCurrentDialogueOut, and Update eases it in from there.
			_outXPos = nextEntry._inTransition == TransitionDirection.LEFT ? leftSideAnchor.localPosition.x : nextEntry._inTransition == TransitionDirection.RIGHT ? rightSideAnchor.localPosition.x : _inXPos;
			_outYPos = nextEntry._inTransition == TransitionDirection.BOTTOM ? -_panelBackground.height : _inYPos;
			
			_transitionTimer = nextEntry._inTransitionTime;
			
			movePanelHorizontally(_outXPos);
			movePanelVertically(_outYPos);
			
			_currentState = DialogueState.MOVING_IN;
		}
	}
	
	private void movePanelHorizontally(float newXPos)
	{
		// Vector3 is a struct, so the position is copied, changed on one axis and assigned back.
		Vector3 startPosition = panelMovableElement.transform.localPosition;
		startPosition.x = newXPos;
		panelMovableElement.localPosition = startPosition;
	}
	
	private void movePanelVertically(float newYPos)
	{
		Vector3 startPosition = panelMovableElement.transform.localPosition;
		startPosition.y = newYPos;
		panelMovableElement.localPosition = startPosition;
	}
}
