using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The signed-in player's account on the game's online server: registration, saving the player's
/// score and progress, and the score-table pages. Requests are answered on a later frame, as
/// network requests are; when the server cannot be reached they fail.
/// </summary>
public class DatabaseManager : MonoBehaviour
{
	public const string FIELD_RANK = "rank";
	public const string FIELD_NAME = "name";
	public const string FIELD_SCORE = "score";

	private static DatabaseManager _instance;

	public static DatabaseManager Instance
	{
		get
		{
			return _instance;
		}
	}

	private bool _isReady;
	private bool _isInitialising;

	// Requests sent this frame, answered on the next.
	private List<Action> _pendingRequests = new List<Action>();

	public bool IsReady
	{
		get
		{
			return _isReady;
		}
	}

	public bool IsInitialising
	{
		get
		{
			return _isInitialising;
		}
	}

	private void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	private void Update()
	{
		if (_pendingRequests.Count == 0)
		{
			return;
		}
		List<Action> requests = _pendingRequests;
		_pendingRequests = new List<Action>();
		for (int i = 0; i < requests.Count; i++)
		{
			requests[i]();
		}
	}

	/// <summary>
	/// Registers the signed-in player with the server, then uploads the score and currencies earned
	/// before signing in. IsReady once it answers; on failure a later call may try again.
	/// </summary>
	public void Initialise()
	{
		_isInitialising = true;
		string userId = Facades<FacebookFacade>.Instance._pUserId;
		string userName = Facades<FacebookFacade>.Instance._pUserName;
		_pendingRequests.Add(delegate
		{
			_isInitialising = false;
			_isReady = GameServer.RegisterPlayer(userId, userName);
			if (!_isReady)
			{
				Debug.LogWarning("DatabaseManager: could not reach the server");
				return;
			}
			saveUserData();
		});
	}

	/// <summary>
	/// Uploads the player's score and currencies. Only a registered player has an account to save
	/// to.
	/// </summary>
	public void saveUserData()
	{
		if (!_isReady)
		{
			return;
		}
		string userId = Facades<FacebookFacade>.Instance._pUserId;
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("Denarii", GameDefines.GlobalDefines.Denarii._displayValue.ToString());
		data.Add("Food", GameDefines.GlobalDefines.Food._displayValue.ToString());
		data.Add("Wood", GameDefines.GlobalDefines.Wood._displayValue.ToString());
		data.Add("Gems", GameDefines.GlobalDefines.Gems._displayValue.ToString());
		int score = GameDefines.GlobalDefines.Score._displayValue;
		_pendingRequests.Add(delegate
		{
			if (!GameServer.SavePlayer(userId, score, data))
			{
				Debug.LogWarning("DatabaseManager: could not save to the server");
			}
		});
	}

	/// <summary>
	/// count rows of the score table from the 0-based rank startIndex, or around the player's own
	/// rank when startIndex is -1.
	/// </summary>
	public void makeHighScoresRequest(int startIndex, int count, Action<List<FormDataEntry[]>> onSuccess, Action<List<FormDataEntry[]>> onFailure)
	{
		makeScoresRequest(null, startIndex, count, onSuccess, onFailure);
	}

	/// <summary>
	/// The same, among the player and the player's friends.
	/// </summary>
	public void makeFriendsScoresRequest(int startIndex, int count, Action<List<FormDataEntry[]>> onSuccess, Action<List<FormDataEntry[]>> onFailure)
	{
		makeScoresRequest(Facades<FacebookFacade>.Instance._pFriendIds, startIndex, count, onSuccess, onFailure);
	}

	private void makeScoresRequest(List<string> friendIds, int startIndex, int count, Action<List<FormDataEntry[]>> onSuccess, Action<List<FormDataEntry[]>> onFailure)
	{
		string userId = Facades<FacebookFacade>.Instance._pUserId;
		_pendingRequests.Add(delegate
		{
			List<Dictionary<string, string>> page = GameServer.GetScorePage(userId, friendIds, startIndex, count);
			if (page == null)
			{
				onFailure(null);
				return;
			}
			List<FormDataEntry[]> rows = new List<FormDataEntry[]>();
			for (int i = 0; i < page.Count; i++)
			{
				FormDataEntry[] row = new FormDataEntry[page[i].Count];
				int field = 0;
				foreach (KeyValuePair<string, string> pair in page[i])
				{
					row[field] = new FormDataEntry(pair.Key, pair.Value);
					field++;
				}
				rows.Add(row);
			}
			onSuccess(rows);
		});
	}
}
