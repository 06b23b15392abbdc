/// <summary>
/// Sign-in screen. When a screen change completes while it is visible, it goes to ConnectionLost if
/// the time is not validated, moves straight on if already logged in, and otherwise shows the
/// popup. Both the login callback and cancel run OnCancelPressed, which routes to BaseBuilding or
/// DailyReward.
/// </summary>
public class FacebookSignIn : ProjectScreenBase
{
	public UIWidget _facebookPopUp;

	void Awake()
	{
		ScreenFacade._onLocationChangeComplete += onLocationChange;
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		_facebookPopUp.gameObject.SetActive( false );
	}

	public void OnSignInPressed()
	{
		SoundGUIPress();
		// OnCancelPressed is passed as the login callback, so the same routing runs once login
		// finishes.
		Facades<FacebookFacade>.Instance.Login( OnCancelPressed );
	}

	public void OnCancelPressed()
	{
		SoundGUIBack();
		if(Facades<FacebookFacade>.Instance._pIsLoggedIn)
		{
			Facades<FacebookFacade>.Instance.RefreshUserInfo( DatabaseManager.Instance.Initialise );
			Facades<FacebookFacade>.Instance.RefreshFriends( null );
		}

		// Once the daily reward screen has been seen this session, the player goes straight to the
		// base.
		if(DailyRewardOverlay.HAS_BEEN_SHOWN)
		{
			BaseBuilding.Instance.suspendRaycast();
			navigate( "BaseBuilding" );
			return;
		}

		// When processDailyRewards returns false, the flag is set anyway so later passes skip the
		// daily reward check.
		if(!DailyRewardsManager.Instance.processDailyRewards())
		{
			BaseBuilding.Instance.suspendRaycast();
			DailyRewardOverlay.HAS_BEEN_SHOWN = true;
			navigate( "BaseBuilding" );
			return;
		}
		navigate( "DailyReward" );
	}

	private void onLocationChange()
	{
		// The handler fires on every completed screen change, so it acts only when this screen is
		// the visible one.
		if(!_isVisible)
		{
			return;
		}

		if(!TimeManager.Instance._pHasValidatedTime)
		{
			navigate( "ConnectionLost" );
			return;
		}

		if(Facades<FacebookFacade>.Instance._pIsLoggedIn)
		{
			OnCancelPressed();
			return;
		}
		_facebookPopUp.gameObject.SetActive( true );
	}
}
