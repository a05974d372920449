/*
 * Base of every game test. Its constructor launches a Host on a new temporary save folder, Do
 * sends player commands to that host and joins their replies with line breaks, and the static
 * properties reach the game's singletons. Dispose fails the test if the engine recorded any
 * exception, after resetting the engine and deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test launches the game through the example's host in a save folder of its own and plays it
/// with a player's commands; no script may throw.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected Host host;

	protected GameTest() { Launch(); }

	/// <summary>
	/// Calling Launch again in a test starts a new host on the same folder, so anything saved so
	/// far is read back, as after a restart.
	/// </summary>
	protected void Launch() { host = new Host(folder, 7); }

	protected string Do(params string[] commands) { return string.Join("\n", commands.Select(c => host.Execute(c))); }

	protected static PlayerData Data { get { return PlayerDataManager.instance.playerData; } }
	protected static InterfaceController Ui { get { return InterfaceController.instance; } }
	protected static GameController Game { get { return GameController.instance; } }
	protected static GooglePlayManager Service { get { return SA_Singleton<GooglePlayManager>.instance; } }

	protected static LevelPiece[] Pieces
	{
		// Ordered by level number so that an index follows the pieces along the level; the order
		// of children in the container is not used.
		get { return LevelGenerator.instance.levelContainer.GetComponentsInChildren<LevelPiece>().OrderBy(p => p.nLevel).ToArray(); }
	}

	protected static Transform ScorePanel(LevelPiece piece) { return piece.transform.Find("Canvas/Panel Score(Clone)"); }

	protected void SignIn() { Do("press Settings", "press Sign", "press Sign In", "press Close Settings"); }

	public void Dispose()
	{
		// The exceptions are copied before Engine.Reset, and the assert comes last, so the folder
		// is deleted even when the test fails here.
		Exception[] thrown = Engine.exceptions.ToArray();
		Engine.Reset(folder);
		if (Directory.Exists(folder)) Directory.Delete(folder, true);
		Assert.Empty(thrown);
	}
}
