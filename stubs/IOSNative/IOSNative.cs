// Stand-in for the iOS native plug-in (GameCenterManager, GK_*, ISN_Result, iCloudManager,
// iCloudData): Game Center signs in at once and keeps the achievements reported in the social
// stand-in; iCloud answers from the cloud store. Answers come on the next frame, as from a device.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ISN_Error
{
	public int Code;
	public string Description;
}

public class ISN_Result
{
	public bool IsSucceeded { get; }
	public ISN_Error Error { get; }
	public ISN_Result(bool success) { IsSucceeded = success; Error = success ? null : new ISN_Error { Code = 1, Description = "failed" }; }
}

public class GK_AchievementProgressResult : ISN_Result
{
	public GK_AchievementProgressResult(bool success) : base(success) { }
}

public enum GK_TimeSpan { ALL_TIME }

public static class GameCenterManager
{
	public static event Action<ISN_Result> OnAuthFinished;
	public static event Action<GK_AchievementProgressResult> OnAchievementsProgress;

	public static void Init()
	{
		Social.localUser.Authenticate(success => OnAuthFinished?.Invoke(new ISN_Result(success)));
	}

	public static void SubmitAchievementNoCache(float percent, string achievementId)
	{
		Social.ReportProgress(achievementId, percent, success => OnAchievementsProgress?.Invoke(new GK_AchievementProgressResult(success)));
	}

	/// <summary>
	/// Only prints the leaderboard id and ignores the time span, while the real plug-in opens the
	/// Game Center leaderboard view.
	/// </summary>
	public static void ShowLeaderboard(string id, GK_TimeSpan span)
	{
		Console.WriteLine("[GameCenter] leaderboard view " + id);
	}
}

public class iCloudData
{
	public string key { get; }
	public string stringValue { get; }
	public bool IsEmpty => string.IsNullOrEmpty(stringValue);
	public iCloudData(string key, string value) { this.key = key; stringValue = value; }
}

public class iCloudManager
{
	static iCloudManager shared;
	public static iCloudManager Instance => shared ?? (shared = new iCloudManager());
	public static event Action<ISN_Result> OnCloundInitAction;
	public static event Action<iCloudData> OnCloudDataReceivedAction;

	public void init()
	{
		Host.Later(() => OnCloundInitAction?.Invoke(new ISN_Result(true)));
	}

	public void requestDataForKey(string key)
	{
		string value = CloudStore.Get(key);
		Host.Later(() => OnCloudDataReceivedAction?.Invoke(new iCloudData(key, value)));
	}

	public void setString(string key, string value)
	{
		CloudStore.Set(key, value);
	}
}
