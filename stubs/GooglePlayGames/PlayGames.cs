// Stand-in for the Google Play Games plug-in (GooglePlayGames, .BasicApi, .BasicApi.SavedGame):
// the platform signs in at once through the social stand-in; saved games read and write the
// cloud store (the game id is the description). Answers come on the next frame.
using System;
using System.Text;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		static PlayGamesPlatform shared;
		public static PlayGamesPlatform Instance => shared ?? (shared = new PlayGamesPlatform());
		public ISavedGameClient SavedGame { get; } = new SavedGameClient();
		/// <summary>
		/// The configuration is discarded, so EnableSavedGames changes nothing here, unlike the
		/// plug-in, which keeps it for sign-in.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { shared = new PlayGamesPlatform(); }
		public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
		/// <summary>
		/// The callback is never called here, unlike the plug-in, which reports a UIStatus when the
		/// view closes.
		/// </summary>
		public void ShowLeaderboardUI(string id, LeaderboardTimeSpan span, Action<UIStatus> callback)
		{
			Console.WriteLine("[PlayGames] leaderboard view " + id);
		}
	}

	class SavedGameClient : ISavedGameClient
	{
		class Metadata : ISavedGameMetadata { public string Description { get; set; } public string Filename { get; set; } }

		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			var meta = new Metadata { Filename = filename, Description = CloudStore.Get("gameUid") ?? "" };
			Host.Later(() => callback(Social.localUser.authenticated ? SavedGameRequestStatus.Success : SavedGameRequestStatus.AuthenticationError, meta));
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback)
		{
			byte[] data = Encoding.UTF8.GetBytes(CloudStore.Get(((Metadata)metadata).Filename) ?? "");
			Host.Later(() => callback(SavedGameRequestStatus.Success, data));
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			if (metadata == null) { Host.Later(() => callback(SavedGameRequestStatus.BadInputError, null)); return; }
			var meta = (Metadata)metadata;
			if (update.description != null) { meta.Description = update.description; CloudStore.Set("gameUid", update.description); }
			CloudStore.Set(meta.Filename, Encoding.UTF8.GetString(data));
			Host.Later(() => callback(SavedGameRequestStatus.Success, meta));
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork }
	public enum LeaderboardTimeSpan { AllTime }
	public enum UIStatus { }

	public class PlayGamesClientConfiguration
	{
		public class Builder
		{
			public Builder EnableSavedGames() => this;
			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum ConflictResolutionStrategy { UseOriginal }
	public enum SavedGameRequestStatus { Success, AuthenticationError, BadInputError }

	public interface ISavedGameMetadata { string Description { get; } }

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy strategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> callback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}

	public struct SavedGameMetadataUpdate
	{
		internal string description;
		public class Builder
		{
			string description;
			public Builder WithUpdatedDescription(string value) { description = value; return this; }
			public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate { description = description };
		}
	}
}
