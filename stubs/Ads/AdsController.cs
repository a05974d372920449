// Stand-in for the game's ad service wrapper (rewarded videos and the "more games" page).
// No ad network: a video is ready and watched to the end unless a test sets videoReady or
// videoCompletes to false; videosShown counts the videos played.
using System;
using System.Collections;
using UnityEngine;

public class AdsController : UnitySingleton<AdsController>
{
	public const string MORE_GAMES_URL = "market://search?q=more+games";

	public bool checkReady;
	public event Action<bool> OnVideoAvailable;

	public bool videoReady = true;
	public bool videoCompletes = true;
	public int videosShown;

	private void Update()
	{
		if (!checkReady) return;
		checkReady = false;
		OnVideoAvailable?.Invoke(videoReady);
	}

	/// <summary>Calls onFinished on a later frame with true when a video was shown and watched to the end.</summary>
	public void ShowRewardedVideo(Action<bool> onFinished)
	{
		bool shown = videoReady;
		if (shown) videosShown++;
		StartCoroutine(Finish(onFinished, shown && videoCompletes));
	}

	private static IEnumerator Finish(Action<bool> onFinished, bool rewarded)
	{
		yield return null;
		onFinished?.Invoke(rewarded);
	}

	public void ShowMoreGames()
	{
		Application.OpenURL(MORE_GAMES_URL);
	}
}
