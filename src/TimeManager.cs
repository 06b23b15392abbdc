using UnityEngine;
using System.Collections.Generic;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The trusted clock (the game server's time, then the real time since it was asked) and the
/// named countdowns ("time events") of upgrades, training and ability cooldowns, kept across runs.
/// </summary>
public class TimeManager : InitialisationObject
{
	private const string EVENTS_KEY = "TimeEvents";

	public class TimeEvent
	{
		public string _id;
		public double _start;
		public double _end;
	}

	private static TimeManager _instance;
	public static TimeManager Instance
	{
		get { return _instance; }
	}

	private bool _hasValidatedTime;
	private bool _isAskingServer;
	private double _serverTime;
	private float _serverTimeRealtime;
	private List<TimeEvent> _events = new List<TimeEvent>();

	public bool _pHasValidatedTime
	{
		get { return _hasValidatedTime; }
	}

	/// <summary>
	/// Now, in unix seconds: the validated server time moved on by the real time since, or the
	/// device clock before any validation.
	/// </summary>
	public double _pCurrentTime
	{
		get
		{
			if (!_hasValidatedTime)
			{
				return (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
			}
			return _serverTime + (Time.realtimeSinceStartup - _serverTimeRealtime);
		}
	}

	protected override void Awake()
	{
		base.Awake();
		_instance = this;
		DontDestroyOnLoad(gameObject);
		string saved = ObscuredPrefs.GetString(EVENTS_KEY);
		if (!string.IsNullOrEmpty(saved))
		{
			_events = JsonMapper.ToObject<List<TimeEvent>>(saved);
		}
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Starts an attempt to get the server time; updateInitialisation makes it.
	/// </summary>
	public override void startInitialising()
	{
		base.startInitialising();
		_isAskingServer = true;
	}

	/// <summary>
	/// Asks the server once, then reports FINISHED whether or not the time was validated.
	/// </summary>
	public override InitialisationState updateInitialisation()
	{
		if (_isAskingServer)
		{
			_isAskingServer = false;
			try
			{
				_serverTime = GameServer.GetServerTime();
				_serverTimeRealtime = Time.realtimeSinceStartup;
				_hasValidatedTime = true;
			}
			catch (System.IO.IOException e)
			{
				Debug.LogWarning("Time not validated: " + e.Message);
			}
			_currentState = InitialisationState.FINISHED;
		}
		return _currentState;
	}

	/// <summary>
	/// Starts (or restarts) the event with this id, to end after the given seconds.
	/// </summary>
	public void AddTimeEvent(string id, float seconds)
	{
		removeEvents(id);
		TimeEvent timeEvent = new TimeEvent();
		timeEvent._id = id;
		timeEvent._start = _pCurrentTime;
		timeEvent._end = timeEvent._start + seconds;
		_events.Add(timeEvent);
		save();
	}

	public void RemoveTimeEvent(string id)
	{
		removeEvents(id);
		save();
	}

	private void removeEvents(string id)
	{
		for (int i = _events.Count - 1; i >= 0; i--)
		{
			if (_events[i]._id == id)
			{
				_events.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// True while the event with this id runs.
	/// </summary>
	public bool HasTimeEvent(string id)
	{
		return getRunningEvent(id) != null;
	}

	public bool HasTimeEventEndingWith(string suffix)
	{
		double now = _pCurrentTime;
		for (int i = 0; i < _events.Count; i++)
		{
			if (_events[i]._end > now && _events[i]._id.EndsWith(suffix))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 0 at the start of the event, 1 at its end; exactly -1 when it does not run.
	/// </summary>
	public float GetDecimalProgress(string id)
	{
		TimeEvent timeEvent = getRunningEvent(id);
		if (timeEvent == null)
		{
			return -1f;
		}
		return Mathf.Clamp01((float)((_pCurrentTime - timeEvent._start) / (timeEvent._end - timeEvent._start)));
	}

	public float GetSecondsRemaining(string id)
	{
		TimeEvent timeEvent = getRunningEvent(id);
		return timeEvent == null ? 0f : (float)(timeEvent._end - _pCurrentTime);
	}

	/// <summary>
	/// A duration as a clock ("04:59", with hours "01:04:59" or when showHours) or, withUnits, as
	/// "1h 4m 59s", where skipZeroParts leaves out the parts that are 0.
	/// </summary>
	public static string FormatTime(int seconds, bool withUnits, bool showHours, bool skipZeroParts)
	{
		seconds = Mathf.Max(0, seconds);
		int hours = seconds / 3600;
		int minutes = seconds / 60 % 60;
		int rest = seconds % 60;
		if (!withUnits)
		{
			if (showHours || hours > 0)
			{
				return string.Format("{0:00}:{1:00}:{2:00}", hours, minutes, rest);
			}
			return string.Format("{0:00}:{1:00}", minutes, rest);
		}
		string formatted = string.Empty;
		if (hours > 0 || !skipZeroParts)
		{
			formatted += hours + "h ";
		}
		if (minutes > 0 || !skipZeroParts)
		{
			formatted += minutes + "m ";
		}
		if (rest > 0 || !skipZeroParts || formatted.Length == 0)
		{
			formatted += rest + "s";
		}
		return formatted.Trim();
	}

	private TimeEvent getRunningEvent(string id)
	{
		for (int i = 0; i < _events.Count; i++)
		{
			if (_events[i]._id == id && _events[i]._end > _pCurrentTime)
			{
				return _events[i];
			}
		}
		return null;
	}

	private void save()
	{
		ObscuredPrefs.SetString(EVENTS_KEY, JsonMapper.ToJson(_events));
	}
}
