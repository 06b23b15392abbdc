using UnityEngine;
using LitJson;

/// <summary>
/// Hands out the loading-screen quotes in turn. The quotes are data in Resources/Quotes.json, a
/// list of localisation keys.
/// </summary>
public class QuoteManager : MonoBehaviour
{
	private const string QUOTES_RESOURCE = "Quotes";

	private static QuoteManager _instance;

	public static QuoteManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private JsonData _quoteKeys;

	private int _nextQuote;

	private void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
		_quoteKeys = JsonMapper.ToObject(((TextAsset)Resources.Load(QUOTES_RESOURCE)).text);
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// The next quote, localised.
	/// </summary>
	public string requestNextQuote()
	{
		string key = (string)_quoteKeys[_nextQuote];
		_nextQuote = (_nextQuote + 1) % _quoteKeys.Count;
		return LocalisationFacade.Instance.GetString(key);
	}
}
