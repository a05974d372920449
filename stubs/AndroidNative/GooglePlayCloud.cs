// Stand-in for the Google Play Games servers behind the Android Native plugin: achievement steps,
// leaderboard scores and saved-game snapshots, kept in one JSON file (FilePath, under
// Application.persistentDataPath). It is read again on each request and written on each change,
// so it outlives a program restart and sees changes that another program made to the file.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class GooglePlayCloud
{
	public const string FileName = "google-play.json";

	/// <summary>The "server" file, for a host or test to read or to change as another device would.</summary>
	public static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

	internal class Data
	{
		public Dictionary<string, int> achievements = new Dictionary<string, int>();
		// board id -> player id -> that player's best score
		public Dictionary<string, Dictionary<string, long>> leaderboards = new Dictionary<string, Dictionary<string, long>>();
		public Dictionary<string, SavedSnapshot> snapshots = new Dictionary<string, SavedSnapshot>();
	}

	internal class SavedSnapshot
	{
		public int version;
		public GP_Snapshot snapshot;
	}

	private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	// The snapshot records (file path + name -> JSON) this program last read or wrote.
	private static readonly Dictionary<string, string> seen = new Dictionary<string, string>();

	static GooglePlayCloud()
	{
		Engine.Resetting += seen.Clear;
	}

	internal static Data Read()
	{
		Data data = null;
		if (File.Exists(FilePath))
		{
			try { data = JsonSerializer.Deserialize<Data>(File.ReadAllText(FilePath), options); }
			catch (JsonException e) { Debug.Log("Unreadable " + FilePath + ": " + e.Message); }
		}
		data = data ?? new Data();
		data.achievements = data.achievements ?? new Dictionary<string, int>();
		data.leaderboards = data.leaderboards ?? new Dictionary<string, Dictionary<string, long>>();
		data.snapshots = data.snapshots ?? new Dictionary<string, SavedSnapshot>();
		return data;
	}

	internal static void Write(Data data)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
		File.WriteAllText(FilePath, JsonSerializer.Serialize(data, options));
	}

	internal static void MarkSeen(string name, SavedSnapshot stored)
	{
		seen[FilePath + "|" + name] = JsonSerializer.Serialize(stored, options);
	}

	/// <summary>True when this program read or wrote the snapshot before and it has changed since.</summary>
	internal static bool ChangedElsewhere(string name, SavedSnapshot stored)
	{
		string last;
		return seen.TryGetValue(FilePath + "|" + name, out last) && last != JsonSerializer.Serialize(stored, options);
	}

	internal static void StoreSnapshot(GP_Snapshot snapshot)
	{
		Data data = Read();
		SavedSnapshot old;
		data.snapshots.TryGetValue(snapshot.meta.Title, out old);
		SavedSnapshot stored = new SavedSnapshot { version = old == null ? 1 : old.version + 1, snapshot = snapshot };
		data.snapshots[snapshot.meta.Title] = stored;
		Write(data);
		MarkSeen(snapshot.meta.Title, stored);
	}
}
