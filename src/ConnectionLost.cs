/*
 * Screen that lets the player retry time validation after the connection was lost. Pressing retry
 * starts TimeManager initialisation and sets a flag. Update then polls until initialisation stops.
 * On success it restarts the other managers and moves on; otherwise it shows the retry button
 * again.
 */
using UnityEngine;

public class ConnectionLost : ProjectScreenBase
{
	public GameObject retryButton;

	private bool isInitilaising;

	protected override void Update()
	{
		base.Update();
		// The flag is set only by OnRetryPressed, so polling happens only after the player has
		// pressed retry.
		if(!isInitilaising)
		{
			return;
		}

		InitialisationState state = TimeManager.Instance.updateInitialisation();
		if(state == InitialisationState.INITIALISING)
		{
			return;
		}

		// Any state other than INITIALISING ends this attempt, whether or not the time was
		// validated.
		isInitilaising = false;
		if(TimeManager.Instance._pHasValidatedTime)
		{
			OnConnectionReEstablished();
			return;
		}
		retryButton.SetActive( true );
	}

	public void OnRetryPressed()
	{
		SoundGUIPress();
		TimeManager.Instance.startInitialising();
		isInitilaising = true;
		// Hidden while an attempt runs so retry cannot be pressed again until Update finishes with
		// this attempt.
		retryButton.SetActive( false );
	}

	public void OnConnectionReEstablished()
	{
		BuildingManager.Instance.startInitialising();
		TroopManager.Instance.startInitialising();
		UnibillInitialiser.Instance.startInitialising();
		if(TutorialManager.Instance._pIsInBattleTutorial)
		{
			TutorialManager.Instance.configureNavigationForTutorialBattle();
			navigate( "Battle" );
		}
		else
		{
			navigate( "Facebook" );
		}
	}
}
