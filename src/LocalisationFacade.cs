using UnityEngine;
using LitJson;
using System.Collections.Generic;

/// <summary>
/// The game's texts by key, read from Resources/Strings.json on first use so that it is ready before
/// any screen wakes. A missing key gives "" (callers then show a fallback), never null.
/// </summary>
public class LocalisationFacade
{
	private const string STRINGS_RESOURCE = "Strings";

	private static LocalisationFacade _instance;

	private Dictionary<string, string> _strings = new Dictionary<string, string>();

	public static LocalisationFacade Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LocalisationFacade();
			}
			return _instance;
		}
	}

	private LocalisationFacade()
	{
		JsonData table = JsonMapper.ToObject(((TextAsset)Resources.Load(STRINGS_RESOURCE)).text);
		foreach (string key in table.Keys)
		{
			_strings[key] = (string)table[key];
		}
	}

	public string GetString(string key)
	{
		string text;
		if (key != null && _strings.TryGetValue(key, out text))
		{
			return text;
		}
		return "";
	}
}
