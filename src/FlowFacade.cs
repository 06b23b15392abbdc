using UnityEngine;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// Moves the front end through the flow graph in Resources/Flow.json. It sits on the UI root, whose
/// child screens it shows and hides by GameObject name. A location lists its screens, its links, the
/// location it is drawn over (an overlay keeps those screens shown and running), and may name a
/// scene to load on arrival; a flow node only names its start. Targets may read flow variables as
/// {Name}; "<<" steps back along the history, "<<Path" steps back to where the flow Path was entered.
/// </summary>
public class FlowFacade : MonoBehaviour
{
	private const string FLOW_RESOURCE = "Flow";
	private const string BACK = "<<";

	private enum FlowState
	{
		IDLE,
		EXITING,
		LOADING,
		SHOWING
	}

	private static Dictionary<string, JsonData> _variables = new Dictionary<string, JsonData>();

	private JsonData _locations;
	private string _startLocation;
	private ScreenBase[] _screens;
	private List<ScreenBase> _shown = new List<ScreenBase>();
	private List<string> _history = new List<string>();
	private List<string> _pendingLinks = new List<string>();
	private FlowState _state = FlowState.IDLE;
	private string _currentLocation = "";
	private string _nextLocation;
	private float _exitTimer;
	private bool _forgetCurrent;

	public string CurrentLocation
	{
		get { return _currentLocation; }
	}

	public bool _pIsOverlayLocation
	{
		get { return _locations.ContainsKey(_currentLocation) && _locations[_currentLocation].ContainsKey("over"); }
	}

	/// <summary>
	/// Read when a link is followed, so it may be set before the flow starts.
	/// </summary>
	public static void SetFlowVariable(string name, JsonData value)
	{
		_variables[name] = value;
	}

	private void Awake()
	{
		Facades<FlowFacade>.Register(this);
		DontDestroyOnLoad(gameObject);
		JsonData flow = JsonMapper.ToObject(((TextAsset)Resources.Load(FLOW_RESOURCE)).text);
		_locations = flow["locations"];
		_startLocation = (string)flow["start"];
	}

	/// <summary>
	/// Every screen is found while the UI is still active, then hidden until the flow shows it.
	/// </summary>
	private void Start()
	{
		_screens = GetComponentsInChildren<ScreenBase>();
		for (int i = 0; i < _screens.Length; i++)
		{
			_screens[i].gameObject.SetActive(false);
		}
		_nextLocation = resolve(_startLocation);
		arrive();
	}

	/// <summary>
	/// Removes the current location from the back history.
	/// </summary>
	public void ForgetCurrentLocation()
	{
		_forgetCurrent = true;
	}

	/// <summary>
	/// Follows a link out of the current location; a link asked for while a move is under way is
	/// followed from where that move arrives.
	/// </summary>
	public void navigate(string link)
	{
		if (_state != FlowState.IDLE)
		{
			_pendingLinks.Add(link);
			return;
		}
		JsonData current = location(_currentLocation);
		if (!current.ContainsKey("links") || !current["links"].ContainsKey(link))
		{
			Debug.LogWarning("Flow: no link '" + link + "' from " + _currentLocation);
			return;
		}
		string target = resolve((string)current["links"][link]);
		if (target == null)
		{
			return;
		}
		if (!_forgetCurrent)
		{
			_history.Add(_currentLocation);
		}
		_forgetCurrent = false;
		// Coming back to a location drops the loop that led away from it.
		int index = _history.IndexOf(target);
		if (index >= 0)
		{
			_history.RemoveRange(index, _history.Count - index);
		}
		List<ScreenBase> next = screensOf(target);
		_exitTimer = 0f;
		for (int i = _shown.Count - 1; i >= 0; i--)
		{
			if (!next.Contains(_shown[i]))
			{
				_exitTimer = Mathf.Max(_exitTimer, _shown[i].ExitScreen(link, 0f));
				_shown.RemoveAt(i);
			}
		}
		_nextLocation = target;
		_state = FlowState.EXITING;
	}

	private void Update()
	{
		float deltaTime = RealTime.deltaTime;
		for (int i = 0; i < _screens.Length; i++)
		{
			_screens[i].UpdateTransition(deltaTime);
		}
		switch (_state)
		{
		case FlowState.EXITING:
			_exitTimer -= deltaTime;
			if (_exitTimer <= 0f)
			{
				arrive();
			}
			break;
		case FlowState.LOADING:
			showScreens();
			break;
		case FlowState.SHOWING:
			for (int i = 0; i < _shown.Count; i++)
			{
				if (!_shown[i]._pIsShowComplete)
				{
					return;
				}
			}
			_state = FlowState.IDLE;
			ScreenFacade.raiseLocationChangeComplete();
			followPendingLinks();
			break;
		default:
			updateIdle();
			break;
		}
	}

	private void arrive()
	{
		_currentLocation = _nextLocation;
		JsonData current = location(_currentLocation);
		if (current.ContainsKey("scene"))
		{
			// The new scene is built at the end of this frame; its screens show on the next.
			Application.LoadLevel(resolveVariables((string)current["scene"]));
			_state = FlowState.LOADING;
			return;
		}
		showScreens();
	}

	private void showScreens()
	{
		List<ScreenBase> next = screensOf(_currentLocation);
		_state = FlowState.SHOWING;
		for (int i = 0; i < next.Count; i++)
		{
			if (!_shown.Contains(next[i]))
			{
				_shown.Add(next[i]);
				next[i].FlowShow();
			}
		}
	}

	private void followPendingLinks()
	{
		while (_pendingLinks.Count > 0 && _state == FlowState.IDLE)
		{
			string link = _pendingLinks[0];
			_pendingLinks.RemoveAt(0);
			navigate(link);
		}
	}

	/// <summary>
	/// The device back key goes to the top screen; a location may also move on by itself once
	/// start-up has finished.
	/// </summary>
	private void updateIdle()
	{
		JsonData current = location(_currentLocation);
		if (current.ContainsKey("onLoadCompleted") && InitialisationFacade.Instance._pIsComplete)
		{
			navigate((string)current["onLoadCompleted"]);
			return;
		}
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}
		List<ScreenBase> own = screensOf(current["screens"]);
		for (int i = 0; i < own.Count; i++)
		{
			ProjectScreenBase screen = own[i] as ProjectScreenBase;
			if (screen != null)
			{
				screen.OnBackPressed();
				return;
			}
		}
	}

	private JsonData location(string path)
	{
		if (!_locations.ContainsKey(path))
		{
			Debug.LogError("Flow: no location " + path);
			return null;
		}
		return _locations[path];
	}

	/// <summary>
	/// The screens a location shows: its own, then those of the location it is drawn over.
	/// </summary>
	private List<ScreenBase> screensOf(string path)
	{
		JsonData target = location(path);
		List<ScreenBase> screens = screensOf(target["screens"]);
		if (target.ContainsKey("over"))
		{
			screens.AddRange(screensOf((string)target["over"]));
		}
		return screens;
	}

	private List<ScreenBase> screensOf(JsonData names)
	{
		List<ScreenBase> screens = new List<ScreenBase>();
		for (int i = 0; i < names.Count; i++)
		{
			ScreenBase screen = findScreen((string)names[i]);
			if (screen != null)
			{
				screens.Add(screen);
			}
		}
		return screens;
	}

	private ScreenBase findScreen(string name)
	{
		for (int i = 0; i < _screens.Length; i++)
		{
			if (_screens[i].name == name)
			{
				return _screens[i];
			}
		}
		Debug.LogWarning("Flow: no screen " + name + " under the UI root");
		return null;
	}

	/// <summary>
	/// Turns a link target into a location: steps back along the history, fills in variables, and
	/// goes on through flow nodes to their start.
	/// </summary>
	private string resolve(string target)
	{
		if (target.StartsWith(BACK))
		{
			return back(target.Substring(BACK.Length));
		}
		string path = resolveVariables(target);
		while (path != null && location(path) != null && _locations[path].ContainsKey("start"))
		{
			path = resolveVariables((string)_locations[path]["start"]);
		}
		if (path == null || !_locations.ContainsKey(path))
		{
			return null;
		}
		return path;
	}

	/// <summary>
	/// The latest location in the history outside the flow leftFlow (any location when empty).
	/// </summary>
	private string back(string leftFlow)
	{
		for (int i = _history.Count - 1; i >= 0; i--)
		{
			if (leftFlow == "" || !_history[i].StartsWith(leftFlow + "."))
			{
				return _history[i];
			}
		}
		Debug.LogWarning("Flow: nothing to go back to from " + _currentLocation);
		return null;
	}

	private string resolveVariables(string text)
	{
		int open = text.IndexOf('{');
		while (open >= 0)
		{
			int close = text.IndexOf('}', open);
			string name = text.Substring(open + 1, close - open - 1);
			if (!_variables.ContainsKey(name))
			{
				Debug.LogError("Flow: variable " + name + " is not set");
				return null;
			}
			text = text.Substring(0, open) + (string)_variables[name] + text.Substring(close + 1);
			open = text.IndexOf('{');
		}
		return text;
	}
}
