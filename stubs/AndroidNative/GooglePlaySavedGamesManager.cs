// Stand-in for the Android Native plugin's GooglePlaySavedGamesManager (saved-game snapshots).
// Answers come through the static events on a later frame. A save over a snapshot that changed
// elsewhere since this program last read or wrote it raises ActionConflict instead of saving.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlaySavedGamesManager : SA_Singleton<GooglePlaySavedGamesManager>
{
	public static Action<GooglePlayResult> ActionAvailableGameSavesLoaded = delegate { };
	public static Action ActionNewGameSaveRequest = delegate { }; // raised by the real saved-games screen; none here
	public static Action<GP_SpanshotLoadResult> ActionGameSaveLoaded = delegate { };
	public static Action<GP_SnapshotConflict> ActionConflict = delegate { };
	public static Action<GP_SpanshotLoadResult> ActionGameSaveResult = delegate { };

	public List<GP_SnapshotMeta> AvailableGameSaves = new List<GP_SnapshotMeta>();

	static GooglePlaySavedGamesManager()
	{
		Engine.Resetting += () =>
		{
			ActionAvailableGameSavesLoaded = delegate { };
			ActionNewGameSaveRequest = delegate { };
			ActionGameSaveLoaded = delegate { };
			ActionConflict = delegate { };
			ActionGameSaveResult = delegate { };
		};
	}

	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, string spanshotData, long PlayedTime)
	{
		if (!GooglePlayConnection.CheckState())
		{
			RunLater(() => ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(false, null)));
			return;
		}
		GP_Snapshot snapshot = new GP_Snapshot { stringData = spanshotData };
		snapshot.meta.Title = name;
		snapshot.meta.Description = description;
		snapshot.meta.LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		snapshot.meta.PlayedTime = PlayedTime;

		GooglePlayCloud.SavedSnapshot stored;
		if (GooglePlayCloud.Read().snapshots.TryGetValue(name, out stored) && stored != null && stored.snapshot != null
			&& GooglePlayCloud.ChangedElsewhere(name, stored))
		{
			GP_SnapshotConflict conflict = new GP_SnapshotConflict(stored.snapshot, snapshot);
			RunLater(() => ActionConflict?.Invoke(conflict));
			return;
		}
		Keep(snapshot);
	}

	internal void Keep(GP_Snapshot snapshot)
	{
		GooglePlayCloud.StoreSnapshot(snapshot);
		RunLater(() => ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(true, snapshot)));
	}

	public void LoadAvailableSavedGames()
	{
		RunLater(() =>
		{
			bool ok = GooglePlayConnection.CheckState();
			if (ok)
			{
				AvailableGameSaves = new List<GP_SnapshotMeta>();
				foreach (GooglePlayCloud.SavedSnapshot s in GooglePlayCloud.Read().snapshots.Values)
					if (s != null && s.snapshot != null) AvailableGameSaves.Add(s.snapshot.meta);
				AvailableGameSaves.Sort((a, b) => b.LastModifiedTimestamp.CompareTo(a.LastModifiedTimestamp));
			}
			ActionAvailableGameSavesLoaded?.Invoke(new GooglePlayResult(ok));
		});
	}

	public void LoadSpanshotByName(string name)
	{
		RunLater(() =>
		{
			GooglePlayCloud.SavedSnapshot stored = null;
			bool found = GooglePlayConnection.CheckState() && name != null
				&& GooglePlayCloud.Read().snapshots.TryGetValue(name, out stored) && stored != null && stored.snapshot != null;
			if (found) GooglePlayCloud.MarkSeen(name, stored);
			ActionGameSaveLoaded?.Invoke(new GP_SpanshotLoadResult(found, found ? stored.snapshot : null));
		});
	}
}
