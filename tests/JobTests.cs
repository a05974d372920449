/*
 * Plays the game through host commands such as pressing buttons, scoring a gate, taking a coin,
 * hitting a wall, touching, waiting, scrolling the gallery, picking a character and pressing
 * escape. After each command, the tests check UI panels and texts, the player data and its save,
 * and the records kept by the stubs: sounds played, videos shown, URLs opened, shared files and
 * leaderboard or achievement screens shown. A second Launch inside a test restarts the game on the
 * same save folder, to show what survives a restart. Every test starts as a new player.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job, played as a player would.</summary>
public class JobTests : GameTest
{
	[Fact]
	public void LaunchGivesANewPlayerTheFirstCharacterAndReadsTheSaveBack()
	{
		Assert.Equal(new[] { 0 }, Data.characters);
		Assert.Equal(0, Data.selectedCharacter);
		Assert.True(Ui.panelMenu.activeSelf);
		Assert.Equal("0", Ui.txtHighScore.text);
		Assert.Equal("0", Ui.txtCoins.text);
		// These reminders fall 86400, 172800, 259200 and 604800 seconds ahead, that is one, two,
		// three and seven days.
		Assert.Equal(new[] { 86400, 172800, 259200, 604800 }, SA_Singleton<AndroidNotificationManager>.instance.scheduled.Select(n => n.seconds));

		Do("press Play", "gate", "coin", "wall");
		// A round with one gate, one coin and a crash, then a restart. The score of 1 and the play
		// count come back from the save. The reminders still number four rather than eight, so a
		// launch does not add a second set on top of the first.
		Launch();

		Assert.Equal("1", Ui.txtHighScore.text);
		Assert.Equal(Data.coins.ToString(), Ui.txtCoins.text);
		Assert.Equal(1, Data.timesPlayed);
		Assert.Equal(4, SA_Singleton<AndroidNotificationManager>.instance.scheduled.Count);
	}

	/// <summary>
	/// The layout every new round must have: the chosen character's player at (0, 3, 0), six pieces
	/// at levels -2 to 3, and the tutorial and in-game panels shown instead of the menu.
	/// </summary>
	void AssertRoundStarted(int character, int timesPlayed)
	{
		Assert.Equal("Player " + Scene.CharacterNames[character] + "(Clone)", Game.player.name);
		Assert.Equal(new Vector3(0, 3, 0), Game.player.transform.position);
		Assert.Equal(new[] { -2, -1, 0, 1, 2, 3 }, Pieces.Select(p => p.nLevel));
		Assert.True(Ui.panelTutorial.activeSelf);
		Assert.True(Ui.panelInGame.activeSelf);
		Assert.False(Ui.panelMenu.activeSelf);
		Assert.Equal(timesPlayed, Data.timesPlayed);
	}

	[Fact]
	public void PlayGalleryPickAndTheDrawsPlayButtonStartTheSameRound()
	{
		Do("press Play");
		AssertRoundStarted(0, 1);

		// Four seconds after a crash the continue panel has given way to the menu, so the gallery
		// can be opened. Picking character 0 there starts the second round.
		Do("wall", "wait 4", "press Characters", "pick 0");
		AssertRoundStarted(0, 2);

		Do("wall", "wait 4");
		Data.coins = 100;
		// With 100 coins, the fourth tap on the tree completes a draw. The draw's play button then
		// starts a round with the character it selected.
		Do("press Characters", "press Buy Character", "press Tree", "press Tree", "press Tree", "press Tree", "press Play Character");
		AssertRoundStarted(Data.selectedCharacter, 3);
		Assert.NotEqual(0, Data.selectedCharacter);
	}

	[Fact]
	public void TouchRopesThePlayerToTheCeilingAheadAndLettingGoDropsIt()
	{
		Do("press Play", "touch down");
		PlayerController player = Game.player;
		// The rope is hooked at (3, 8.5, 0), above and ahead of the player who starts at (0, 3,
		// 0). The line's second point is drawn at the player.
		Assert.Equal(new Vector3(3, 8.5f, 0), player.joint.connectedAnchor);
		Assert.False(Ui.panelTutorial.activeSelf);
		LineRenderer line = player.GetComponent<LineRenderer>();
		Assert.True(line.enabled);
		Assert.Equal(player.transform.position, line.GetPosition(1));

		Do("touch up");
		// == is used rather than Assert.Null so that a joint destroyed by letting go counts as
		// null through the engine Object's equality.
		Assert.True(player.joint == null);
	}

	[Fact]
	public void RopeOnAMovingPlatformFollowsIt()
	{
		Do("press Play");
		MovingCube platform = null;
		// Scores up to 60 gates until a piece holding a moving platform has been generated.
		for (int i = 0; i < 60 && platform == null; i++)
		{
			Do("gate");
			platform = LevelGenerator.instance.levelContainer.GetComponentsInChildren<MovingCube>().FirstOrDefault();
		}
		Assert.NotNull(platform);
		PlayerController player = Game.player;
		// Places the player 3 units left of the platform and 4 below it, so the rope thrown up and
		// ahead hooks onto the platform and the player records it as the moving platform.
		player.transform.position = platform.transform.position - new Vector3(3, 4, 0);
		Do("touch down");
		Assert.Equal(platform.transform, player.movingPlatform);

		// The anchor must travel with the platform. After a second it has moved at least 0.5, yet
		// it stays within 0.2 of the platform minus the offset it had when hooked.
		Vector3 offset = platform.transform.position - player.joint.connectedAnchor;
		Vector3 anchor = player.joint.connectedAnchor;
		Do("wait 1");
		Assert.InRange(Vector3.Distance(anchor, player.joint.connectedAnchor), 0.5f, 20f);
		Assert.InRange(Vector3.Distance(platform.transform.position - offset, player.joint.connectedAnchor), 0, 0.2f);
	}

	[Fact]
	public void ScoreGateRaisesScoreAndBestAndMovesTheLevelOnePiece()
	{
		Data.highScore = 2;
		Do("press Play");
		// With a best of 2, the best-score marker shows on Pieces[4]. Levels run from -2, so index
		// 4 is level 2, and the piece at level 1 shows no marker.
		Assert.True(ScorePanel(Pieces[4]).Find("Text High Score").gameObject.activeSelf);
		Assert.False(ScorePanel(Pieces[3]).Find("Text High Score").gameObject.activeSelf);

		Do("gate");
		Assert.Equal(1, Game.score);
		Assert.Equal(2, Data.highScore);
		// One gate gives a score of 1 and leaves the best at 2. The lowest piece at level -2 is
		// dropped and a new one at level 4 is added.
		Assert.Equal(new[] { -1, 0, 1, 2, 3, 4 }, Pieces.Select(p => p.nLevel));

		Do("gate");
		// The gate that reaches the stored best of 2 plays the high-score sound. The next gate
		// raises the best to 3 and shows it in game, yet it plays the plain score sound.
		Assert.Equal("highscore", SoundManager.played.Last(s => s.Contains("score")));
		Do("gate");
		Assert.Equal(3, Data.highScore);
		Assert.Equal("3", Ui.inGameHighScore.text);
		Assert.Equal("score", SoundManager.played.Last(s => s.Contains("score")));
	}

	[Fact]
	public void PickingUpACoinAddsItAndRemovesIt()
	{
		Do("press Play");
		// The coin command replies "no coin" when there is nothing to take. Each such reply scores
		// one more gate, up to 20 times, and the loop stops on the first coin taken without
		// scoring another gate.
		for (int i = 0; i < 20 && Do("coin").Contains("no coin"); i++) Do("gate");
		Assert.Equal(1, Data.coins);
		Assert.Equal(1, Data.totalCoins);
		Assert.Equal("1", Ui.inGameCoins.text);
		Assert.Equal("1", Ui.txtCoins.text);
		Assert.Contains("coinpickup", Ui.panelInGame.GetComponent<Animator>().triggers);
		Assert.NotNull(Engine.Find<ParticleSystemAutoDestroy>(p => true));

		// The pickup effect removes itself within a second, and the coin is gone, so the next coin
		// command finds nothing.
		Do("wait 1");
		Assert.Null(Engine.Find<ParticleSystemAutoDestroy>(p => true));
		Assert.Contains("no coin", Do("coin"));
	}

	[Fact]
	public void CrashOpensTheContinuePanelSavesAndReturnsToTheMenu()
	{
		Do("press Play", "gate", "wall");
		Assert.True(Ui.panelContinue.activeSelf);
		// A continue costs 10 coins after the first crash. A new player has none, so the coin
		// button is disabled. The best score of 1 is already in the saved player data while the
		// panel is still up.
		Assert.Equal("-10", Ui.txtContinueCoins.text);
		Assert.False(Ui.btnContinueCoins.interactable);
		Assert.Equal(1, PlayerDataManager.Deserialize(PlayerPrefs.GetString("Player Data Key")).highScore);
		Assert.Equal(8, Game.player.GetComponent<VoxelParticleSystem>().particles[0].count);

		// The continue panel stays at 3 seconds. By 4 seconds the menu is back and the player
		// object is gone.
		Do("wait 3");
		Assert.True(Ui.panelContinue.activeSelf);
		Do("wait 1");
		Assert.True(Ui.panelMenu.activeSelf);
		Assert.False(Ui.panelContinue.activeSelf);
		Assert.True(Game.player == null);
	}

	[Fact]
	public void ContinueWithCoinsChargesTheRisingCost()
	{
		Data.coins = 25;
		Do("press Play", "gate", "wall", "press Continue Coins");
		// From 25 coins the first continue takes 10, leaving 15, and play resumes with the score
		// kept.
		Assert.Equal(15, Data.coins);
		Assert.False(Ui.panelContinue.activeSelf);
		Assert.True(Game.player.canControl);
		Assert.Equal(1, Game.score);

		Do("wait 4");
		Assert.True(Ui.panelInGame.activeSelf);
		Do("wall");
		// The second continue costs 20. With 15 coins the button cannot be pressed, so the host
		// answers "nothing to press" and no coins are taken.
		Assert.Equal("-20", Ui.txtContinueCoins.text);
		Assert.Contains("nothing to press", Do("press Continue Coins"));
		Assert.Equal(15, Data.coins);
	}

	[Fact]
	public void ContinueWithVideoRestartAndQuit()
	{
		Do("press Play", "gate", "wall", "press Continue Video");
		Assert.Equal(1, AdsController.instance.videosShown);
		Assert.Equal(1, Game.timesContinue);
		Assert.True(Game.player.canControl);
		Assert.Equal(1, Game.score);
		// A watched video continues the round with the score of 1 kept, counts one continue, and
		// empties the crash particles.
		Assert.Equal(0, Game.player.GetComponent<VoxelParticleSystem>().particles[0].count);

		// Restart begins a fresh round that counts as the second play. Continue Quit then hides
		// the in-game panel, and the menu is back after 4 seconds.
		Do("wall", "press Restart", "wait 5");
		Assert.Equal(0, Game.score);
		Assert.Equal(2, Data.timesPlayed);
		Assert.True(Ui.panelInGame.activeSelf);

		Do("wall", "press Continue Quit");
		Assert.False(Ui.panelInGame.activeSelf);
		Do("wait 4");
		Assert.True(Ui.panelMenu.activeSelf);
	}

	[Fact]
	public void UnfinishedContinueVideoRestartsTheRound()
	{
		// The stub's video is made to stop early. An unfinished video then starts a new round,
		// with score 0 and a second play counted, instead of continuing the first one.
		AdsController.instance.videoCompletes = false;
		Do("press Play", "gate", "wall", "press Continue Video");
		Assert.Equal(0, Game.score);
		Assert.Equal(2, Data.timesPlayed);
		Assert.False(Ui.panelContinue.activeSelf);
		Assert.True(Game.player.canControl);
	}

	[Fact]
	public void VideoEarnsTwentyCoinsAndACoinShower()
	{
		Do("press Video");
		Assert.Equal(20, Data.coins);
		Assert.Equal("20", Ui.txtCoins.text);
		// The reward of 20 coins shows at once, and 20 shower coins are active. After 10 seconds,
		// ten coin sounds have played and no shower coin is still active.
		Assert.Equal(20, Ui.coinShower.coinsBuffer.Count(c => c.activeSelf));

		Do("wait 10");
		Assert.Equal(10, SoundManager.played.Count(s => s == "coin"));
		Assert.Equal(0, Ui.coinShower.coinsBuffer.Count(c => c.activeSelf));
	}

	[Fact]
	public void FirstFreeGiftIs120AndThenTheWaitPanelShowsTheTimeLeft()
	{
		Assert.True(Ui.giftNotification.activeSelf);
		Do("press Gift", "press Open Gift");
		Assert.Equal(120, Data.coins);
		Assert.Equal("120", Ui.txtFreeGiftCoins.text);
		Assert.False(Ui.giftNotification.activeSelf);
		Assert.Equal(20, Ui.coinShower.coinsBuffer.Count(c => c.activeSelf));
		Assert.Equal(2, SoundManager.played.Count(s => s == "button"));

		Do("press Close Gift", "press Gift");
		Assert.True(Ui.panelFreeGiftWait.activeSelf);
		// The time left is shown as hours, minutes and seconds, just under six hours right after a
		// claim.
		Assert.Matches("^05:59:[0-5][0-9]$", Ui.freeGiftTime.text);

		// Moving the stored claim time 7 hours back makes the six-hour wait run out. The next gift
		// is then expected to be a multiple of 10 between 40 and 130.
		PlayerPrefs.SetString(TimedRewardsInterface.PREFS_KEY, System.DateTime.UtcNow.AddHours(-7).Ticks.ToString());
		Do("press Close Gift Wait", "press Gift", "press Open Gift");
		Assert.Equal(0, (Data.coins - 120) % 10);
		Assert.InRange(Data.coins - 120, 40, 130);
	}

	[Fact]
	public void GalleryOpensOwnedCharactersLocksOthersAndNamesTheCentredOne()
	{
		Data.AddCharacter(3);
		Data.selectedCharacter = 3;
		Do("press Characters");
		Transform content = Ui.scrollRectCharacter.content;
		Assert.Equal(5, content.childCount);
		for (int i = 0; i < 5; i++)
		{
			var item = content.GetChild(i).GetComponent<Character>();
			// Only the owned characters 0 and 3 are unlocked and tappable. The locked ones use the
			// gray material.
			Assert.Equal(i != 0 && i != 3, item.locked);
			Assert.Equal(!item.locked, item.GetComponent<Button>().interactable);
			Assert.Equal(item.locked, item.uiMesh.GetComponent<Renderer>().sharedMaterial == Ui.materialGray);
		}
		// The selected character 3 is centred in the gallery, scaled to 1.3, and named. Scrolling
		// by one centres the next character, which is locked, so picking it is refused.
		Assert.Equal(Vector3.one * 1.3f, content.GetChild(3).localScale);
		Assert.Equal("Lemon", Ui.characterName.text);

		Do("scroll 1");
		Assert.Equal("Banana", Ui.characterName.text);
		Assert.Contains("locked", Do("pick 1"));
	}

	[Fact]
	public void TreeDrawTakesFourTapsAndWinsANewCharacter()
	{
		Data.coins = 150;
		Do("press Characters", "press Buy Character", "press Tree", "press Tree", "press Tree");
		// The first three taps charge nothing and show no rays. The fourth takes 100 coins, wins a
		// character not yet owned and selects it.
		Assert.Equal(150, Data.coins);
		Assert.False(Ui.rays.activeSelf);

		Do("press Tree");
		Assert.Equal(50, Data.coins);
		int prize = Data.selectedCharacter;
		Assert.NotEqual(0, prize);
		Assert.Contains(prize, Data.characters);
		Assert.Equal(Scene.CharacterNames[prize], Ui.txtWinCharacterName.text);
		Assert.True(Ui.txtNewCharacter.gameObject.activeSelf);
		// With 50 coins left, the button for another prize is disabled. A further tap on the tree
		// charges nothing, and the rays grow over the next 2 seconds.
		Assert.False(Ui.btnWinAnotherPrize.interactable);
		Assert.Single(Ui.panelWinCharacterParent.GetComponentsInChildren<MeshRenderer>());
		Assert.True(Ui.rays.activeSelf);
		Do("press Tree");
		Assert.Equal(50, Data.coins);
		Do("wait 2");
		Assert.InRange(Ui.rays.transform.localScale.x, 5.9f, 15f);

		// Back in the gallery, the prize is the centred name and its item is now tappable.
		Do("press Win Back", "press Characters");
		Assert.Equal(Scene.CharacterNames[prize], Ui.characterName.text);
		Assert.True(Ui.scrollRectCharacter.content.GetChild(prize).GetComponent<Button>().interactable);
	}

	[Fact]
	public void DrawOfAnOwnedCharacterKeepsTheSelection()
	{
		// All five characters are owned. The draw still costs the full 100 coins but changes
		// nothing: the selection stays 0, and neither the new-character text nor the rays are
		// shown.
		for (int i = 1; i < 5; i++) Data.AddCharacter(i);
		Data.selectedCharacter = 0;
		Data.coins = 100;
		Do("press Characters", "press Buy Character", "press Tree", "press Tree", "press Tree", "press Tree");
		Assert.Equal(0, Data.coins);
		Assert.Equal(0, Data.selectedCharacter);
		Assert.False(Ui.txtNewCharacter.gameObject.activeSelf);
		Assert.False(Ui.rays.activeSelf);
	}

	[Fact]
	public void SettingsMuteIsKeptSignChangesTheLabelAndLoadBringsBackTheCloudSave()
	{
		Do("press Settings", "press Mute");
		Assert.True(SoundManager.muted);
		// Mute switches the button's sprite to the one named "Mute On". Signing in relabels the
		// sign button and shows the load button.
		Assert.Equal("Mute On", Ui.imgMute.sprite.name);
		Do("press Sign", "press Sign In");
		Assert.Equal("SIGN OUT", Ui.txtSign.text);
		Assert.True(Ui.btnLoad.gameObject.activeSelf);

		// The gift is claimed while signed in, and the cloud save holds the 120 coins. Load then
		// replaces the 5 set by hand with those 120 and updates the coin label.
		Do("press Close Settings", "press Gift", "press Open Gift", "press Close Gift");
		Data.coins = 5;
		Do("press Settings", "press Load");
		Assert.Equal(120, Data.coins);
		Assert.Equal("120", Ui.txtCoins.text);

		Do("press Sign");
		Assert.Equal("SIGN IN", Ui.txtSign.text);
		Assert.False(Ui.btnLoad.gameObject.activeSelf);

		// After a restart the game is still muted, so the setting is saved.
		Launch();
		Assert.True(SoundManager.muted);
	}

	[Fact]
	public void LeaderboardAndAchievementsAskForSignInFirst()
	{
		Do("press Achievements");
		// Signed out, Achievements only opens the sign-in panel and shows nothing. Signing in from
		// that panel then shows the screen that was asked for.
		Assert.True(Ui.panelSignIn.activeSelf);
		Assert.Null(Service.shownUI);
		Do("press Sign In");
		Assert.Equal("achievements", Service.shownUI);
		Assert.False(Ui.panelSignIn.activeSelf);

		// Once signed in, the leaderboard opens at once, on the top-scores board.
		Do("press Leaderboard");
		Assert.Equal("leaderboard:" + GameController.LB_TOP_SCORES, Service.shownUI);
	}

	[Fact]
	public void ClosingTheSignInPanelDropsTheRequest()
	{
		Do("press Leaderboard", "press Close Sign In");
		Assert.False(Ui.panelSignIn.activeSelf);
		// The sign-in panel was closed, so connecting later and letting the connection finish
		// shows nothing: the request was dropped.
		GooglePlayConnection.instance.connect();
		Do("wait 1");
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
		Assert.Null(Service.shownUI);
	}

	static void AssertPng(string path, int width, int height)
	{
		byte[] png = File.ReadAllBytes(path);
		// A PNG starts with the signature byte 137 followed by the letters "PNG". Width and height
		// are the big-endian 32-bit numbers at bytes 16 to 19 and 20 to 23 of the first chunk, so
		// a width of 64 is stored as 0, 0, 0, 64.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
		Assert.Equal(width, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
		Assert.Equal(height, png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23]);
	}

	[Fact]
	public void ShareWritesThePictureAndSharesTheScore()
	{
		Do("press Share");
		// Sharing from the menu before any round writes a 64 by 64 picture.
		AssertPng(AndroidSocialGate.lastImagePath, 64, 64);

		// After a round scoring 2, the shared picture is screen-sized and written into the save
		// folder. The message starts with the score and the best, and the share counter reaches
		// two.
		Do("press Play", "gate", "gate", "wall", "wait 4", "press Share");
		Assert.Equal(folder, Path.GetDirectoryName(AndroidSocialGate.lastImagePath));
		AssertPng(AndroidSocialGate.lastImagePath, Screen.width, Screen.height);
		Assert.StartsWith("2 on #fruitcube. My top is 2.", AndroidSocialGate.lastMessage);
		Assert.Equal(2, AndroidSocialGate.shareCount);

		Texture2D first = Share.instance.screenTexture;
		// Starting a new round destroys the texture kept from the previous share.
		Do("press Play", "wall");
		Assert.True(first == null);
	}

	[Fact]
	public void EscapeOpensQuitAndTheLinksOpenTheirPages()
	{
		Do("escape");
		Assert.True(Ui.panelQuit.activeSelf);
		Assert.False(Ui.panelMenu.activeSelf);
		Do("press Close Quit");
		Assert.True(Ui.panelMenu.activeSelf);
		Assert.False(Ui.panelQuit.activeSelf);

		Do("press Rate", "press More Games", "press Other Game A", "press Other Game B");
		// The rate, more-games and two other-game links each open a different URL. Escape followed
		// by Quit asks the engine to quit.
		Assert.Equal(4, Application.openedURLs.Distinct().Count());
		Do("escape", "press Quit");
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void EscapeOnTheContinuePanelReloadsTheMenu()
	{
		// Escape while the continue panel is up goes straight back to the menu, without the usual
		// 4-second wait.
		Do("press Play", "wall", "escape");
		Assert.True(Ui.panelMenu.activeSelf);
		Assert.False(Ui.panelContinue.activeSelf);
	}

	[Fact]
	public void FriendsScoreShowsTheNameOnThePieceAtThatScore()
	{
		SignIn();
		// A signed-in round scoring 2 puts the local player's score on the leaderboard. After a
		// restart, the name shows on the piece at level 2.
		Do("press Play", "gate", "gate", "wall", "wait 4");
		Launch();
		Do("wait 1", "press Play");
		Transform friend = ScorePanel(Pieces.Single(p => p.nLevel == 2)).Find("Text Friend");
		Assert.True(friend.gameObject.activeSelf);
		Assert.Equal(GooglePlayManager.LOCAL_PLAYER_NAME, friend.GetComponent<Text>().text);
	}
}
