/*
 * Shows the ten most recent Unity log messages, newest first, in the NGUI label on this object,
 * under a live touch count. Update redraws the label every frame, so the count stays current
 * between log messages.
 */
using UnityEngine;
 
public class OutputDebugToNGUILabel : MonoBehaviour
{	
	private UILabel _labelRef;

	private string[] _debugStrings = new string[10];
	private bool showTouchCount = true;
	
	void Awake() 
	{
		_labelRef = GetComponent<UILabel>();
		Application.RegisterLogCallback(OnLog);
	}

	void OnDestroy()
	{
		Application.RegisterLogCallback(null);
	}
 
	
	void Update()
	{
		if (showTouchCount)
		{
			OutputResults();
		}
	}
	
	void OnLog(string message, string stacktrace, LogType type)
	{	
		// A message equal to the newest one is dropped, so a run of repeats appears only once.
		if (message == _debugStrings[0])
		{
			return;
		}
		
		// Shifts every entry down one slot and drops the oldest, which frees slot zero.
		for (int i = _debugStrings.Length - 1; i > 0; i--)
		{
			_debugStrings[i] = _debugStrings[i - 1];	
		}
		_debugStrings[0] = message;
		
		OutputResults();
	}
	
	void OutputResults()
	{
		string combinedString = string.Empty;
		for (int i = 0; i < _debugStrings.Length; i++)
		{
			// Slots that have never been filled add empty lines.
			combinedString += _debugStrings[i] + "\n";	
		}
		
		//display number of touches to get a fast look for multi-touch
		if (showTouchCount)
		{
			combinedString = "Touches: " + Input.touchCount + "\n" + combinedString;
		}
		
		_labelRef.text = combinedString;
	}
}
