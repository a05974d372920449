// The engine's part, and no more: starts the program, loads the scene, runs frames, passes a player's
// input in as typed commands and tells what a player would see.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wraps the game as a text session. The constructor boots the scene, Execute turns a command into
/// engine actions and then runs frames, and Show renders what is visible. The fields shares and
/// shown carry state from one Show to the next.
/// </summary>
public class Host
{
	/// <summary>Frames run after each command, so menus finish their animations.</summary>
	public const float SettleSeconds = 0.5f;

	/// <summary>Starts the program with its saves in saveFolder, as a launch on the device.</summary>
	public Host(string saveFolder, int? seed = null)
	{
		// Reset comes before seeding and loading, so the launch starts from the given save folder.
		Engine.Reset(saveFolder);
		// Seeding happens before the scene is built, so random choices made while building and
		// starting repeat for the same seed. Without a seed, Random is left as it is.
		if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
		// Later scene loads go through Scene.Load, which ignores its level number and rebuilds the
		// one scene.
		Engine.sceneLoader = Scene.Load;
		Scene.Load(0);
		// Lets the start menu settle before the first Show.
		Engine.Run(SettleSeconds);
	}

	/// <summary>
	/// Both properties look up the singletons on each read, so after a scene reload they reach the
	/// new instances.
	/// </summary>
	public InterfaceController ui { get { return InterfaceController.instance; } }
	public PlayerController player { get { return GameController.instance.player; } }

	/// <summary>Runs one command and returns what the player sees after it.</summary>
	public string Execute(string line)
	{
		// Splits into at most two parts: the command word and the rest. The rest can keep leading
		// spaces, which is why arg is trimmed.
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		// A blank line returns empty text and runs no frames.
		if (words.Length == 0) return "";
		string arg = words.Length > 1 ? words[1].Trim() : "";
		string said = null;
		// Only "wait" replaces this value. A failed parse returns the usage text before any frames
		// run.
		float seconds = SettleSeconds;
		switch (words[0].ToLowerInvariant())
		{
			case "press": said = Press(arg); break;
			case "touch":
				if (arg != "down" && arg != "up") return "touch down or touch up";
				// Holds or releases mouse button 0. The frames run below let the game see the new
				// state.
				Input.SetMouseButton(0, arg == "down");
				break;
			// "Coin" and "Score" are the tags that Scene gives the coin prefab and each piece's
			// score gate.
			case "coin": said = Meet("Coin"); break;
			case "gate": said = Meet("Score"); break;
			case "wall":
				if (!Playing()) return "no round in play";
				// The current player is captured now, so the posted crash goes to this player even
				// if GameController's player changes before the crash runs.
				PlayerController crashed = player;
				Engine.Post(() => crashed.SendMessage("OnCollisionEnter", new Collision(null, new Vector3(3, -6, 0))));
				break;
			case "escape": Input.PressKey(KeyCode.Escape); break;
			case "wait":
				// The invariant culture makes "0.5" parse the same on every locale.
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return "wait N (seconds)";
				break;
			case "pick": said = Gallery(arg, true); break;
			case "scroll": said = Gallery(arg, false); break;
			// Sets the flag that Program's read loop checks, and runs no frames.
			case "quit": Engine.quitRequested = true; return "bye";
			default: return "unknown command: " + words[0];
		}
		Engine.Run(seconds);
		// A message from the command comes before the view. A null message adds nothing.
		return (said != null ? said + "\n" : "") + Show();
	}

	/// <summary>
	/// Counts and values from the last Show, so that a new share or Google Play screen is reported
	/// only once.
	/// </summary>
	int shares;
	string shown;

	/// <summary>
	/// Unity's object test treats a destroyed player as absent. A player who cannot be controlled
	/// means no round is in play.
	/// </summary>
	bool Playing() { return player && player.canControl; }

	string Press(string name)
	{
		// Only a button that is visible, enabled and interactable can match, so a button on a
		// closed panel cannot be pressed.
		Button button = Engine.Find<Button>(b => b.name == name && b.isActiveAndEnabled && b.interactable);
		if (!button) return "nothing to press: " + name;
		Engine.Post(() => button.Click());
		return null;
	}

	/// <summary>The player reaches the nearest coin or score gate that is still there and touches it.</summary>
	string Meet(string tag)
	{
		if (!Playing()) return "no round in play";
		// Disabled colliders count as already taken. Of the rest, the lowest x wins: with coins at
		// x 12 and 30, the coin at 12 is chosen.
		Collider target = LevelGenerator.instance.levelContainer.GetComponentsInChildren<Collider>()
			.Where(c => c.CompareTag(tag) && c.enabled).OrderBy(c => c.transform.position.x).FirstOrDefault();
		if (!target) return "no " + tag.ToLowerInvariant() + " in sight";
		PlayerController met = player;
		// The player is moved onto the target before the trigger is posted, so the position agrees
		// with the touch.
		met.transform.position = target.transform.position;
		Engine.Post(() => met.SendMessage("OnTriggerEnter", target));
		return null;
	}

	string Gallery(string arg, bool pick)
	{
		Transform content = ui.scrollRectCharacter.content;
		// With 5 items the valid indexes are 0 to 4. A hidden character panel also refuses every
		// index.
		if (!int.TryParse(arg, out int index) || index < 0 || index >= content.childCount || !ui.panelCharacter.activeInHierarchy)
			return "no gallery item " + arg;
		Button item = content.GetChild(index).GetComponent<Button>();
		// A locked item cannot be picked. A pick posts the click and stops there, while a scroll
		// goes on to move the gallery.
		if (pick && !item.interactable) return "item " + index + " is locked";
		if (pick) Engine.Post(() => item.Click());
		if (pick) return null;
		// Uses the same formula as UIScrollRectSnap.PositionOf. With 5 items, index 2 gives 0.5,
		// which the snap rounds back to item 2. A single item gives 0.
		ui.scrollRectCharacter.horizontalNormalizedPosition = content.childCount > 1 ? (float)index / (content.childCount - 1) : 0;
		return null;
	}

	/// <summary>The open panels with their texts, the level pieces in view, then score, coins and best.</summary>
	public string Show()
	{
		var sb = new StringBuilder();
		foreach (Transform panel in ui.transform)
		{
			// Only direct children of the canvas whose names start with "Panel" and that are
			// active themselves are listed.
			if (!panel.name.StartsWith("Panel") || !panel.gameObject.activeSelf) continue;
			var texts = panel.GetComponentsInChildren<Text>().Where(t => t.isActiveAndEnabled && t.text != "").Select(t => t.name + ": " + t.text)
				.Concat(panel.GetComponentsInChildren<Image>().Where(i => i.isActiveAndEnabled && i.sprite).Select(i => i.name + ": " + i.sprite.name));
			// Substring(6) drops the "Panel " prefix, so "Panel Menu" is shown as "[Menu]".
			sb.AppendLine("[" + panel.name.Substring(6) + "] " + string.Join(" | ", texts));
		}
		Transform level = LevelGenerator.instance.levelContainer;
		if (level.gameObject.activeInHierarchy)
		{
			// Each piece is shown as its number, then "best" if its high-score text is active,
			// then the friend text if shown, then "coin" if a Coin collider remains, for example
			// "3 best coin".
			var pieces = level.GetComponentsInChildren<LevelPiece>().OrderBy(p => p.nLevel).Select(p =>
			{
				Transform panel = p.transform.Find("Canvas/Panel Score(Clone)");
				string mark = panel.Find("Text High Score").gameObject.activeSelf ? " best" : "";
				Transform friend = panel.Find("Text Friend");
				if (friend.gameObject.activeSelf) mark += " " + friend.GetComponent<Text>().text;
				return p.nLevel + mark + (p.GetComponentsInChildren<Collider>().Any(c => c.CompareTag("Coin")) ? " coin" : "");
			});
			sb.AppendLine("level: " + string.Join(", ", pieces));
			if (player && player.joint) sb.AppendLine("rope to " + player.joint.connectedAnchor);
		}
		GooglePlayManager service = SA_Singleton<GooglePlayManager>.instance;
		// A Google Play screen is reported only when it differs from the one seen at the last
		// Show.
		if (service.shownUI != shown) sb.AppendLine("google play shows " + service.shownUI);
		shown = service.shownUI;
		// Each new share, seen as a higher share count, is reported once with its caption, message
		// and image path.
		if (AndroidSocialGate.shareCount > shares) sb.AppendLine("shared: " + AndroidSocialGate.lastCaption + " | " + AndroidSocialGate.lastMessage + " | " + AndroidSocialGate.lastImagePath);
		shares = AndroidSocialGate.shareCount;
		PlayerData data = PlayerDataManager.instance.playerData;
		sb.Append("score " + GameController.instance.score + "  coins " + data.coins + "  best " + data.highScore);
		return sb.ToString();
	}
}
