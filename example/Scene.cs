// The game's one scene, built in code as the Unity scene holds it: controllers, UI panels wired to
// InterfaceController, the character roster, level pieces and prefabs. Art is left blank.
using System;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

/// <summary>
/// Builds the game's scene in code. Build first makes the shared prefabs through BuildAssets, then
/// creates the camera, background and controllers, and finishes with BuildInterface. The static
/// fields keep the prefabs, so later builds reuse them.
/// </summary>
public static class Scene
{
	/// <summary>
	/// The number of names sets the size of the character roster and the ids 0 to 4. Host's gallery
	/// indexes count over these same 5 items.
	/// </summary>
	public static readonly string[] CharacterNames = { "Apple", "Banana", "Cherry", "Lemon", "Melon" };

	/// <summary>Assets and prefabs: kept under an inactive root that outlives scene loads.</summary>
	static GameObject assets;
	static Character[] characters;
	static LevelPiece basePiece;
	static LevelPiece[] easy, medium, hard;
	static GameObject coin, coinFx, voxel, panelScore, showerCoin, cloud;
	static Material gray, fg, bg1, bg2;
	static Sprite muteOn, muteOff;
	static Texture2D sharePicture;

	/// <summary>
	/// The level number is ignored, and every load hands Build to the engine.
	/// </summary>
	public static void Load(int level)
	{
		Engine.LoadScene(Build);
	}

	/// <summary>
	/// Creates an object, optionally parents it, and sets whether it starts active.
	/// </summary>
	static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		// Passing false keeps local values, so positions set later are relative to the parent.
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Creates a new active object holding one component of type T and returns that component.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// A box collider placed at a local position. When trigger is true it reports touches instead
	/// of blocking.
	/// </summary>
	static BoxCollider Box(string name, Transform parent, Vector3 position, Vector3 size, bool trigger = false)
	{
		var box = Add<BoxCollider>(name, parent);
		box.transform.localPosition = position;
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// The active flag lets a text start hidden. Host.Show reads "Text Friend" being active as a
	/// marker.
	/// </summary>
	static Text Label(string name, Transform parent, bool active = true)
	{
		var text = Obj(name, parent, active).AddComponent<Text>();
		return text;
	}

	/// <summary>A button wired to its handler as the scene stores it, with the click sound.</summary>
	static Button Btn(string name, Transform parent, params UnityAction[] onClick)
	{
		var button = Add<Button>(name, parent);
		// Persistent listeners run in the order they were added, so the Open Gift button calls its
		// handlers in the order given.
		foreach (UnityAction call in onClick) UnityEventTools.AddPersistentListener(button.onClick, call);
		// Every button built here gets the "button" sound.
		button.gameObject.AddComponent<PlaySound>().sfx = "button";
		return button;
	}

	/// <summary>
	/// Panels start inactive unless open is set. Each gets an Animator.
	/// </summary>
	static GameObject Panel(string name, Transform canvas, bool open = false)
	{
		var panel = Obj(name, canvas, open);
		panel.AddComponent<Animator>();
		return panel;
	}

	/// <summary>
	/// Builds the shared assets once. These are the materials, sprites, coin, effects, score panel,
	/// cloud, the seven level pieces and the character roster, all under one root.
	/// </summary>
	static void BuildAssets()
	{
		// Unity's object test means a destroyed root is built again. A surviving root skips the
		// rebuild, so a scene reload reuses the same prefabs.
		if (assets) return;
		// Because the root is inactive, every prefab under it is inactive in the hierarchy and
		// does not run. DontDestroyOnLoad keeps the root across scene loads.
		assets = Obj("Assets", null, false);
		UnityEngine.Object.DontDestroyOnLoad(assets);
		Transform root = assets.transform;
		gray = new Material { name = "Gray" };
		fg = new Material { name = "Foreground" };
		bg1 = new Material { name = "Background 1" };
		bg2 = new Material { name = "Background 2" };
		muteOn = new Sprite { name = "Mute On" };
		muteOff = new Sprite { name = "Mute Off" };
		sharePicture = new Texture2D(64, 64) { name = "Default Share Picture" };

		coin = Obj("Coin", root);
		coin.tag = "Coin";
		// The coin is a trigger tagged "Coin". Host's coin command looks for an enabled collider
		// with this tag.
		coin.AddComponent<BoxCollider>().isTrigger = true;

		coinFx = Obj("Coin Pick FX", root);
		coinFx.AddComponent<ParticleSystem>();
		coinFx.AddComponent<ParticleSystemAutoDestroy>();

		voxel = Obj("Voxel", root);
		voxel.AddComponent<MeshRenderer>();
		voxel.AddComponent<Rigidbody>();

		panelScore = Obj("Panel Score", root);
		panelScore.AddComponent<Animator>();
		Label("Text Score", panelScore.transform);
		Label("Text High Score", panelScore.transform);
		Label("Text Friend", panelScore.transform, false);

		showerCoin = Obj("Shower Coin", root);
		showerCoin.AddComponent<Image>();
		showerCoin.AddComponent<AutoMoveAndRotate>();

		cloud = Obj("Cloud", root);
		cloud.AddComponent<BackgroundObject>();

		// Ids run from 0 to 6. Piece 0 is the base and 1 and 2 are easy. Of the medium pieces, 3
		// is plain and 4 has obstacles. Pieces 5 and 6 are hard, and both have obstacles.
		int id = 0;
		basePiece = Piece(root, id++, false);
		easy = new[] { Piece(root, id++, false), Piece(root, id++, false) };
		medium = new[] { Piece(root, id++, false), Piece(root, id++, true) };
		hard = new[] { Piece(root, id++, true), Piece(root, id++, true) };

		characters = new Character[CharacterNames.Length];
		for (int i = 0; i < characters.Length; i++)
		{
			var item = Obj(CharacterNames[i], root);
			Character character = item.AddComponent<Character>();
			character.id = i;
			character.name = CharacterNames[i];
			character.uiMesh = Obj("uiMesh", item.transform);
			character.uiMesh.AddComponent<MeshRenderer>();
			// Each character gets its own color. For example, i = 0 gives (0, 1, 0.5) and i = 4
			// gives (0.8, 0.2, 0.5).
			character.prefab = Player(root, "Player " + CharacterNames[i], new Color(i / 5f, 1 - i / 5f, 0.5f));
			Button button = item.AddComponent<Button>();
			// Each roster entry's button is wired to that character's own click handler.
			UnityEventTools.AddPersistentListener(button.onClick, character.OnCharacterClick);
			characters[i] = character;
		}
	}

	/// <summary>A level piece: its canvas, waypoint, score gate and ceiling; a harder one has a moving platform and a swinging obstacle.</summary>
	static LevelPiece Piece(Transform root, int id, bool obstacles)
	{
		var go = Obj("Piece " + id, root);
		var piece = go.AddComponent<LevelPiece>();
		piece.id = id;
		Add<Canvas>("Canvas", go.transform);
		piece.waypoint = Obj("Waypoint", go.transform).transform;
		// The waypoint sits 3 units above the piece's origin.
		piece.waypoint.localPosition = new Vector3(0, 3, 0);
		// The score gate is a trigger at x = 10, with a height of 6 and a "Score" tag. Host's gate
		// command targets it.
		Box("Score Gate", go.transform, new Vector3(10, 3, 0), new Vector3(1, 6, 2), true).tag = "Score";
		// The ceiling at y = 9 and the floor at y = -1 are solid boxes 20 units wide that bound
		// the piece.
		Box("Ceiling", go.transform, new Vector3(0, 9, 0), new Vector3(20, 1, 2));
		Box("Floor", go.transform, new Vector3(0, -1, 0), new Vector3(20, 1, 2));
		if (obstacles)
		{
			Transform start = Obj("Platform Start", go.transform).transform, end = Obj("Platform End", go.transform).transform;
			start.localPosition = new Vector3(-2, 7, 0);
			end.localPosition = new Vector3(8, 7, 0);
			// The platform starts at its start point. Start (-2, 7) and end (8, 7) are 10 units
			// apart, and MovingCube moves it at speed 1.
			BoxCollider platform = Box("Moving Platform", go.transform, start.localPosition, new Vector3(4, 1, 2));
			platform.gameObject.layer = LayerMask.NameToLayer("Moving Platform");
			// Kinematic, so physics forces do not move it and only MovingCube's motion does.
			platform.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			MovingCube cube = platform.gameObject.AddComponent<MovingCube>();
			cube.startPoint = start;
			cube.endPoint = end;
			cube.speed = 1;
			Oscilate pendulum = Add<Oscilate>("Pendulum", go.transform);
			pendulum.transform.localPosition = new Vector3(-6, 8, 0);
			// The pendulum is its own anchor. Its weight hangs 3 units below it.
			pendulum.anchor = pendulum.transform;
			Box("Weight", pendulum.transform, new Vector3(0, -3, 0), Vector3.one);
		}
		return piece;
	}

	static GameObject Player(Transform root, string name, Color color)
	{
		var go = Obj(name, root);
		go.tag = "Player";
		go.AddComponent<Rigidbody>();
		// Applies a constant push of 3 along +x on each physics step, so the player drifts right.
		go.AddComponent<ConstantForce>().force = new Vector3(3, 0, 0);
		go.AddComponent<BoxCollider>();
		Add<MeshRenderer>("Mesh", go.transform);
		var player = go.AddComponent<PlayerController>();
		player.particleSplash = Add<ParticleSystem>("Splash", go.transform);
		// The splash plays only when started, not when the player appears.
		player.particleSplash.playOnAwake = false;
		player.normalExpression = new Sprite { name = "Normal" };
		player.effortExpression = new Sprite { name = "Effort" };
		player.expressions = new[] { Add<SpriteRenderer>("Face", go.transform) };
		var voxels = go.AddComponent<VoxelParticleSystem>();
		voxels.particles.Add(new VoxelParticleSystem.VoxelParticle { maxParticles = 8, color = color });
		// DrawJoint draws with a LineRenderer on the same object.
		go.AddComponent<DrawJoint>().lineRenderer = go.AddComponent<LineRenderer>();
		return go;
	}

	static void Build()
	{
		BuildAssets();

		var camera = Obj("Main Camera");
		// The MainCamera tag is what Camera.main looks for.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<FollowTarget>();

		var background = Obj("Background");
		background.tag = "Background";
		// Keeps 3 clouds drifting at speeds between 0.5 and 1.5.
		var drifters = Add<MovingObjects>("Background Objects", background.transform);
		drifters.prefabs = new[] { cloud };
		drifters.bufferSize = 3;
		drifters.scale = Vector2.one;
		drifters.minSpeed = 0.5f;
		drifters.maxSpeed = 1.5f;

		var game = Add<GameController>("GameController");
		game.coinPickFxPrefab = coinFx;
		game.voxelParticlePrefab = voxel;

		Add<PlayerDataManager>("PlayerDataManager").textureIcon = new Texture2D(16, 16);
		Add<CharacterSelectionController>("CharacterSelectionController").characters = characters;
		Add<AdsController>("AdsController");
		Add<TimedRewardsInterface>("TimedRewards");

		var share = Add<Share>("Share");
		share.screenTexture = sharePicture;
		// The share camera is an inactive child of Share.
		share.ssCamera = Obj("Share Camera", share.transform, false).AddComponent<Camera>();

		var packer = Add<TexturePacker>("TexturePacker");
		// Three atlas textures of different sizes.
		packer.atlasTextures = new[] { new Texture2D(32, 32), new Texture2D(64, 32), new Texture2D(16, 16) };

		var level = Add<LevelGenerator>("LevelGenerator");
		level.levelPieceBase = basePiece;
		level.levelPiecesEasy = easy;
		level.levelPiecesMedium = medium;
		level.levelPiecesHard = hard;
		level.colorsFg = new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.7f, 0.3f), new Color(0.3f, 0.4f, 0.9f) };
		level.colorsBg1 = new[] { new Color(0.8f, 0.6f, 0.5f), new Color(0.5f, 0.8f, 0.6f), new Color(0.5f, 0.6f, 0.8f) };
		level.colorsBg2 = new[] { new Color(0.6f, 0.4f, 0.4f), new Color(0.4f, 0.6f, 0.4f), new Color(0.4f, 0.4f, 0.6f) };
		level.materialFg = fg;
		level.materialBg1 = bg1;
		level.materialBg2 = bg2;
		// The container for the level pieces starts inactive. Host lists pieces only while it is
		// active in the hierarchy.
		level.levelContainer = Obj("Level", level.transform, false).transform;
		level.coinPrefab = coin;
		level.panelScorePrefab = panelScore;

		// The interface is built last, after the controllers that its handlers use already exist.
		BuildInterface();
	}

	static void BuildInterface()
	{
		var canvas = Obj("Canvas");
		// The InterfaceController sits on the canvas itself. Host.Show walks the canvas's direct
		// children as panels.
		var ui = canvas.AddComponent<InterfaceController>();
		Transform c = canvas.transform;

		ui.coinShower = Add<CoinShower>("Coin Shower", c);
		((RectTransform)ui.coinShower.transform).sizeDelta = new Vector2(360, 640);
		ui.coinShower.coinsPrefab = showerCoin;
		ui.coinShower.bufferSize = 20;
		// Kept in a local so the Open Gift button can also call SpawnCoinShower.
		PlayCoinShower playCoinShower = ui.coinShower.gameObject.AddComponent<PlayCoinShower>();

		// Only the menu panel starts open.
		ui.panelMenu = Panel("Panel Menu", c, true);
		Transform m = ui.panelMenu.transform;
		ui.txtHighScore = Label("Text High Score", m);
		ui.txtGamesPlayed = Label("Text Games Played", m);
		ui.txtCoins = Label("Text Coins", m);
		ui.giftNotification = Obj("Gift Notification", m, false);
		Btn("Play", m, ui.OnPlayClick);
		ui.btnVideo = Btn("Video", m, ui.OnVideoClick);
		Btn("Gift", m, ui.OnGiftClick);
		Btn("Characters", m, ui.OnCharacterClick);
		Btn("Settings", m, ui.OnSettingsClick);
		Btn("Leaderboard", m, ui.OnLeaderboardClick);
		Btn("Achievements", m, ui.OnAchievementClick);
		Btn("Share", m, ui.OnShareClick);
		Btn("More Games", m, ui.OnMoreGamesClick);
		Btn("Rate", m, ui.OnRateClick);
		Btn("Other Game A", m, ui.OnClickCrossyGames);
		Btn("Other Game B", m, ui.OnClickSanjiQuest);

		ui.panelCharacter = Panel("Panel Character", c);
		Transform ch = ui.panelCharacter.transform;
		ui.scrollRectCharacter = Add<ScrollRect>("Gallery", ch);
		// Gallery items are children of Content. Host.Gallery indexes them, and the snap counts
		// them.
		ui.scrollRectCharacter.content = (RectTransform)Obj("Content", ui.scrollRectCharacter.transform).transform;
		var snap = ui.scrollRectCharacter.gameObject.AddComponent<UIScrollRectSnap>();
		// The grid sits on Content, so the snap's child count and the gallery's child count are
		// the same.
		snap.gridLayoutGroup = ui.scrollRectCharacter.content.gameObject.AddComponent<GridLayoutGroup>();
		ui.characterName = Label("Character Name", ch);
		ui.characterCoins = Label("Character Coins", ch);
		ui.btnBuyCharacter = Btn("Buy Character", ch, ui.OnClickBuyCharacter);
		Btn("Back", ch, ui.OnCharacterBackClick);
		ui.materialGray = gray;

		ui.panelSettings = Panel("Panel Settings", c);
		Transform s = ui.panelSettings.transform;
		ui.btnLoad = Btn("Load", s, ui.OnClickLoad);
		// The sign label is a child of the Sign button rather than of the panel. Show still lists
		// it, because Show searches all children of a panel.
		ui.txtSign = Label("Text Sign", Btn("Sign", s, ui.OnClickSign).transform);
		// The Mute button's Image. Show lists it by sprite name while it has a sprite.
		ui.imgMute = Btn("Mute", s, ui.OnClickMute).gameObject.AddComponent<Image>();
		ui.sprMuteOn = muteOn;
		ui.sprMuteOff = muteOff;
		Btn("Close Settings", s, ui.OnClickCloseSettings);

		ui.panelQuit = Panel("Panel Quit", c);
		Btn("Quit", ui.panelQuit.transform, ui.OnClickQuit);
		Btn("Close Quit", ui.panelQuit.transform, ui.OnClickCloseQuit);

		ui.panelInGame = Panel("Panel In Game", c);
		ui.inGameCoins = Label("In Game Coins", ui.panelInGame.transform);
		ui.inGameHighScore = Label("In Game High Score", ui.panelInGame.transform);

		ui.panelContinue = Panel("Panel Continue", c);
		Transform co = ui.panelContinue.transform;
		ui.btnContinueVideo = Btn("Continue Video", co, ui.OnClickContinueVideo);
		ui.btnContinueCoins = Btn("Continue Coins", co, ui.OnClickContinueCoins);
		ui.txtContinueCoins = Label("Text Continue Coins", ui.btnContinueCoins.transform);
		Btn("Restart", co, ui.OnClickContinueRestart);
		Btn("Continue Quit", co, ui.OnClickContinueQuit);

		ui.panelFreeGiftWait = Panel("Panel Free Gift Wait", c);
		ui.freeGiftTime = Label("Free Gift Time", ui.panelFreeGiftWait.transform);
		Btn("Close Gift Wait", ui.panelFreeGiftWait.transform, ui.OnClickCloseFreeGiftWait);

		ui.panelFreeGift = Panel("Panel Free Gift", c);
		Transform g = ui.panelFreeGift.transform;
		// One click opens the gift and then starts the coin shower.
		Btn("Open Gift", g, ui.OnClickOpenGift, playCoinShower.SpawnCoinShower);
		ui.txtFreeGiftNextGift = Label("Next Gift", g);
		ui.txtFreeGiftCoins = Label("Gift Coins", g);
		ui.txtFreeGiftPlayerCoins = Label("Gift Player Coins", g);
		Btn("Close Gift", g, ui.OnClickCloseFreeGift);

		ui.panelBuyCharacter = Panel("Panel Buy Character", c);
		Transform b = ui.panelBuyCharacter.transform;
		ui.panelTree = Btn("Tree", b, ui.OnClickTree).gameObject;
		ui.btnWinAnotherPrize = Btn("Win Another", b, ui.OnClickCharacterWinAnother);
		// Starts hidden with its text already set.
		ui.txtNewCharacter = Label("New Character", b, false);
		ui.txtNewCharacter.text = "NEW!";
		ui.txtWinCharacterName = Label("Win Character Name", b);
		ui.panelWinCharacterParent = Obj("Win Character", b).transform;
		ui.leafParticle = Add<ParticleSystem>("Leaves", b);
		ui.leafParticle.playOnAwake = false;
		// Starts inactive. RandomRotator can turn it up to 360 degrees around z.
		ui.rays = Obj("Rays", b, false);
		ui.rays.AddComponent<RandomRotator>().maxRot = new Vector3(0, 0, 360);
		ui.rays.AddComponent<OscilatePulsate>();
		Btn("Win Back", b, ui.OnClickCharacterWinBack);
		Btn("Play Character", b, ui.OnClickPlayBuyCharacter);

		ui.panelTutorial = Panel("Panel Tutorial", c);
		ui.panelTutorial.AddComponent<CanvasGroup>();

		ui.panelSignIn = Panel("Panel Sign In", c);
		Btn("Sign In", ui.panelSignIn.transform, ui.OnClickSignIn);
		Btn("Close Sign In", ui.panelSignIn.transform, ui.OnClickCloseSignIn);
	}
}
