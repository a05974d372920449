// Stand-in for the Android Native plugin's GooglePlayManager (achievements, leaderboards, players).
// Only the signed-in local player exists. Requests made while not connected are ignored, as by
// the real service; answers come on a later frame. GetAchievementSteps and shownUI are for a host
// or test to read.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public const string LOCAL_PLAYER_ID = "local-player";
	public const string LOCAL_PLAYER_NAME = "Player";

	public static Action<GooglePlayResult> ActionScoreRequestReceived = delegate { };

	/// <summary>The last service screen opened: "leaderboard:" + id, or "achievements".</summary>
	public string shownUI;

	private readonly Dictionary<string, GooglePlayerTemplate> players = new Dictionary<string, GooglePlayerTemplate>();

	static GooglePlayManager()
	{
		Engine.Resetting += () => ActionScoreRequestReceived = delegate { };
	}

	private static bool Connected(string request)
	{
		if (GooglePlayConnection.CheckState()) return true;
		Debug.Log("GooglePlayManager: not connected, " + request + " ignored");
		return false;
	}

	public void IncrementAchievementById(string achievementId, int numsteps)
	{
		if (!Connected("IncrementAchievementById")) return;
		GooglePlayCloud.Data data = GooglePlayCloud.Read();
		int steps;
		data.achievements.TryGetValue(achievementId, out steps);
		data.achievements[achievementId] = steps + numsteps;
		GooglePlayCloud.Write(data);
	}

	public int GetAchievementSteps(string achievementId)
	{
		int steps;
		GooglePlayCloud.Read().achievements.TryGetValue(achievementId, out steps);
		return steps;
	}

	public void SubmitScoreById(string leaderboardId, long score)
	{
		if (!Connected("SubmitScoreById")) return;
		GooglePlayCloud.Data data = GooglePlayCloud.Read();
		Dictionary<string, long> board;
		if (!data.leaderboards.TryGetValue(leaderboardId, out board))
			data.leaderboards[leaderboardId] = board = new Dictionary<string, long>();
		long best;
		if (board.TryGetValue(LOCAL_PLAYER_ID, out best) && best >= score) return;
		board[LOCAL_PLAYER_ID] = score;
		GooglePlayCloud.Write(data);
	}

	public void ShowLeaderBoardById(string leaderboardId)
	{
		if (Connected("ShowLeaderBoardById")) shownUI = "leaderboard:" + leaderboardId;
	}

	public void ShowAchievementsUI()
	{
		if (Connected("ShowAchievementsUI")) shownUI = "achievements";
	}

	public void loadConnectedPlayers()
	{
		if (Connected("loadConnectedPlayers"))
			players[LOCAL_PLAYER_ID] = new GooglePlayerTemplate(LOCAL_PLAYER_ID, LOCAL_PLAYER_NAME);
	}

	public GooglePlayerTemplate GetPlayerById(string playerId)
	{
		GooglePlayerTemplate player;
		return playerId != null && players.TryGetValue(playerId, out player) ? player : null;
	}

	public void LoadPlayerCenteredScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
	{
		RunLater(() => ActionScoreRequestReceived?.Invoke(new GooglePlayResult(GooglePlayConnection.CheckState())));
	}

	/// <summary>The kept scores of that board, or null when it has none.</summary>
	public GPLeaderBoard GetLeaderBoard(string leaderboardId)
	{
		Dictionary<string, long> board;
		if (!GooglePlayCloud.Read().leaderboards.TryGetValue(leaderboardId, out board) || board == null || board.Count == 0)
			return null;
		GPLeaderBoard result = new GPLeaderBoard { id = leaderboardId };
		foreach (KeyValuePair<string, long> entry in board)
			result.scores.Add(new GPScore(entry.Key, entry.Value));
		result.scores.Sort((a, b) => b.score.CompareTo(a.score));
		return result;
	}
}
