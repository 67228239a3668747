// Stand-ins for the engine's player prefs, ad service and social services (UnityEngine,
// .Advertisements, .SocialPlatforms, .SocialPlatforms.GameCenter). PlayerPrefs is a working
// replacement kept in a JSON file; the ad service is always ready and closes each ad at once; the
// social service signs in at once on Android and iOS and keeps what it is told in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		/// <summary>
		/// In Unity the prefs live in platform storage and are also written when the app quits.
		/// This stub keeps them in memory, and Save is the only method here that writes them to
		/// disk, as indented JSON. The file is the path that PLAYERPREFS names, or PlayerPrefs.json
		/// when that variable is unset or empty.
		/// </summary>
		static string path => Environment.GetEnvironmentVariable("PLAYERPREFS") is string p && p.Length > 0 ? p : "PlayerPrefs.json";
		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (File.Exists(path))
					foreach (var kv in JObject.Parse(File.ReadAllText(path)))
						values[kv.Key] = kv.Value.Type == JTokenType.Integer ? (object)kv.Value.Value<int>() : kv.Value.Type == JTokenType.Float ? (object)kv.Value.Value<float>() : kv.Value.Value<string>();
				return values;
			}
		}
		/// <summary>
		/// All is an addition of this stub. Unity's PlayerPrefs has no way to list its keys.
		/// </summary>
		public static IEnumerable<KeyValuePair<string, object>> All => Values.OrderBy(kv => kv.Key, StringComparer.Ordinal);
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save() { File.WriteAllText(path, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
	}

	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active
		{
			get { return active ?? (active = Application.platform == RuntimePlatform.IPhonePlayer ? new SocialPlatforms.GameCenter.GameCenterPlatform() : new Local()); }
			set { active = value; }
		}
		public static ILocalUser localUser => Active.localUser;
		public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
		public static void ReportProgress(string id, double progress, Action<bool> callback) => Active.ReportProgress(id, progress, callback);
		public static void LoadAchievements(Action<IAchievement[]> callback) => Active.LoadAchievements(callback);
		public static IAchievement CreateAchievement() => Active.CreateAchievement();
		public static ILeaderboard CreateLeaderboard() => Active.CreateLeaderboard();
		public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { string id { get; } string userName { get; } }
	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		IUserProfile[] friends { get; }
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
	}
	public interface IAchievement { string id { get; set; } double percentCompleted { get; set; } bool completed { get; } }
	public interface IScore { long value { get; } string userID { get; } int rank { get; } }
	public interface ILeaderboard
	{
		string id { get; set; }
		IScore[] scores { get; }
		IScore localUserScore { get; }
		void SetUserFilter(string[] userIDs);
		void LoadScores(Action<bool> callback);
	}
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
		void ReportProgress(string id, double progress, Action<bool> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
	}

	class Profile : IUserProfile { public string id { get; set; } public string userName { get; set; } }
	class Achievement : IAchievement { public string id { get; set; } public double percentCompleted { get; set; } public bool completed => percentCompleted >= 100; }
	class Score : IScore { public long value { get; set; } public string userID { get; set; } public int rank { get; set; } }

	/// <summary>
	/// The sign-in stand-in: one player with a few friends; the scores and achievements reported
	/// are kept in memory (the other players' scores are read from a file) and each report is printed.
	/// </summary>
	public class Local : ISocialPlatform, ILocalUser
	{
		internal static readonly Dictionary<string, List<Score>> boards = new Dictionary<string, List<Score>>();
		internal static readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
		internal static bool signedIn;
		static readonly Profile[] friendList = { new Profile { id = "friend1", userName = "Ana" }, new Profile { id = "friend2", userName = "Bo" } };

		public ILocalUser localUser => this;
		public string id => "player";
		public string userName => "Player";
		public bool authenticated => signedIn;
		public IUserProfile[] friends { get; private set; } = new IUserProfile[0];
		internal static bool CanSignIn => Application.isMobilePlatform;

		public void Authenticate(Action<bool> callback)
		{
			signedIn = CanSignIn;
			Console.WriteLine("[Social] sign-in " + (signedIn ? "succeeded" : "failed"));
			Host.Later(() => callback(signedIn));
		}
		public void LoadFriends(Action<bool> callback)
		{
			if (signedIn) friends = friendList;
			Host.Later(() => callback(signedIn));
		}
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			Console.WriteLine("[Social] score " + score + " to " + board);
			var list = Scores(board);
			list.RemoveAll(s => s.userID == id);
			list.Add(new Score { value = score, userID = id });
			Host.Later(() => callback(true));
		}
		/// <summary>A board's scores: at first the other players' ones from the JSON file that
		/// LEADERBOARDS names ({"board": {"player id": score}}), none when it is unset.</summary>
		static List<Score> Scores(string board)
		{
			if (boards.TryGetValue(board, out var list)) return list;
			string path = Environment.GetEnvironmentVariable("LEADERBOARDS");
			var others = !string.IsNullOrEmpty(path) && File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, long>>>(File.ReadAllText(path)) : null;
			list = others != null && others.TryGetValue(board, out var scores) ? scores.Select(s => new Score { value = s.Value, userID = s.Key }).ToList() : new List<Score>();
			return boards[board] = list;
		}
		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			Console.WriteLine("[Social] achievement " + achievementId + " " + progress);
			achievements[achievementId] = new Achievement { id = achievementId, percentCompleted = progress };
			Host.Later(() => callback(true));
		}
		public void LoadAchievements(Action<IAchievement[]> callback) { var list = achievements.Values.Cast<IAchievement>().ToArray(); Host.Later(() => callback(list)); }
		public IAchievement CreateAchievement() => new Achievement();
		public ILeaderboard CreateLeaderboard() => new Board();
		public virtual void ShowAchievementsUI() { Console.WriteLine("[Social] achievements view"); }

		class Board : ILeaderboard
		{
			string[] filter;
			public string id { get; set; }
			public IScore[] scores { get; private set; } = new IScore[0];
			public IScore localUserScore { get; private set; }
			public void SetUserFilter(string[] userIDs) { filter = userIDs; }
			public void LoadScores(Action<bool> callback)
			{
				var ranked = Scores(id ?? "").OrderByDescending(s => s.value).Select((s, i) => new Score { value = s.value, userID = s.userID, rank = i + 1 }).ToList();
				localUserScore = ranked.FirstOrDefault(s => s.userID == "player");
				scores = ranked.Where(s => filter == null || filter.Contains(s.userID)).Cast<IScore>().ToArray();
				Host.Later(() => callback(true));
			}
		}
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform : Local { }
}

namespace UnityEngine.Advertisements
{
	/// <summary>The ad stand-in: always ready; each ad is printed and closes at once.</summary>
	public static class Advertisement
	{
		/// <summary>
		/// Nothing in this stub ever sets isShowing to true. In Unity Ads it is true while an ad is
		/// on screen.
		/// </summary>
		public static bool isShowing { get; private set; }
		public static bool IsReady() => true;
		public static void Show()
		{
			Console.WriteLine("[Ads] ad shown");
		}
	}
}
