using UnityEngine;
using Xunit;

/// <summary>
/// Base of the play-through tests: the game started from its boot scene as the host starts it, then driven
/// through the shown screens' own handlers and frames.
/// </summary>
public abstract class PlayTest : GameTest
{
	protected PlayTest()
	{
		// A new session: nothing an earlier run left behind in the game's statics.
		DailyRewardOverlay.HAS_BEEN_SHOWN = false;
		BattleObjectives.DO_SKIP_DIALOG = false;
		BattleObjectives.SKIP_TO_COMBAT = false;
		SkirmishResults.DID_ABORT = false;
		LoadingWQuote.DO_PAUSE_LOADING = false;
		TroopManager.IS_TUTORIAL_MODE = false;
	}

	protected static FlowFacade Flow
	{
		get { return Facades<FlowFacade>.Instance; }
	}

	protected static void Boot()
	{
		GameScenes.Register();
		Application.LoadLevel(GameScenes.BOOT);
	}

	/// <summary>
	/// Started as the host starts it, on the save as it stands, and loaded.
	/// </summary>
	protected static void Load()
	{
		Boot();
		FramesUntil("Loading");
		ContinueLoading();
	}

	/// <summary>
	/// A save past the tutorial, started and loaded, at the sign-in.
	/// </summary>
	protected static FacebookSignIn ToSignIn()
	{
		PlayerPrefs.SetInt("TutorialIndex", 50);
		Load();
		FramesUntil("Facebook");
		return Shown<FacebookSignIn>();
	}

	/// <summary>
	/// From the sign-in, signed in or not, past today's reward to the fort.
	/// </summary>
	protected static void ToFort(bool signIn)
	{
		FacebookSignIn signInScreen = ToSignIn();
		if (signIn)
		{
			signInScreen.OnSignInPressed();
		}
		else
		{
			signInScreen.OnCancelPressed();
		}
		FramesUntil("DailyReward");
		Shown<DailyRewardOverlay>().OnContinuePressed();
		FramesUntil("BaseBuilding");
	}

	/// <summary>
	/// Runs frames until the flow stands at the location (by its full path or its last part).
	/// </summary>
	protected static void FramesUntil(string location, int maxFrames = 1200)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			string current = Flow != null ? Flow.CurrentLocation : "";
			if (current == location || current.EndsWith("." + location))
			{
				Frames(2);
				return;
			}
			Engine.RunFrame();
		}
		Assert.Fail("never reached " + location + ", stood at " + (Flow != null ? Flow.CurrentLocation : "no flow"));
	}

	/// <summary>
	/// Frames until the loading screen shows Continue (loading done), then a click on it.
	/// </summary>
	protected static void ContinueLoading()
	{
		UIButton button = Shown<LoadingWQuote>()._continueButton;
		for (int i = 0; i < 300 && !button.gameObject.activeInHierarchy; i++)
		{
			Engine.RunFrame();
		}
		Click(button);
	}

	/// <summary>
	/// A finger down on the screen's pixel for a frame, then lifted, then the frames after (the touch
	/// is listed until the frame after it is lifted).
	/// </summary>
	protected static void Tap(Vector2 screenPixel, int framesAfter = 1)
	{
		Engine.SetTouch(true, screenPixel);
		Frames(1);
		Engine.SetTouch(false, screenPixel);
		Frames(framesAfter);
	}

	/// <summary>
	/// What a click does: each of the button's delegates in turn, once it shows and is enabled.
	/// </summary>
	protected static void Click(UIButton button)
	{
		Assert.True(button.gameObject.activeInHierarchy && button.isEnabled, button.name + " cannot be clicked");
		EventDelegate.Execute(button.onClick);
	}

	/// <summary>
	/// The shown screen of that class.
	/// </summary>
	protected static T Shown<T>() where T : ScreenBase
	{
		foreach (T screen in Engine.FindAll<T>())
		{
			if (screen.gameObject.activeInHierarchy)
			{
				return screen;
			}
		}
		Assert.Fail(typeof(T).Name + " is not shown");
		return null;
	}
}
