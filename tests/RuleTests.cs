/*
 * Checks the rules that the played jobs rest on: how level pieces are chosen along the level,
 * weighted random drawing, coin limits and totals, settling of saved-game conflicts, and reading
 * player data back from its JSON text. Most tests call game classes directly rather than through
 * host commands. Like every GameTest, each one runs on a launched host with its own save folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests : GameTest
{
	[Fact]
	public void LevelWeightsUseTheBasePieceUpToZeroEasyPiecesFirstAndTheWeightsOf65Beyond()
	{
		Do("press Play");
		// Pieces up to level 0 are all the base piece with id 0. Beyond that they use ids 1 and 2,
		// and two neighbours above level 0 never share an id.
		Assert.All(Pieces.Where(p => p.nLevel <= 0), p => Assert.Equal(0, p.id));
		Assert.All(Pieces.Where(p => p.nLevel > 0), p => Assert.Contains(p.id, new[] { 1, 2 }));
		Assert.All(Pieces.Zip(Pieces.Skip(1)).Where(p => p.First.nLevel > 0), p => Assert.NotEqual(p.First.id, p.Second.id));

		// The last piece is three levels past the score. A round starts at score 0 with levels up
		// to 3, so a score of 99 plus one gate, which makes 100, must end the level at 103.
		Game.score = 99;
		Do("gate");
		Assert.Equal(103, Pieces.Last().nLevel);
	}

	[Fact]
	public void WeightedRandomizerDrawsByWeight()
	{
		// With weights of 1 and 3, "a" should come up a quarter of the time, about 1000 of 4000
		// draws, so 850 to 1150 is allowed. A key with weight 0 is never drawn.
		var randomizer = WeightedRandomizer.From(new Dictionary<string, int> { { "a", 1 }, { "b", 3 }, { "never", 0 } });
		var draws = Enumerable.Range(0, 4000).Select(i => randomizer.TakeOne()).ToList();
		Assert.DoesNotContain("never", draws);
		Assert.InRange(draws.Count(d => d == "a"), 850, 1150);

		var allZero = WeightedRandomizer.From(new Dictionary<int, int> { { 1, 0 }, { 2, 0 } });
		// When every weight is zero, a draw still returns one of the keys instead of failing.
		Assert.Contains(allZero.TakeOne(), new[] { 1, 2 });
	}

	[Fact]
	public void CoinsAreClampedButTotalsCountEveryCoinEarned()
	{
		SignIn();
		// Coins stop at 9999, so adding 10 to 9995 gives 9999, yet the total counts all 10. A
		// withdrawal larger than the balance leaves 0 and does not lower the total. Signed in, the
		// 10 coins earned reach the coin achievement as 10 steps.
		Data.coins = 9995;
		Data.AddCoins(10);
		Assert.Equal(9999, Data.coins);
		Assert.Equal(10, Data.totalCoins);
		Data.AddCoins(-20000);
		Assert.Equal(0, Data.coins);
		Assert.Equal(10, Data.totalCoins);
		Assert.Equal(10, Service.GetAchievementSteps("ACHIEVEMENT_ID_COINS_1"));
	}

	static GP_Snapshot Snapshot(string data, long time)
	{
		var snapshot = new GP_Snapshot { stringData = data };
		snapshot.meta.Title = "SNAP_SHOT_SAVE";
		snapshot.meta.LastModifiedTimestamp = time;
		return snapshot;
	}

	[Fact]
	public void SavedGameConflictKeepsTheNewestSnapshot()
	{
		// The snapshot with the later timestamp is written to the cloud file, whichever side it
		// came from. On equal times the stored one, the first argument, is kept.
		GooglePlaySavedGamesManager.ActionConflict(new GP_SnapshotConflict(Snapshot("stored-newer", 2000), Snapshot("saved-older", 1000)));
		Assert.Contains("stored-newer", File.ReadAllText(GooglePlayCloud.FilePath));
		GooglePlaySavedGamesManager.ActionConflict(new GP_SnapshotConflict(Snapshot("stored-older", 1000), Snapshot("saved-newer", 2000)));
		Assert.Contains("saved-newer", File.ReadAllText(GooglePlayCloud.FilePath));
		GooglePlaySavedGamesManager.ActionConflict(new GP_SnapshotConflict(Snapshot("stored-same", 3000), Snapshot("saved-same", 3000)));
		Assert.Contains("stored-same", File.ReadAllText(GooglePlayCloud.FilePath));
	}

	[Fact]
	public void SerializedPlayerDataKeepsEveryFieldAndFallsBackFieldByField()
	{
		var data = new PlayerData { coins = 42, highScore = 17, selectedCharacter = 3, timesPlayed = 9, giftsClaimed = 2, totalCoins = 300, isGooglePlay = true };
		data.timestamp = new DateTime(2026, 5, 6, 7, 8, 9, DateTimeKind.Utc);
		data.characters.AddRange(new[] { 0, 3 });
		data.charactersBought.Add(3);
		// A full round trip through the serializer must give back every field, including the UTC
		// timestamp and both lists.
		PlayerData back = PlayerDataManager.Deserialize(PlayerDataManager.Serialize(data));
		Assert.Equal(new object[] { 42, 17, 3, 9, 2, 300, true, data.timestamp },
			new object[] { back.coins, back.highScore, back.selectedCharacter, back.timesPlayed, back.giftsClaimed, back.totalCoins, back.isGooglePlay, back.timestamp });
		Assert.Equal(new[] { 0, 3 }, back.characters);
		Assert.Equal(new[] { 3 }, back.charactersBought);

		// A malformed save is read field by field. A fraction is cut to an int, so 12.9 gives 12,
		// and a missing field gets its default. A bad timestamp becomes the current time, a number
		// where a bool belongs reads as false, and a number where a list belongs gives an empty
		// list.
		PlayerData partial = PlayerDataManager.Deserialize("{\"highScore\": 5, \"coins\": 12.9, \"timestamp\": \"soon\", \"isGooglePlay\": 2, \"characters\": 7, \"charactersBought\": [1]}");
		Assert.Equal(5, partial.highScore);
		Assert.Equal(12, partial.coins);
		Assert.Equal(0, partial.timesPlayed);
		Assert.False(partial.isGooglePlay);
		Assert.InRange(partial.timestamp, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		Assert.Empty(partial.characters);
		Assert.Equal(new[] { 1 }, partial.charactersBought);

		// A saved player text that is not JSON at all is replaced on launch by a new player who
		// owns only character 0.
		PlayerPrefs.SetString("Player Data Key", "not json");
		Launch();
		Assert.Equal(new[] { 0 }, Data.characters);
	}
}
