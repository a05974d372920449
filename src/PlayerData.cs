/*
 * Holds the player's saved progress: owned and bought characters, coins, scores, play counts and
 * gift claims, with session-only fields marked to be left out when the object is serialized. The
 * coin balance is clamped, while a lifetime total and the coin achievements grow by every positive
 * amount added. Mute is stored apart from this object, in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable]
public class PlayerData {
	const string MUTE_KEY = "Mute key";
	public List<int> characters;
	public List<int>  charactersBought;
	int _coins;
	public int highScore;
	public int selectedCharacter;
	public int timesPlayed;
	public DateTime timestamp;
	public int giftsClaimed;
	public int totalCoins;
	public bool isGooglePlay;
	[NonSerialized]
	public Dictionary <long,string > friendsScore;
	[NonSerialized]
	public int timesPlayedSession;
	[NonSerialized]
	public bool isLoaded;

	public PlayerData (){
		characters = new List<int>();
		charactersBought = new List<int>();
	}

	public int coins {
		get {
			return _coins;
		}
		set {
			_coins = value;
			// Example: setting 10010 stores 9999 and setting -5 stores 0.
			_coins = Mathf.Clamp (_coins,0,9999);
		}
	}

	public void AddCharacter (int characterId){
		if (!characters.Contains(characterId)){
			characters.Add(characterId);
			Debug.Log ("Added Character " + characterId);
		}
	}

	/// <summary>
	/// True only until timesPlayed is first raised above zero.
	/// </summary>
	public bool IsNew () {
		return timesPlayed == 0;
	}

	public static bool IsMute () {
		
		// A key that was never set reads as 0, so the game starts unmuted.
		return PlayerPrefs.GetInt(MUTE_KEY) != 0;
	}
	
	public static void SetMute (bool mute) {
		
		PlayerPrefs.SetInt(MUTE_KEY,mute?1:0);
		
	}
	public void AddCoins(int coins){
		// Example: with 9990 coins, adding 20 caps the balance at 9999, but totalCoins and the
		// achievements still get the full 20; negative amounts only lower the balance, and never
		// below 0.
		this.coins +=coins;
		
		if(coins>0){
			SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_COINS_1", coins);
			SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_COINS_2", coins);
			SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_COINS_3", coins);
			SA_Singleton<GooglePlayManager>.instance.IncrementAchievementById("ACHIEVEMENT_ID_COINS_4", coins);
			totalCoins+=coins;
		}
	}
	
	public override string ToString ()
	{
		string s ="coins: " + coins;
		s +="\n highScore: " + highScore;
		s +="\n selectedCharacter: " + selectedCharacter;
		s +="\n timesPlayed: " + timesPlayed;
		s +="\n timestamp: " + timestamp;
		s+="\n characters: [";
		foreach(int c in characters){
			s+="\n " +c;
		}
		s+="\n]";
		return s;
	}
}
