// Stand-in for the free-gift timer of a timed-rewards asset: a gift can be claimed, then not for
// `hours` hours. The last claim time (UTC ticks) is kept in PlayerPrefs under PREFS_KEY.
using System;
using UnityEngine;

public class TimedRewardsInterface : MonoBehaviour
{
	public const string PREFS_KEY = "TimedRewardsInterface.lastClaimTicks";

	private static TimedRewardsInterface _instance;

	public static TimedRewardsInterface instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TimedRewardsInterface>();
				if (_instance == null)
					_instance = new GameObject("TimedRewardsInterface").AddComponent<TimedRewardsInterface>();
			}
			return _instance;
		}
	}

	public event Action OnCanClaim;
	public bool canClaim;
	public int hours = 6;

	private void Update()
	{
		UpdateTimer();
	}

	private TimeSpan TimeLeft()
	{
		long ticks;
		if (!PlayerPrefs.HasKey(PREFS_KEY) || !long.TryParse(PlayerPrefs.GetString(PREFS_KEY), out ticks))
			return TimeSpan.Zero;
		long left = ticks + hours * TimeSpan.TicksPerHour - DateTime.UtcNow.Ticks;
		return TimeSpan.FromTicks(Math.Max(0L, left));
	}

	public void UpdateTimer()
	{
		bool was = canClaim;
		canClaim = TimeLeft() == TimeSpan.Zero;
		if (canClaim && !was) OnCanClaim?.Invoke();
	}

	public void Claim()
	{
		PlayerPrefs.SetString(PREFS_KEY, DateTime.UtcNow.Ticks.ToString());
		PlayerPrefs.Save();
		canClaim = false;
	}

	/// <summary>Time left until the next claim as "hh:mm:ss"; "00:00:00" when one can claim.</summary>
	public string GetTimeString()
	{
		TimeSpan left = TimeLeft();
		return ((int)left.TotalHours).ToString("00") + ":" + left.Minutes.ToString("00") + ":" + left.Seconds.ToString("00");
	}
}
