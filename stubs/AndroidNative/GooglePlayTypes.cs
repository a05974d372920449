// Stand-in for the Android Native plugin's Google Play Games result and data classes
// (request results, saved-game snapshots and conflicts, leaderboard scores, players).
using System.Collections.Generic;

public enum GPBoardTimeSpan { TODAY, WEEK, ALL_TIME }

public enum GPCollectionType { GLOBAL, FRIENDS }

public class GooglePlayResult
{
	public bool isSuccess;
	public GooglePlayResult() { }
	public GooglePlayResult(bool isSuccess) { this.isSuccess = isSuccess; }
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	public GP_Snapshot Snapshot;
	public GP_SpanshotLoadResult() { }
	public GP_SpanshotLoadResult(bool isSuccess, GP_Snapshot snapshot) : base(isSuccess) { Snapshot = snapshot; }
}

public class GP_SnapshotMeta
{
	public string Title;
	public string Description;
	public long LastModifiedTimestamp; // Unix time in milliseconds
	public long PlayedTime;
}

public class GP_Snapshot
{
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
	public string stringData;
}

public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot;            // the one stored on the server
	public GP_Snapshot ConflictingSnapshot; // the one this program tried to save
	private bool resolved;

	public GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
	{
		Snapshot = snapshot;
		ConflictingSnapshot = conflictingSnapshot;
	}

	/// <summary>Saves the chosen snapshot under its name and then reports it through ActionGameSaveResult.</summary>
	public void Resolve(GP_Snapshot chosen)
	{
		if (resolved) return;
		resolved = true;
		GooglePlaySavedGamesManager.instance.Keep(chosen);
	}
}

public class GPScore
{
	public string playerId;
	public long score;
	public GPScore(string playerId, long score) { this.playerId = playerId; this.score = score; }
}

public class GooglePlayerTemplate
{
	public string playerId;
	public string name;
	public GooglePlayerTemplate(string playerId, string name) { this.playerId = playerId; this.name = name; }
}

/// <summary>The kept best scores of one board. Time span and collection are not told apart: all are all-time bests.</summary>
public class GPLeaderBoard
{
	public string id;
	public readonly List<GPScore> scores = new List<GPScore>();

	public List<GPScore> GetScoresList(GPBoardTimeSpan span, GPCollectionType collection)
	{
		return new List<GPScore>(scores);
	}

	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection)
	{
		return scores.Find(s => s.playerId == GooglePlayManager.LOCAL_PLAYER_ID);
	}
}
