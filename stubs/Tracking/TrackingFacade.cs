// Stands in for the analytics service behind TrackingFacade: each metric is logged.
using System.Collections.Generic;
using UnityEngine;

public class TrackingFacade
{
	Dictionary<string, float> _timerStarts = new Dictionary<string, float>();

	public void LogMetric(string eventName, string value, bool timed)
	{
		if (timed)
		{
			_timerStarts[eventName + "/" + value] = Time.realtimeSinceStartup;
		}
		Record(eventName + ": " + value + (timed ? " (timed)" : ""));
	}

	public void StopTimerMetric(string eventName, string value)
	{
		string key = eventName + "/" + value;
		float start;
		if (!_timerStarts.TryGetValue(key, out start))
		{
			return;
		}
		_timerStarts.Remove(key);
		Record(eventName + ": " + value + " ended after " + (Time.realtimeSinceStartup - start) + " s");
	}

	public void LogParameterMetric(string eventName, Dictionary<string, string> parameters)
	{
		string line = eventName + ":";
		foreach (KeyValuePair<string, string> pair in parameters)
		{
			line += " " + pair.Key + "=" + pair.Value;
		}
		Record(line);
	}

	void Record(string metric)
	{
		Debug.Log("[metric] " + metric);
	}
}
