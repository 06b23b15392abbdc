// Stands in for the Facebook sign-in service behind FacebookFacade: one local player, with a fixed id and the
// name the host's settings give, signs in; the friends list is empty; shares are kept and logged, never posted.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookFacade
{
	static string _localPlayerId = "local";
	static string _localPlayerName = "Player";

	bool _isLoggedIn;
	string _userId;
	string _userName;
	bool _isFriendsListValid;
	List<string> _friendIds = new List<string>();
	List<string[]> _shares = new List<string[]>();

	// The name of the player that Login signs in; the host sets it from its options.
	public static string LocalPlayerName
	{
		get { return _localPlayerName; }
		set { _localPlayerName = value; }
	}

	public bool _pIsLoggedIn
	{
		get { return _isLoggedIn; }
	}

	// Null until RefreshUserInfo has fetched the profile.
	public string _pUserId
	{
		get { return _userId; }
	}

	public string _pUserName
	{
		get { return _userName; }
	}

	public bool _pIsFriendsListValid
	{
		get { return _isFriendsListValid; }
	}

	public List<string> _pFriendIds
	{
		get { return _friendIds; }
	}

	// Each share as { name, caption, description, link, pictureUrl }.
	public List<string[]> _pShares
	{
		get { return _shares; }
	}

	public void Login(Action onDone)
	{
		_isLoggedIn = true;
		Debug.Log("Facebook: signed in as " + _localPlayerName);
		if (onDone != null)
		{
			onDone();
		}
	}

	public void RefreshUserInfo(Action onDone)
	{
		if (_isLoggedIn)
		{
			_userId = _localPlayerId;
			_userName = _localPlayerName;
		}
		if (onDone != null)
		{
			onDone();
		}
	}

	public void RefreshFriends(Action onDone)
	{
		if (_isLoggedIn)
		{
			_friendIds.Clear();
			_isFriendsListValid = true;
		}
		if (onDone != null)
		{
			onDone();
		}
	}

	public void Share(string name, string caption, string description, string link, string pictureUrl)
	{
		_shares.Add(new string[] { name, caption, description, link, pictureUrl });
		Debug.Log("Facebook: shared \"" + name + "\" (" + caption + ") " + link);
	}
}
