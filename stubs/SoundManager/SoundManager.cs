// Stand-in for the SoundManager audio asset (static calls that play, loop, stop and mute sound
// effects). No audio device: it records what was asked. played, muted and loopingSfx are for a
// host or test to read; all are cleared on UnityEngine.Engine.Resetting.
using System.Collections.Generic;
using UnityEngine;

public class SoundManager
{
	/// <summary>Every sound effect name asked to play, in order, also while muted.</summary>
	public static readonly List<string> played = new List<string>();
	public static bool muted;
	/// <summary>The looping effect now playing, or null.</summary>
	public static string loopingSfx;

	static SoundManager()
	{
		Engine.Resetting += () =>
		{
			played.Clear();
			muted = false;
			loopingSfx = null;
		};
	}

	public static void PlaySFX(string clipName)
	{
		PlaySFX(clipName, false);
	}

	public static void PlaySFX(string clipName, bool loop)
	{
		played.Add(clipName);
		if (loop) loopingSfx = clipName;
	}

	public static void StopSFX()
	{
		loopingSfx = null;
	}

	/// <summary>Nothing in the game starts music, so there is none to stop.</summary>
	public static void StopMusicImmediately() { }

	public static void Mute(bool toggle)
	{
		muted = toggle;
	}
}
