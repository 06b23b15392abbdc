using UnityEngine;

/// <summary>
/// The game's screens: polling while shown, the back key's default, flow navigation and the UI
/// sounds.
/// </summary>
public class ProjectScreenBase : ScreenBase
{
	private const string BASE_BUILDING_LOCATION = "FrontEndFlow.BaseBuilding";

	// Seconds of real time between PollUpdate calls; StorySegments blinks at this rate.
	private const float POLL_INTERVAL = 0.5f;

	private float _pollTimer;

	/// <summary>
	/// True while the current flow location is an overlay drawn over another screen.
	/// </summary>
	public static bool _pIsOverlayShowing
	{
		get { return Facades<FlowFacade>.Instance != null && Facades<FlowFacade>.Instance._pIsOverlayLocation; }
	}

	protected bool _pIsBaseBuildingLocation
	{
		get { return Facades<FlowFacade>.Instance.CurrentLocation == BASE_BUILDING_LOCATION; }
	}

	public static void SoundGUIPress()
	{
		SFXTriggerManager.Instance.Fire("GUIPress");
	}

	public static void SoundGUIBack()
	{
		SFXTriggerManager.Instance.Fire("GUIBack");
	}

	protected virtual void Update()
	{
		if (!_isVisible)
		{
			return;
		}
		_pollTimer -= RealTime.deltaTime;
		if (_pollTimer > 0f)
		{
			return;
		}
		_pollTimer = POLL_INTERVAL;
		PollUpdate();
	}

	public virtual void PollUpdate()
	{
	}

	/// <summary>
	/// The back key and Back buttons: step back along the flow's "<<" link.
	/// </summary>
	public virtual void OnBackPressed()
	{
		SoundGUIBack();
		navigate("<<");
	}

	/// <summary>
	/// Follows a link out of the current flow location. The flow data says which locations are
	/// overlays, so the second argument that callers pass changes nothing.
	/// </summary>
	protected void navigate(string link, bool flag = false)
	{
		Facades<FlowFacade>.Instance.navigate(link);
	}
}
