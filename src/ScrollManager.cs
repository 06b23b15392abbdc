/*
 * Keeps a scene-persistent singleton array of scroll entries and answers index-based queries about
 * them; each query goes through getScrollData, which turns an out-of-range index into null so
 * callers return a fallback instead.
 */
using UnityEngine;

public class ScrollManager : MonoBehaviour
{
	private static ScrollManager _instance;
	public static ScrollManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public ScrollData[] _scrollData;

	/// <summary>
	/// True when at least one non-null scroll is unlocked and has unviewed content.
	/// </summary>
	public bool _pIsSomethingNew
	{
		get
		{
			for(int i = 0; i < _scrollData.Length; i++)
			{
				if(_scrollData[i] == null || !_scrollData[i]._pHasUnviewedContent || _scrollData[i]._pIsLocked)
				{
					continue;
				}
				return true;
			}
			return false;
		}
	}

	void Awake()
	{
		_instance = this;
		// Survives scene loads, so Instance stays set until this object is destroyed.
		DontDestroyOnLoad (gameObject);
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void scrollWasViewed(int scrollIndex)
	{
		ScrollData scroll = getScrollData (scrollIndex);
		if (scroll == null)
		{
			return;
		}
		scroll.wasViewed ();
	}


	public bool hasScrollUnviewedContent(int scrollIndex)
	{
		ScrollData scroll = getScrollData (scrollIndex);
		if (scroll == null)
		{
			return false;
		}
		return scroll._pHasUnviewedContent;
	}

	public bool isScrollLocked(int scrollIndex)
	{
		ScrollData scroll = getScrollData (scrollIndex);
		if (scroll == null)
		{
			// A missing or out-of-range scroll counts as locked.
			return true;
		}
		return scroll._pIsLocked;
	}

	public string getLocalTitle(int scrollIndex)
	{
		ScrollData scroll = getScrollData (scrollIndex);
		if (scroll == null || LocalisationFacade.Instance == null)
		{
			return "NULL";
		}
		return LocalisationFacade.Instance.GetString (scroll._localisedTitleKey);
	}

	public ScrollData getScrollData(int scrollIndex)
	{
		// Negative or past-the-end indices give null rather than throwing.
		if (scrollIndex >= _scrollData.Length || scrollIndex < 0)
		{
			return null;
		}
		return _scrollData [scrollIndex];
	}
}
