// Stand-in for the Android Native plugin's AndroidNotificationManager (local notifications).
// No device: the scheduled list is kept in PlayerPrefs (PREFS_KEY), so it lasts as the device's
// alarms would, and a cancel on a later launch really removes earlier ones. scheduled is for a
// host or test to read.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public class LocalNotificationTemplate
{
	public int id;
	public string title;
	public string message;
	public int seconds;     // delay asked for
	public long fireTimeMs; // Unix time in milliseconds when it is due
}

public class AndroidNotificationManager : SA_Singleton<AndroidNotificationManager>
{
	public const string PREFS_KEY = "AndroidNotificationManager.scheduled";
	private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

	/// <summary>The notifications now scheduled, read from PlayerPrefs.</summary>
	public List<LocalNotificationTemplate> scheduled
	{
		get
		{
			string json = PlayerPrefs.HasKey(PREFS_KEY) ? PlayerPrefs.GetString(PREFS_KEY) : null;
			if (string.IsNullOrEmpty(json)) return new List<LocalNotificationTemplate>();
			return JsonSerializer.Deserialize<List<LocalNotificationTemplate>>(json, options) ?? new List<LocalNotificationTemplate>();
		}
	}

	public int ScheduleLocalNotification(string title, string message, int seconds)
	{
		List<LocalNotificationTemplate> list = scheduled;
		int id = 1;
		foreach (LocalNotificationTemplate n in list) id = Math.Max(id, n.id + 1);
		list.Add(new LocalNotificationTemplate
		{
			id = id, title = title, message = message, seconds = seconds,
			fireTimeMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + seconds * 1000L
		});
		Store(list);
		return id;
	}

	public void CancelAllLocalNotifications()
	{
		Store(new List<LocalNotificationTemplate>());
	}

	private static void Store(List<LocalNotificationTemplate> list)
	{
		PlayerPrefs.SetString(PREFS_KEY, JsonSerializer.Serialize(list, options));
		PlayerPrefs.Save();
	}
}
