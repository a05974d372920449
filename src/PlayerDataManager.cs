/*
 * Keeps one PlayerData instance, turns it into a JSON string and back, and stores that string in
 * PlayerPrefs and, while Google Play is connected, in a saved-game snapshot. Awake hooks the
 * handlers below to the saved-game and leaderboard events. LoadOnline starts a request for the
 * list of saves, then waits while isLoading is set. ActionAvailableGameSavesLoaded or
 * ActionGameSaveLoaded clears that flag, and ActionGameSaveLoaded also puts the snapshot text in
 * loadData. Load reads PlayerPrefs instead and falls back to Create. Friends' scores asked for by
 * LoadFriendsScore arrive in ActionScoreRequestReceived, which fills playerData.friendsScore.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class PlayerDataManager : UnitySingleton<PlayerDataManager>
{
	// -----------------------------------------
	private const string PLAYER_DATA_KEY = "Player Data Key";
	public const string PLAYER_ID = "Player Id";

	/// <summary>
	/// Every save is written under this one title. LoadOnline does not look for it by name: it
	/// loads whichever entry comes first in the list of available saves.
	/// </summary>
	private const string SNAP_SHOT_NAME = "SNAP_SHOT_SAVE";

	/// <summary>
	/// LoadOnline sets this and then yields each frame until a saved-game callback clears it. Only
	/// those callbacks end the wait.
	/// </summary>
	private bool isLoading = false;
	/// <summary>
	/// Set only when a snapshot load succeeds. LoadOnline deserializes it only if it is not null.
	/// </summary>
	private string loadData;

	/// <summary>
	/// Passed to CreateNewSnapshot with each online save.
	/// </summary>
	public Texture2D textureIcon;

	[SerializeField]
	public PlayerData playerData;

	// -----------------------------------------
	protected override void Awake ()
	{
		//activate the object
		base.Awake ();

		//subscribe for the events
		GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;

		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionConflict += ActionConflict;

		//Subscribe for request friend scores result
		GooglePlayManager.ActionScoreRequestReceived += ActionScoreRequestReceived;
	}

	// -----------------------------------------
	public static string Serialize (PlayerData playerData)
	{
		JSONObject root = JSONObject.Create ();

		// Simple Fields
		root.AddField ("coins", playerData.coins);
		root.AddField ("highScore", playerData.highScore);
		root.AddField ("selectedCharacter", playerData.selectedCharacter);
		root.AddField ("timesPlayed", playerData.timesPlayed);
		// The timestamp is stored as the string form of the 64-bit DateTime.ToBinary value.
		// TryGetDate reads it back with long.Parse, not through the numeric field that the int
		// values use.
		root.AddField ("timestamp", playerData.timestamp.ToBinary ().ToString ());
		root.AddField ("giftsClaimed", playerData.giftsClaimed);
		root.AddField ("totalCoins", playerData.totalCoins);
		// The bool is stored as 1 or 0. Deserialize treats only exactly 1 as true.
		root.AddField ("isGooglePlay", playerData.isGooglePlay ? 1 : 0);

		// Characters
		JSONObject charactersJsonObject = new JSONObject (JSONObject.Type.ARRAY);
		foreach (int character in playerData.characters) {
			charactersJsonObject.Add (character);
		}
		root.AddField ("characters", charactersJsonObject);

		// Characters Bought
		JSONObject charactersBoughtJsonObject = new JSONObject (JSONObject.Type.ARRAY);
		foreach (int character in playerData.charactersBought) {
			charactersBoughtJsonObject.Add (character);
		}
		root.AddField ("charactersBought", charactersBoughtJsonObject);

		return root.ToString ();
	}

	// -----------------------------------------
	public static PlayerData Deserialize (string jsonString)
	{
		// Each simple field is read through a helper that returns a default instead of throwing,
		// so a field that is absent or unreadable still yields a usable PlayerData. Each list has
		// its own try block, so one bad array does not stop the other from loading. Entries read
		// before a failure stay in the list.
		JSONObject root = JSONObject.Create (jsonString);
		PlayerData playerData = new PlayerData ();

		// Simple Fields
		playerData.coins = TryGetInt (root, "coins");
		playerData.highScore = TryGetInt (root, "highScore");
		playerData.selectedCharacter = TryGetInt (root, "selectedCharacter");
		playerData.timesPlayed = TryGetInt (root, "timesPlayed");
		playerData.timestamp = TryGetDate (root, "timestamp");
		playerData.giftsClaimed = TryGetInt (root, "giftsClaimed");
		playerData.totalCoins = TryGetInt (root, "totalCoins");
		playerData.isGooglePlay = TryGetInt (root, "isGooglePlay") == 1;

		// Characters
		try {
			foreach (JSONObject characterJsonObject in root.GetField("characters").list) {
				// The JSON number is cast to int, which drops any fractional part.
				playerData.characters.Add ((int)characterJsonObject.n);
			}
		} catch (Exception e) {
			Debug.LogWarning (e.Message);
		}

		// Characters Bought
		try {
			foreach (JSONObject characterJsonObject in root.GetField("charactersBought").list) {
				playerData.charactersBought.Add ((int)characterJsonObject.n);
			}
		} catch (Exception e) {
			Debug.LogWarning (e.Message);
		}

		return playerData;
	}

	//Helpers
	private static int TryGetInt (JSONObject jsonObject, string fieldName)
	{
		try {
			// Any exception while reading gives 0 and a warning. A stored 0 and a failed read
			// therefore look the same to the caller.
			return (int)jsonObject.GetField (fieldName).n;
		} catch (Exception e) {
			Debug.LogWarning ("Could deserialize field " + fieldName);
			return 0;
		}
	}
	
	private static DateTime TryGetDate (JSONObject jsonObject, string fieldName)
	{
		try {
			// If the field cannot be parsed, the current time is used in its place.
			return DateTime.FromBinary (long.Parse (jsonObject.GetField (fieldName).str));
		} catch (Exception e) {
			Debug.LogWarning ("Could deserialize field " + fieldName);
			return DateTime.Now;
		}
	}

	// -----------------------------------------
	private static string UTF8ByteArrayToString (byte[] characters)
	{
		UTF8Encoding encoding = new UTF8Encoding ();
		string constructedString = encoding.GetString (characters);
		return (constructedString);
	}

	// Converts the string to UTF8 Byte array and is used in De serializing
	private static byte[] StringToUTF8ByteArray (string pXmlString)
	{
		UTF8Encoding encoding = new UTF8Encoding ();
		byte[] byteArray = encoding.GetBytes (pXmlString);
		return byteArray;
	}

	public void Save (PlayerData playerData)
	{
		// The timestamp is set before serializing, so the snapshot and PlayerPrefs both receive
		// the same text with the new time.
		playerData.timestamp = DateTime.Now;
		string jsonString = PlayerDataManager.Serialize (playerData);

		//Saving to Google place, if connected to Google Services
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			string description = "Modified data at: " + System.DateTime.Now.ToString ("MM/dd/yyyy H:mm:ss");

			//Subskribing to the action only when we save the data
			GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
			SA_Singleton<GooglePlaySavedGamesManager>.instance.CreateNewSnapshot (SNAP_SHOT_NAME, description, textureIcon, jsonString, playerData.timesPlayed);
		}
		// Written whether or not the online save was requested, so Load always has a local copy of
		// the latest save.
		PlayerPrefs.SetString (PLAYER_DATA_KEY, jsonString);
	}

	public IEnumerator LoadOnline ()
	{
		//Load the game  if connected to Google Services
		if (GooglePlayConnection.CheckState ()) {
			SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadAvailableSavedGames ();
			isLoading = true;
			// Yields one frame at a time until a saved-game callback sets isLoading to false.
			while (isLoading) {
				yield return null;
			}

			// If no snapshot loaded successfully, or its JSON fails to parse, playerData keeps its
			// previous value and isLoaded is not set here.
			if (loadData != null) {
				try {
					playerData = PlayerDataManager.Deserialize (loadData);
					playerData.isLoaded = true;
				} catch (Exception e) {
					Debug.LogError (e);
				}				
			}
		}
	}
	
	/// <summary>
	/// Reads local data only. A missing key or unreadable JSON produces a fresh player from Create.
	/// isLoaded is set on every path.
	/// </summary>
	public void Load ()
	{
        //Could not load from google services, load local data
		if (PlayerPrefs.HasKey (PLAYER_DATA_KEY)) {
			try {
				playerData = PlayerDataManager.Deserialize (PlayerPrefs.GetString (PLAYER_DATA_KEY));
			} catch (Exception e) {
				Debug.LogError (e);
				playerData = PlayerDataManager.Create ();
			}
		} else {
			playerData = PlayerDataManager.Create ();
		}
		playerData.isLoaded = true;		
	}

	//---------------
	public void LoadFriendsScore ()
	{

        // Requesting Friends Score only once
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED && playerData.friendsScore == null) {						
			// The dictionary is created before the results arrive, so a second call made while the
			// request is still pending does not send another request.
			playerData.friendsScore = new Dictionary<long, string>();
			
			//Loading connected palyers to read real profiles
			SA_Singleton<GooglePlayManager>.instance.loadConnectedPlayers();
			
			Debug.Log("==> Trying to Load Friends Score");
            //Loading friends leave this leaderboard if you don't want score accessable only from the #Friends filter
			SA_Singleton<GooglePlayManager>.instance.LoadPlayerCenteredScores(GameController.LB_TOP_SCORES, GPBoardTimeSpan.ALL_TIME, GPCollectionType.FRIENDS, 25);
		}
	}

	//Static Methods
	public static PlayerData Create ()
	{
		Debug.Log ("Creating new Player");
		PlayerData playerData = new PlayerData ();
		// Relies on CharacterSelectionController already holding at least one character. The first
		// one is both unlocked and selected.
		Character firstCharacter = UnitySingleton<CharacterSelectionController>.instance.characters [0];
		playerData.AddCharacter (firstCharacter.id);
		playerData.selectedCharacter = firstCharacter.id;
		return playerData;
	}

	void ActionNewGameSaveRequest ()
	{
		Debug.Log ("New  Game Save Requested, Creating new save..");
	}
	
	void ActionGameSaveLoaded (GP_SpanshotLoadResult result)
	{
		if (result.isSuccess) {
			loadData = result.Snapshot.stringData;
		}
		// Cleared on both success and failure, so LoadOnline always resumes after a load attempt.
		isLoading = false;
	}
	
	void ActionConflict (GP_SnapshotConflict result)
	{
		// Conflict Resolving for snapshot
		// Simply selects last modified snapshot
		
		GP_Snapshot s =	result.Snapshot;
		GP_Snapshot cs = result.ConflictingSnapshot;
		
		GP_Snapshot mergedSnapshot = s;
		// The conflicting snapshot wins only if it is strictly newer. On equal timestamps
		// result.Snapshot is kept.
		if (s.meta.LastModifiedTimestamp < cs.meta.LastModifiedTimestamp) {
			mergedSnapshot = cs;
		}
		
		result.Resolve (mergedSnapshot);
	}

	private void ActionGameSaveResult (GP_SpanshotLoadResult result)
	{
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		Debug.Log ("Game Saved: " + result.isSuccess);
	}
	
	void ActionAvailableGameSavesLoaded (GooglePlayResult res)
	{
		if (res.isSuccess) {
			
			//loading first savev
			if (SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves.Count > 0) {
				GP_SnapshotMeta meta = SA_Singleton<GooglePlaySavedGamesManager>.instance.AvailableGameSaves [0];
				SA_Singleton<GooglePlaySavedGamesManager>.instance.LoadSpanshotByName (meta.Title);
			} else {
				isLoading = false;
			}
		} else {
			isLoading = false;
		}
	}

    //When the Google Services pass the scores to 
	void ActionScoreRequestReceived (GooglePlayResult obj)
	{
		GPLeaderBoard leaderboard = SA_Singleton<GooglePlayManager>.instance.GetLeaderBoard (GameController.LB_TOP_SCORES);
		if (leaderboard == null) {
			Debug.Log ("No Leaderboard found");
			return;
		}
		
		List<GPScore> scores = leaderboard.GetScoresList (GPBoardTimeSpan.ALL_TIME, GPCollectionType.FRIENDS);
		GPScore currentScore = leaderboard.GetCurrentPlayerScore (GPBoardTimeSpan.ALL_TIME, GPCollectionType.FRIENDS);

        //Creating a score
		playerData.friendsScore = new Dictionary<long, string> ();
		foreach (GPScore score in scores) {
			GooglePlayerTemplate player = SA_Singleton<GooglePlayManager>.instance.GetPlayerById (score.playerId);
			if (player != null) {
				if (playerData.friendsScore.ContainsKey (score.score)) {
					playerData.friendsScore [score.score] = player.name;
				} else {
					playerData.friendsScore.Add (score.score, player.name);
				}
			}
        }

        //Adding score to the friends list
		GooglePlayerTemplate currentPlayer = SA_Singleton<GooglePlayManager>.instance.GetPlayerById (currentScore.playerId);
		if (currentPlayer != null) {
			if (playerData.friendsScore.ContainsKey (currentScore.score)) {
				playerData.friendsScore [currentScore.score] = currentPlayer.name;
			} else {
				playerData.friendsScore.Add (currentScore.score, currentPlayer.name);
			}
		}
	}
}
