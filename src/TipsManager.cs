using UnityEngine;
using LitJson;

/// <summary>
/// Hands out the loading-screen tips in turn. The tips are data in Resources/Tips.json; their
/// texts are localisation keys, looked up when a tip is handed out.
/// </summary>
public class TipsManager : MonoBehaviour
{
	private const string TIPS_RESOURCE = "Tips";

	public class TipEntry
	{
		public string localisedTitleText;
		public string localisedText;
		public string imageResourceName;
		public string unitIdToShow;
	}

	private static TipsManager _instance;

	public static TipsManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private JsonData _tips;

	private int _nextTip;

	private void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
		_tips = JsonMapper.ToObject(((TextAsset)Resources.Load(TIPS_RESOURCE)).text);
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// The next tip, localised, or null when there are none. An empty title key gives no title.
	/// </summary>
	public TipEntry requestNextTip()
	{
		if (_tips.Count == 0)
		{
			return null;
		}
		JsonData tip = _tips[_nextTip];
		_nextTip = (_nextTip + 1) % _tips.Count;

		TipEntry entry = new TipEntry();
		string titleKey = (string)tip["title"];
		entry.localisedTitleText = string.IsNullOrEmpty(titleKey) ? string.Empty : LocalisationFacade.Instance.GetString(titleKey);
		entry.localisedText = LocalisationFacade.Instance.GetString((string)tip["text"]);
		entry.imageResourceName = (string)tip["image"];
		entry.unitIdToShow = (string)tip["unit"];
		return entry;
	}
}
