// Stands in for the game's online server: the players' accounts with their saved data and scores, and the
// score table's pages ranked by score (kept in server.json with the rest).
using System.Collections.Generic;
using System.IO;
using LitJson;

public static partial class GameServer
{
	private const string PLAYERS = "players";

	/// <summary>
	/// Opens the player's account, or renames it; false when the server cannot be reached.
	/// </summary>
	public static bool RegisterPlayer(string playerId, string name)
	{
		try
		{
			JsonData data = LoadData();
			GetPlayer(data, playerId)["name"] = name;
			SaveData(data);
			return true;
		}
		catch (IOException)
		{
			return false;
		}
	}

	/// <summary>
	/// Keeps the player's score and saved fields; false when the server cannot be reached.
	/// </summary>
	public static bool SavePlayer(string playerId, int score, Dictionary<string, string> saved)
	{
		try
		{
			JsonData data = LoadData();
			JsonData player = GetPlayer(data, playerId);
			player["score"] = score;
			foreach (KeyValuePair<string, string> pair in saved)
			{
				player["data"][pair.Key] = pair.Value;
			}
			SaveData(data);
			return true;
		}
		catch (IOException)
		{
			return false;
		}
	}

	/// <summary>
	/// count rows ("rank" from 1, "name", "score") of the table ranked by score, from the 0-based rank
	/// start, or around the player's own rank when start is -1. friendIds, when given, limits the table
	/// to the player and those friends. Null when the server cannot be reached.
	/// </summary>
	public static List<Dictionary<string, string>> GetScorePage(string playerId, List<string> friendIds, int start, int count)
	{
		JsonData players;
		try
		{
			players = GetPlayers(LoadData());
		}
		catch (IOException)
		{
			return null;
		}
		List<string> ranked = new List<string>();
		foreach (string id in players.Keys)
		{
			if (friendIds == null || id == playerId || friendIds.Contains(id))
			{
				ranked.Add(id);
			}
		}
		// Higher score first; equal scores in id order, so that every page agrees.
		ranked.Sort(delegate(string a, string b)
		{
			int byScore = ((int)players[b]["score"]).CompareTo((int)players[a]["score"]);
			return byScore != 0 ? byScore : string.CompareOrdinal(a, b);
		});
		if (start == -1)
		{
			start = System.Math.Max(0, ranked.IndexOf(playerId) - count / 2);
		}
		List<Dictionary<string, string>> page = new List<Dictionary<string, string>>();
		for (int i = start; i < ranked.Count && i < start + count; i++)
		{
			Dictionary<string, string> row = new Dictionary<string, string>();
			row.Add("rank", (i + 1).ToString());
			row.Add("name", (string)players[ranked[i]]["name"]);
			row.Add("score", ((int)players[ranked[i]]["score"]).ToString());
			page.Add(row);
		}
		return page;
	}

	private static JsonData GetPlayers(JsonData data)
	{
		if (!data.ContainsKey(PLAYERS))
		{
			data[PLAYERS] = new JsonData();
			data[PLAYERS].SetJsonType(JsonType.Object);
		}
		return data[PLAYERS];
	}

	private static JsonData GetPlayer(JsonData data, string playerId)
	{
		JsonData players = GetPlayers(data);
		if (!players.ContainsKey(playerId))
		{
			JsonData player = new JsonData();
			player["name"] = string.Empty;
			player["score"] = 0;
			player["data"] = new JsonData();
			player["data"].SetJsonType(JsonType.Object);
			players[playerId] = player;
		}
		return players[playerId];
	}
}
