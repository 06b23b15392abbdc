/*
 * Shows each texture in _logosToDisplay in turn. For each one it fades _fadeTexture's alpha from 1
 * to 0, holds for _inTime, then fades it back to 1, and after the last texture it navigates to
 * Complete. OnShowScreen starts the sequence, Update counts _fadeTimer down and steps the state
 * machine, and showNextLogo advances the index.
 */
using UnityEngine;

public class Logos : ProjectScreenBase 
{
	public UITexture _fadeTexture;
    public UITexture _logoDisplayTexture;
    public Texture[] _logosToDisplay;

	private enum CreditsState
	{
		FADING_IN,
		IN,
		FADING_OUT,
		OUT
	};

	private CreditsState _currentState;
	private int _logoIndex;
	private float _fadeTimer;

	public float _fadeInTime = 0.5f;
	public float _inTime = 2.0f;
	public float _fadeOutTime = 0.5f;

	protected override void Update()
	{
		base.Update();
		// The timer stops at its first value at or below zero, so Clamp01 yields exactly 0 or 1
		// and the equality checks below are reached.
		if (_fadeTimer > 0.0f)
		{
			_fadeTimer -= RealTime.deltaTime;
		}

		float alpha = 0.0f;

		switch(_currentState)
		{
			case CreditsState.FADING_IN:
			{
				alpha = Mathf.Clamp01(_fadeTimer / _fadeInTime);
				_fadeTexture.alpha = alpha;

				if (alpha == 0.0f)
				{
					_currentState = CreditsState.IN;
					_fadeTimer = _inTime;
				}
				break;
			}
			case CreditsState.IN:
			{
				if (_fadeTimer <= 0.0f)
				{
					_currentState = CreditsState.FADING_OUT;
					_fadeTimer = _fadeOutTime;
				}
				break;
			}
			case CreditsState.FADING_OUT:
			{
				alpha = 1.0f - Mathf.Clamp01(_fadeTimer / _fadeOutTime);
				_fadeTexture.alpha = alpha;

				if (alpha == 1.0f)
				{
					showNextLogo();
				}
				break;
			}
		}
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

        // needs to come after the web info has been initialised
        LoadingWQuote.DO_PAUSE_LOADING = true;

        _logoIndex = 0;
		showNextLogo();
	}

    private void showNextLogo()
    {
        // if we have gone through all the logos, then animate out now
        if (_logoIndex >= _logosToDisplay.Length)
        {
            onCreditsFinished();
            return;
        }

        // The index is advanced before use, so with three logos the calls show entries 0, 1 and 2
        // and the fourth call finishes; an empty array finishes at once.
        _logoIndex++;

		_logoDisplayTexture.mainTexture = _logosToDisplay[_logoIndex - 1];
        _logoDisplayTexture.SetDimensions( _logosToDisplay[_logoIndex-1].width, _logosToDisplay[_logoIndex - 1].height);

		_fadeTimer = _fadeInTime;
		_currentState = CreditsState.FADING_IN;
	}

	private void onCreditsFinished()
	{
		_currentState = CreditsState.OUT;
		navigate("Complete", false);
	}
}
