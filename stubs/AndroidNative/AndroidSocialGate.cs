// Stand-in for the Android Native plugin's AndroidSocialGate share sheet. No device: it records
// the last share asked for (lastCaption, lastMessage, lastImagePath, shareCount, for a host or
// test to read), cleared on UnityEngine.Engine.Resetting.
using UnityEngine;

public static class AndroidSocialGate
{
	public static string lastCaption, lastMessage, lastImagePath;
	public static int shareCount;

	static AndroidSocialGate()
	{
		Engine.Resetting += () =>
		{
			lastCaption = lastMessage = lastImagePath = null;
			shareCount = 0;
		};
	}

	public static void StartShareIntent(string caption, string message, string imagePath)
	{
		lastCaption = caption;
		lastMessage = message;
		lastImagePath = imagePath;
		shareCount++;
	}
}
