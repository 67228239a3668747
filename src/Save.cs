/*
 * Keeps the player's progress (completed levels, medals, unlocked players and endless-mode
 * records) and the audio and player preferences in PlayerPrefs. It syncs that progress with the
 * platform cloud save, iCloud on iOS and Google Play saved games on Android, by merging both
 * copies so neither loses progress. Game results enter through SaveResult and SaveInfiniteResult,
 * which update the Data object, queue leaderboard and achievement reports, then write locally and
 * push to the cloud. TriggerSubmit drains the queues one report at a time, and the State field
 * keeps a single report in flight until its callback, or for achievements a timeout, sets it back
 * to Idle. Pending queues and preferences are written only while needSerialize is set, through
 * Serialize, at startup, via LazySerialize and on quit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;

public class Save
{
	/// <summary>
	/// Level id 0 stands for the endless level wherever a level id is used: the submit queues,
	/// leaderboard names and IsLevelAvailable.
	/// </summary>
	public const int INFINITE_LEVEL_ID = 0;
	public const int TOTAL_WORLD = 4;
	/// <summary>
	/// Number of playable characters; CheckIntegrity unlocks ids 1 to AVAILABLE_KT - 1, and
	/// ResetData grants id 0.
	/// </summary>
	public const int AVAILABLE_KT = 4;
	public const int TOTAL_MEDAL = 120;
	public const int TOTAL_LEVEL = 40;
	/// <summary>
	/// Step between medal rewards: GetNextRewardMedalCount rounds up to the next multiple of this.
	/// </summary>
	public const int MEDAL_COUNT_FOR_REWARD = 10;
	public const int LEVEL_COUNT_PER_WORLD = 10;
	private const int MEDAL_COUNT_PER_LEVEL = 3;
	/// <summary>
	/// Three medals for each of the ten levels of a world; a world whose sum reaches this holds
	/// every medal.
	/// </summary>
	private const int MEDAL_COUNT_PER_WORLD = 30;
	/// <summary>
	/// Also used on Android: once this much time has passed since the last exchange, ICloudSave
	/// refetches the cloud copy instead of pushing.
	/// </summary>
	private const int ICLOUD_SYNC_INTERVAL = 300; // 5min between two syncs
	/// <summary>
	/// Past this, TriggerSubmit abandons the achievement report in flight and pauses achievement
	/// reports.
	/// </summary>
	private const int ACHIEVEMENT_TIMEOUT = 10; // 10s timeout for an achievement unlock report
	private static Save s_instance;
	private Data data;
	private FMOD.Studio.VCA sfxVca;
	private FMOD.Studio.VCA musicVca;
	/// <summary>
	/// Gates TriggerSubmit, which starts a report only while Idle; it starts as Busy so nothing is
	/// sent before authentication finishes.
	/// </summary>
	private State state;
	/// <summary>
	/// Level ids whose high score still has to be reported, in order; the head is the one being
	/// reported and is removed only after a successful report. Id 0 is the endless high score.
	/// </summary>
	private readonly List<int> levelsToSubmitScore;
	/// <summary>
	/// Same queue for best times; for id 0 it carries the endless highest wave.
	/// </summary>
	private readonly List<int> levelsToSubmitTime;
	private readonly List<AchievmentSubmit> achievmentsToSubmit;
	/// <summary>
	/// Achievements as loaded from the social platform; null until LoadAchievements returns, which
	/// tells TriggerSubmit it must load them first.
	/// </summary>
	private List<UnityEngine.SocialPlatforms.IAchievement> achievments;
	private bool muteSfx;
	private bool muteMusic;
	/// <summary>
	/// Set once the cloud game uid has been read, from iCloud or from the Android save description;
	/// SynchronizeICloudGameUid does nothing before that.
	/// </summary>
	private bool iCloudGameUidReceived;
	/// <summary>
	/// True once the cloud save has been read since the last refetch; ICloudSave pushes local data
	/// only while it is set.
	/// </summary>
	private bool iCloudSaveReceived;
	/// <summary>
	/// Time of the last cloud exchange in realtimeSinceStartup seconds, on both platforms.
	/// </summary>
	private float iCloudLastSync;
	private string iCloudGameUid;
	private bool iCloudInit;
	private int preferredPlayer;
	/// <summary>
	/// Set whenever the submit queues or preferences change; Serialize returns at once while it is
	/// false.
	/// </summary>
	private bool needSerialize;
	/// <summary>
	/// Start time of the achievement report in flight, checked against ACHIEVEMENT_TIMEOUT in
	/// TriggerSubmit.
	/// </summary>
	private float achievementLastSubmit;
	/// <summary>
	/// Set when an achievement report times out; blocks further achievement reports until a
	/// progress callback clears it.
	/// </summary>
	private bool stopSubmittingAchievements;

	/// <summary>
	/// Handle of the opened Google Play saved game, passed to each CommitUpdate; set in
	/// OnSavedGameOpened.
	/// </summary>
	private GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game;

	private Save()
	{
		// Restores the pending report queues, so reports not yet accepted survive a restart.
		if (PlayerPrefs.HasKey("levels.submit.score"))
		{
			this.levelsToSubmitScore = JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString("levels.submit.score"));
			Debug.Log(string.Format("[Save] {0} restored score(s) to submit", this.levelsToSubmitScore.Count));
		}
		else
		{
			this.levelsToSubmitScore = new List<int>();
		}
		if (PlayerPrefs.HasKey("levels.submit.time"))
		{
			this.levelsToSubmitTime = JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString("levels.submit.time"));
			Debug.Log(string.Format("[Save] {0} restored time(s) to submit", this.levelsToSubmitTime.Count));
		}
		else
		{
			this.levelsToSubmitTime = new List<int>();
		}
		if (PlayerPrefs.HasKey("achievments.submit"))
		{
			this.achievmentsToSubmit = JsonConvert.DeserializeObject<List<AchievmentSubmit>>(PlayerPrefs.GetString("achievments.submit"));
			Debug.Log(string.Format("[Save] {0} restored achievment(s) to submit", this.achievmentsToSubmit.Count));
		}
		else
		{
			this.achievmentsToSubmit = new List<AchievmentSubmit>();
		}
		this.preferredPlayer = PlayerPrefs.GetInt("PreferredPlayer", 0);
		this.muteSfx = PlayerPrefs.GetInt("muteSfx", 0) == 1;
		this.muteMusic = PlayerPrefs.GetInt("muteMusic", 0) == 1;
		// With no stored progress, ResetData(0) starts a blank save holding only player 0.
		if (!PlayerPrefs.HasKey("save"))
		{
			Debug.Log("Creating new save");
			this.ResetData(0);
		}
		else
		{
			string str = PlayerPrefs.GetString("save");
			Debug.Log("restoring local save : " + str);
			this.data = JsonConvert.DeserializeObject<Data>(str);
			// Re-queues every achievement the stored progress already earns; TriggerSubmit later
			// drops those the platform lists as completed.
			CheckAchievements();
			// If unlocks were missing, the repaired progress is written back and pushed to the
			// cloud; otherwise only the pending queues are written and flushed.
			if (CheckIntegrity())
			{
				Serialize(false);
				SaveData();
			}
			else
			{
				Serialize(true);
			}
		}
		this.UpdateSound();
		// Busy until authentication completes, so TriggerSubmit sends nothing earlier.
		this.state = State.Busy;
		// Starts the refetch interval used by ICloudSave from launch.
		this.iCloudLastSync = Time.realtimeSinceStartup;
		// iOS wires the Game Center and iCloud callbacks before initialising; Android enables
		// saved games and then authenticates, opening the save in OnAuthFinished.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			GameCenterManager.OnAchievementsProgress += this.OnAchievementsProgress;
			GameCenterManager.OnAuthFinished += this.OnAuthFinished;
			GameCenterManager.Init();
			iCloudManager.OnCloundInitAction += this.OnCloundInitAction;
			iCloudManager.OnCloudDataReceivedAction += this.OnCloudDataReceivedAction;
			iCloudManager.Instance.init();
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			GooglePlayGames.PlayGamesPlatform.InitializeInstance(new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
			    .EnableSavedGames()
			    .Build());
			GooglePlayGames.PlayGamesPlatform.Activate();
			Social.localUser.Authenticate(this.OnAuthFinished);
		}
	}

	public static Save instance
	{
		get
		{
			// Created on first access, which runs the whole load and sign-in sequence of the
			// constructor.
			return s_instance ?? (s_instance = new Save());
		}
	}

	/// <summary>
	/// Grants unlocks that the completed-level count implies but the data lacks, returning true if
	/// anything was added. Example: 25 completed gives p = 1 and 2; 40 gives players 1 to 3 (p
	/// stays below AVAILABLE_KT) plus the endless level.
	/// </summary>
	private bool CheckIntegrity()
	{
		bool ret = false;
		if (GetLevelCompletedCount() == TOTAL_LEVEL && !IsInfiniteLevelAvailable())
		{
			SetInfiniteLevelAvailable();
			ret = true;
		}
		for (int p = 1; p * LEVEL_COUNT_PER_WORLD <= GetLevelCompletedCount() && p < AVAILABLE_KT; p++)
		{
			if (!IsPlayerAvailable(p))
			{
				SetPlayerAvailable(p);
				ret = true;
			}
		}
		return ret;
	}

	/// <summary>
	/// Queues every achievement the current progress qualifies for, leaving duplicates to
	/// AddAchievment. World achievements follow the count of completed levels: 23 completed queues
	/// completeWorld1 and completeWorld2.
	/// </summary>
	private void CheckAchievements()
	{
		if (GetMedalCount() >= 90)
		{
			AddAchievment("completeMedals90");
		}
		if (GetMedalCount() == TOTAL_MEDAL)
		{
			AddAchievment("completeMedals120");
		}
		for (int world = 1; world * LEVEL_COUNT_PER_WORLD <= GetLevelCompletedCount() && world <= TOTAL_WORLD; world++)
		{
			AddAchievment("completeWorld" + world);
			if (GetMedalCountForWorld(world) == MEDAL_COUNT_PER_WORLD)
			{
				AddAchievment("completeMedalsWorld" + world);
			}
		}

		// Same endless thresholds as SaveInfiniteResult.
		if (HasPlayedInfiniteLevel())
		{
			if (GetInfiniteHighestWave() >= 10)
			{
				AddAchievment(Achievments.endlessWave1);
			}
			if (GetInfiniteHighscore() >= 50000)
			{
				AddAchievment(Achievments.endlessScore1);
			}
		}
	}

	/// <summary>
	/// Clears pending reports and the preferred player, then builds fresh progress with player 0
	/// and levelCompletedCount levels carrying random medals, times and scores; 0 gives an empty
	/// save. CheckIntegrity then adds the unlocks those levels imply before the local write, which
	/// does not push to the cloud.
	/// </summary>
	public void ResetData(int levelCompletedCount)
	{
		if (levelsToSubmitScore != null && levelsToSubmitScore.Count > 0)
		{
			needSerialize = true;
			levelsToSubmitScore.Clear();
		}
		if (levelsToSubmitTime != null && levelsToSubmitTime.Count > 0)
		{
			needSerialize = true;
			levelsToSubmitTime.Clear();
		}
		if (achievmentsToSubmit != null && achievmentsToSubmit.Count > 0)
		{
			needSerialize = true;
			achievmentsToSubmit.Clear();
		}
		if (GetPreferredPlayer() != 0)
		{
			needSerialize = true;
			SetPreferredPlayer(0);
		}
		this.data = new Data();
		this.SetPlayerAvailable(0);
		for (int l = 1; l <= levelCompletedCount; l++)
		{
			this.data.levels.Add(new LevelData(l)
			                     {
				hasScoreMedal = (UnityEngine.Random.value > 0.5f),
				hasTimeMedal = (UnityEngine.Random.value > 0.5f),
				bestTime = UnityEngine.Random.Range(5, 150),
				highScore = UnityEngine.Random.Range(100, 1000000)
			});
		}
		this.CheckIntegrity();
		this.LocalSave();
	}

	/// <summary>
	/// Creates the singleton if absent, running the constructor's load and sign-in without
	/// returning it.
	/// </summary>
	public static void Init()
	{
		if (Save.s_instance == null)
		{
			Save.s_instance = new Save();
		}
	}

	/// <summary>
	/// iCloud init callback: on success both keys are requested and the answers arrive in
	/// OnCloudDataReceivedAction; on failure ICloudSave retries init once the sync interval has
	/// passed.
	/// </summary>
	private void OnCloundInitAction(ISN_Result result)
	{
		iCloudLastSync = Time.realtimeSinceStartup;
		this.iCloudInit = result.IsSucceeded;
		if (this.iCloudInit)
		{
			Debug.Log("iCloud Init succeeded");
			iCloudManager.Instance.requestDataForKey("save");
			iCloudManager.Instance.requestDataForKey("gameUid");
		}
		else
		{
			Debug.Log("iCloud Init failed : " + result.Error.Code + ":" + result.Error.Description);
		}
	}

	/// <summary>
	/// Handles one key per call. The save is reconciled in both directions: remote gains are merged
	/// into local and stored, then local is merged into the parsed remote copy, and if that copy
	/// gained anything the local save is pushed. Both steps fire when each side holds progress the
	/// other lacks.
	/// </summary>
	private void OnCloudDataReceivedAction(iCloudData iCloudData)
	{
		Debug.Log("iCloud Data Received : " + iCloudData.key + " : " + iCloudData.stringValue);
		iCloudLastSync = Time.realtimeSinceStartup;
		if (string.Equals(iCloudData.key, "gameUid"))
		{
			iCloudGameUidReceived = true;
			iCloudGameUid = iCloudData.stringValue;
			SynchronizeICloudGameUid();
		}
		else if (string.Equals(iCloudData.key, "save"))
		{
			iCloudSaveReceived = true;
			if (iCloudData.IsEmpty)
			{
				Debug.Log("Empty iCloud save data, sending local");
				ICloudSave();
			}
			else
			{
				// Identical JSON strings mean no merge is needed.
				if (string.Equals(PlayerPrefs.GetString("save"), iCloudData.stringValue))
				{
					Debug.Log("iCloud & local save are already synchronized");
					return;
				}
				Data other = JsonConvert.DeserializeObject<Data>(iCloudData.stringValue);
				if (data.MergeWith(other))
				{
					CheckAchievements();
					// Writes the queues CheckAchievements may have filled; LocalSave's
					// PlayerPrefs.Save then flushes them along with the merged progress.
					Serialize(false);
					CheckIntegrity();
					Debug.Log("iCloud save has more recent data, applying it locally");
					LocalSave();
				}
				// other is only a scratch copy here; merging into it just tells whether the cloud
				// lacks local progress.
				if (other.MergeWith(data))
				{
					Debug.Log("iCloud save has older data, sending local");
					ICloudSave();
				}
			}
		}
	}

	/// <summary>
	/// Reconciles the game uid between PlayerPrefs and the cloud once both are known. An empty or
	/// "(null)" cloud uid receives the local one. A different cloud uid replaces the local one, and
	/// the old local uid goes to Haapi.DeleteGhost. Equal uids need nothing.
	/// </summary>
	public void SynchronizeICloudGameUid()
	{
		if (!this.iCloudGameUidReceived || !this.HasGameUid())
		{
			return;
		}
		string gameUid = GetGameUid();
		if (string.IsNullOrEmpty(this.iCloudGameUid) || string.Equals(this.iCloudGameUid, "(null)"))
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				// On Android the uid travels as the saved game's description, so it is committed
				// together with the current local save.
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.CommitUpdate(
					game,
					new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder().WithUpdatedDescription(gameUid).Build(),
					System.Text.Encoding.UTF8.GetBytes(PlayerPrefs.GetString("save")),
					OnSavedGameSelected
				);
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				iCloudManager.Instance.setString("gameUid", gameUid);
			}
		}
		else if (!string.Equals(iCloudGameUid, gameUid))
		{
			SetGameUid(iCloudGameUid);
			Haapi.DeleteGhost(gameUid);
		}
	}

	public bool IsPlayerAvailable(int player)
	{
		return this.data.availablePlayers.Contains(player);
	}

	private void SetPlayerAvailable(int player)
	{
		this.data.availablePlayers.Add(player);
	}

	public int GetPreferredPlayer()
	{
		return this.preferredPlayer;
	}

	/// <summary>
	/// Reaches PlayerPrefs only at the next Serialize.
	/// </summary>
	public void SetPreferredPlayer(int preferredPlayer)
	{
		this.preferredPlayer = preferredPlayer;
		needSerialize = true;
	}

	public bool IsSfxMuted()
	{
		return this.muteSfx;
	}

	public bool IsMusicMuted()
	{
		return this.muteMusic;
	}

	public void ToggleMuteSfx()
	{
		this.muteSfx = !this.muteSfx;
		needSerialize = true;
		UpdateSound();
	}

	public void ToggleMuteMusic()
	{
		this.muteMusic = !this.muteMusic;
		needSerialize = true;
		UpdateSound();
	}

	/// <summary>
	/// Looks up the FMOD VCAs lazily and sets each fader to 0 when muted, 1 otherwise; Serialize
	/// persists the mute flags separately.
	/// </summary>
	private void UpdateSound()
	{
		if (sfxVca == null)
		{
			FMOD_StudioSystem.instance.System.getVCA("vca:/sfx", out sfxVca);
		}
		if (musicVca == null)
		{
			FMOD_StudioSystem.instance.System.getVCA("vca:/music", out musicVca);
		}
		sfxVca.setFaderLevel(muteSfx ? 0 : 1);
		musicVca.setFaderLevel(muteMusic ? 0 : 1);
	}

	public bool HasGameUid()
	{
		return PlayerPrefs.HasKey("gameUid");
	}

	public string GetGameUid()
	{
		return PlayerPrefs.GetString("gameUid");
	}

	/// <summary>
	/// Written and flushed at once rather than through Serialize.
	/// </summary>
	public void SetGameUid(string gameUid)
	{
		PlayerPrefs.SetString("gameUid", gameUid);
		PlayerPrefs.Save();
	}

	public void DeleteGameUid()
	{
		PlayerPrefs.DeleteKey("gameUid");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Records a finished level. A first completion always counts as a new high score and best
	/// time; a replay counts only a higher score, a lower time or a medal not yet held. Example: a
	/// replay scoring 800 over 500, with time 40 against 35, updates and queues only the score.
	/// Local and cloud writes happen only when something improved.
	/// </summary>
	public void SaveResult(int levelId, int score, int time, bool scoreMedal, bool timeMedal)
	{
		bool previouslyCompleted = HasCompletedLevel(levelId);
		bool highScore = !previouslyCompleted;
		bool bestTime = !previouslyCompleted;
		bool newScoreMedal = scoreMedal;
		bool newTimeMedal = timeMedal;
		LevelData level;
		if (!previouslyCompleted)
		{
			level = new LevelData(levelId);
			data.levels.Add(level);
			// Finishing the tenth level of a world, e.g. level 20 (world 2), unlocks player 2;
			// level 40 unlocks the endless level instead.
			if (levelId % LEVEL_COUNT_PER_WORLD == 0)
			{
				int world = GetWorldFor(levelId);
				AddAchievment("completeWorld" + world);
				if (levelId == Save.TOTAL_LEVEL)
				{
					SetInfiniteLevelAvailable();
				}
				else
				{
					SetPlayerAvailable(world);
				}
			}
		}
		else
		{
			level = data.GetLevel(levelId);
			highScore = (level.highScore < score);
			bestTime = (level.bestTime > time);
			newScoreMedal = (scoreMedal && !level.hasScoreMedal);
			newTimeMedal = (timeMedal && !level.hasTimeMedal);
		}
		if (highScore)
		{
			level.highScore = score;
			AddLevelToSubmitScore(levelId);
		}
		if (bestTime)
		{
			level.bestTime = time;
			AddLevelToSubmitTime(levelId);
		}
		if (newScoreMedal)
		{
			level.hasScoreMedal = true;
		}
		if (newTimeMedal)
		{
			level.hasTimeMedal = true;
		}
		// Medal achievements are rechecked only when the medal total can have changed.
		if (!previouslyCompleted || newScoreMedal || newTimeMedal)
		{
			int world = GetWorldFor(levelId);
			if (GetMedalCountForWorld(world) == MEDAL_COUNT_PER_WORLD)
			{
				AddAchievment("completeMedalsWorld" + world);
			}
			if (GetMedalCount() >= 90)
			{
				AddAchievment("completeMedals90");
			}
			if (GetMedalCount() == Save.TOTAL_MEDAL)
			{
				AddAchievment("completeMedals120");
			}
		}
		if (highScore || bestTime || newScoreMedal || newTimeMedal)
		{
			this.SaveData();
		}
	}

	/// <summary>
	/// Maps a level id to its 1-based world: 10 → 1, 11 → 2, 40 → 4.
	/// </summary>
	public static int GetWorldFor(int level)
	{
		return (level - 1) / LEVEL_COUNT_PER_WORLD + 1;
	}

	/// <summary>
	/// Endless-mode counterpart of SaveResult: the first run always sets both records, and later
	/// runs only raise them. The highest wave rides the time queue, so TriggerSubmit reports it on
	/// the time.0 leaderboard.
	/// </summary>
	public void SaveInfiniteResult(int score, int wave)
	{
		if (score >= 50000)
		{
			Achievments.Add(Achievments.endlessScore1);
		}
		if (wave >= 10)
		{
			Achievments.Add(Achievments.endlessWave1);
		}
		bool playedInfiniteLevel = HasPlayedInfiniteLevel();
		bool highScore = !playedInfiniteLevel;
		bool highestWave = !playedInfiniteLevel;
		if (playedInfiniteLevel)
		{
			highScore = (data.infiniteLevelHighScore < score);
			highestWave = (data.infiniteLevelHighestWave < wave);
		}
		else
		{
			data.infiniteLevelPlayed = true;
		}
		if (highScore)
		{
			data.infiniteLevelHighScore = score;
			AddLevelToSubmitScore(INFINITE_LEVEL_ID);
		}
		if (highestWave)
		{
			data.infiniteLevelHighestWave = wave;
			AddLevelToSubmitTime(INFINITE_LEVEL_ID);
		}
		if (highScore || highestWave)
		{
			this.SaveData();
		}
	}

	public LevelData GetLevel(int level)
	{
		return this.data.GetLevel(level);
	}

	public bool IsWorldAvailable(int world)
	{
		return this.GetAvailableWorldCount() >= world;
	}

	/// <summary>
	/// One world opens per ten completed levels, plus the first, capped at 4: 0 → 1, 19 → 2, 40 →
	/// 4.
	/// </summary>
	public int GetAvailableWorldCount()
	{
		return Mathf.Min(TOTAL_WORLD, this.GetLevelCompletedCount() / LEVEL_COUNT_PER_WORLD + 1);
	}

	/// <summary>
	/// A level opens once the count of completed levels reaches its predecessor: with 3 completed,
	/// levels 1 to 4 are available. The test uses the count, not the ids.
	/// </summary>
	public bool IsLevelAvailable(int level)
	{
		return (level != INFINITE_LEVEL_ID) ? (level - 1 <= this.GetLevelCompletedCount()) : this.IsInfiniteLevelAvailable();
	}

	public bool IsInfiniteLevelAvailable()
	{
		return this.data.isInfiniteLevelAvailable;
	}

	private void SetInfiniteLevelAvailable()
	{
		this.data.isInfiniteLevelAvailable = true;
	}

	public int GetInfiniteHighscore()
	{
		return this.data.infiniteLevelHighScore;
	}

	public int GetInfiniteHighestWave()
	{
		return this.data.infiniteLevelHighestWave;
	}

	/// <summary>
	/// Past level 40 the next level is the endless one, id 0.
	/// </summary>
	public int GetNextLevel()
	{
		int nextLevel = this.GetLevelCompletedCount() + 1;
		return (nextLevel > Save.TOTAL_LEVEL) ? INFINITE_LEVEL_ID : nextLevel;
	}

	/// <summary>
	/// Medals needed for an extra illustration: 30 per player index, plus 10, 20 or 30 for Punch,
	/// Kick or Keke. Player 1 with Kick needs 50; other LastType values add nothing.
	/// </summary>
	public bool HasExtraIllustration(int player, LastType lastType)
	{
		int medalCount = player * MEDAL_COUNT_PER_WORLD;
		switch (lastType)
		{
		case LastType.Punch:
			medalCount += 10;
			break;
		case LastType.Kick:
			medalCount += 20;
			break;
		case LastType.Keke:
			medalCount += 30;
			break;
		}
		return this.GetMedalCount() >= medalCount;
	}

	/// <summary>
	/// Builds the resource path of a world's unlock illustration, e.g. world 2 →
	/// Illustrations/pt_lastKeke1; worlds outside 1 to 4 get no prefix.
	/// </summary>
	public static string GetNewPlayerIllustrationPath(int world)
	{
		string path = "Illustrations/";
		switch (world)
		{
		case 1:
			path += "ht";
			break;
		case 2:
			path += "pt";
			break;
		case 3:
			path += "qt";
			break;
		case 4:
			path += "all";
			break;
		}
		path += "_lastKeke1";
		return path;
	}

	/// <summary>
	/// Reverses HasExtraIllustration's threshold: 50 medals → world 1, type 2 →
	/// Illustrations/ht_lastKick2. An exact multiple of 30 belongs to the previous world's Keke, so
	/// 30 → Illustrations/kt_lastKeke2.
	/// </summary>
	public static string GetExtraIllustrationPath(int requiredMedalCount)
	{
		string path = "Illustrations/";
		int world = requiredMedalCount / MEDAL_COUNT_PER_WORLD;
		int lastType = requiredMedalCount % MEDAL_COUNT_PER_WORLD / 10;
		if (lastType == 0)
		{
			world--;
			lastType = 3;
		}
		switch (world)
		{
		case 0:
			path += "kt";
			break;
		case 1:
			path += "ht";
			break;
		case 2:
			path += "pt";
			break;
		case 3:
			path += "qt";
			break;
		}
		path += "_last";
		switch (lastType)
		{
		case 1:
			path += "Punch";
			break;
		case 2:
			path += "Kick";
			break;
		case 3:
			path += "Keke";
			break;
		}
		path += "2";
		return path;
	}

	public bool HasPlayedInfiniteLevel()
	{
		return this.data.infiniteLevelPlayed;
	}

	/// <summary>
	/// A level counts as completed once it has an entry in data.levels, which SaveResult adds on
	/// the first finish.
	/// </summary>
	public bool HasCompletedLevel(int level)
	{
		return this.GetLevel(level) != null;
	}

	public int GetMedalCount()
	{
		return data.medalCount;
	}

	/// <summary>
	/// Next multiple of 10 strictly above the current total, capped at 120: 37 → 40, 40 → 50, 120 →
	/// 120.
	/// </summary>
	public int GetNextRewardMedalCount()
	{
		return Mathf.Min((GetMedalCount() / MEDAL_COUNT_FOR_REWARD + 1) * MEDAL_COUNT_FOR_REWARD, Save.TOTAL_MEDAL);
	}

	public void AddAchievment(string id)
	{
		AddAchievment(Achievments.GetByName(id));
	}

	public void AddAchievment(int id)
	{
		AddAchievment(Achievments.GetById(id));
	}

	/// <summary>
	/// Skips queuing when the loaded platform list already marks the achievement completed, but
	/// still kicks the queue. An id already queued is queued again only when it is the head of a
	/// report in flight.
	/// </summary>
	public void AddAchievment(Achievment achievment)
	{
		if (achievments != null && achievments.Any((UnityEngine.SocialPlatforms.IAchievement achievement) => achievement.id.Equals(achievment.socialId) && achievement.completed))
		{
			TriggerSubmit();
			return;
		}
		int i = achievmentsToSubmit.IndexOf((AchievmentSubmit submit) => submit.id == achievment.id);
		if (i == -1 || (state == State.SubmittingAchievment && i == 0))
		{
			achievmentsToSubmit.Add(new AchievmentSubmit(achievment.id, DateTime.Now));
			needSerialize = true;
		}
		TriggerSubmit();
	}

	private int GetLevelCompletedCount()
	{
		return data.levelCompletedCount;
	}

	/// <summary>
	/// Scans all completed levels and sums the medals of those in the world; levels never finished
	/// add nothing.
	/// </summary>
	private int GetMedalCountForWorld(int world)
	{
		int medalCount = 0;
		foreach (LevelData level in data.levels)
		{
			if (GetWorldFor(level.id) == world)
			{
				medalCount += level.medalCount;
			}
		}
		return medalCount;
	}

	/// <summary>
	/// Writes the progress JSON and flushes PlayerPrefs, which also persists any preference or
	/// queue values Serialize has set.
	/// </summary>
	private void LocalSave()
	{
		PlayerPrefs.SetString("save", JsonConvert.SerializeObject(data));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Two modes on one timer. Once ICLOUD_SYNC_INTERVAL has passed since the last exchange, it
	/// refetches the cloud save (or retries iCloud init) and clears iCloudSaveReceived, leaving any
	/// push to the read callback's merge. Within the interval it pushes the local save, but only if
	/// the cloud copy has been read; otherwise it does nothing.
	/// </summary>
	private void ICloudSave()
	{
		if ((Time.realtimeSinceStartup - iCloudLastSync) >= ICLOUD_SYNC_INTERVAL)
		{
			iCloudLastSync = Time.realtimeSinceStartup;
			iCloudSaveReceived = false;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if (iCloudInit)
				{
					Debug.Log("Fetching updated iCloud save...");
					iCloudManager.Instance.requestDataForKey("save");
				}
				else
				{
					Debug.Log("Retrying to init iCloud...");
					iCloudManager.Instance.init();
				}	
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				Debug.Log("Fetching updated save...");
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(
					"save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,
					GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseOriginal,
					this.OnSavedGameOpened
				);
			}
		}
		else if (iCloudSaveReceived)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Debug.Log("sending local save into iCloud...");
				iCloudManager.Instance.setString("save", PlayerPrefs.GetString("save"));
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				Debug.Log("sending local save...");
				// When known, the game uid is kept in the description, where OnSavedGameOpened
				// reads it on other devices.
				var metadataUpdate = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder();
				if (HasGameUid())
				{
					metadataUpdate.WithUpdatedDescription(GetGameUid());
				}
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.CommitUpdate(
					game,
					metadataUpdate.Build(),
					System.Text.Encoding.UTF8.GetBytes(PlayerPrefs.GetString("save")),
					OnSavedGameSelected
				);
			}
		}
	}

	static void OnSavedGameSelected(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		Debug.Log("Save game status : "+status);
	}

	/// <summary>
	/// Writes locally first, because the cloud push sends the PlayerPrefs string.
	/// </summary>
	private void SaveData()
	{
		LocalSave();
		ICloudSave();
	}

	/// <summary>
	/// Queues a level for a score report. A level already queued is queued again only when it is
	/// the head being reported: that report read the old value when it started, and success removes
	/// only the head, so the copy keeps the new value pending.
	/// </summary>
	private void AddLevelToSubmitScore(int level)
	{
		int i = levelsToSubmitScore.IndexOf(level);
		if (i == -1 || (state == State.SubmittingScore && i == 0))
		{
			levelsToSubmitScore.Add(level);
			needSerialize = true;
		}
		TriggerSubmit();
	}

	/// <summary>
	/// Same queuing rule as AddLevelToSubmitScore, for best times.
	/// </summary>
	private void AddLevelToSubmitTime(int level)
	{
		int i = levelsToSubmitTime.IndexOf(level);
		if (i == -1 || (state == State.SubmittingTime && i == 0))
		{
			levelsToSubmitTime.Add(level);
			needSerialize = true;
		}
		TriggerSubmit();
	}

	/// <summary>
	/// Busy while loading keeps TriggerSubmit from starting other reports; OnAchievmentsLoaded sets
	/// Idle and resumes.
	/// </summary>
	private void LoadAchievements()
	{
		state = State.Busy;
		Debug.Log("Loading achievements...");
		Social.LoadAchievements(OnAchievmentsLoaded);
	}

	private void OnAchievmentsLoaded(UnityEngine.SocialPlatforms.IAchievement[] achievements)
	{
		state = State.Idle;
		this.achievments = new List<UnityEngine.SocialPlatforms.IAchievement>(achievements);
		Debug.Log(achievments.Count + " achievement(s) loaded");
		this.TriggerSubmit();
	}

	/// <summary>
	/// Starts at most one report per call, and only while Idle and signed in: scores first, then
	/// times, then achievements, each taking the head of its queue. Callbacks come back here, so
	/// the queues drain one report after another. An achievement report older than
	/// ACHIEVEMENT_TIMEOUT seconds is abandoned, and achievement reports pause until a progress
	/// callback arrives.
	/// </summary>
	public void TriggerSubmit()
	{
		if (state == State.SubmittingAchievment && (Time.realtimeSinceStartup - this.achievementLastSubmit) > ACHIEVEMENT_TIMEOUT)
		{
			state = State.Idle;
			Debug.Log("Achievement unlock '" + Achievments.GetById(achievmentsToSubmit[0].id).name + "' timed out.");
			stopSubmittingAchievements = true;
		}
		if (state != State.Idle || !Social.localUser.authenticated)
		{
			return;
		}
		if (levelsToSubmitScore.Count > 0)
		{
			state = State.SubmittingScore;
			int level = levelsToSubmitScore.First();
			string leaderboard = "score." + level;
			if (Application.platform == RuntimePlatform.Android)
			{
				// Android leaderboards are resolved by name through Leaderboards; elsewhere the
				// built name is passed as the id.
				leaderboard = Leaderboards.GetByName(leaderboard);
			}
			// The reported value is read now from current data, not stored in the queue.
			Social.ReportScore((level != INFINITE_LEVEL_ID) ? GetLevel(level).highScore : GetInfiniteHighscore(), leaderboard, this.OnSubmittedScore);
		}
		else if (levelsToSubmitTime.Count > 0)
		{
			state = State.SubmittingTime;
			int level = levelsToSubmitTime.First();
			string leaderboard = "time." + level;
			if (Application.platform == RuntimePlatform.Android)
			{
				leaderboard = Leaderboards.GetByName(leaderboard);
			}
			Social.ReportScore((level != INFINITE_LEVEL_ID) ? GetLevel(level).bestTime : GetInfiniteHighestWave(), leaderboard, this.OnSubmittedTime);
		}
		else if (achievmentsToSubmit.Count > 0)
		{
			if (achievments == null)
			{
				LoadAchievements();
			}
			else if (!stopSubmittingAchievements)
			{
				AchievmentSubmit a = achievmentsToSubmit.First();
				Achievment achievment = Achievments.GetById(a.id);
				UnityEngine.SocialPlatforms.IAchievement achievement = achievments.FirstOrDefault((UnityEngine.SocialPlatforms.IAchievement achvmnt) => achvmnt.id.Equals(achievment.socialId));
				// Already completed on the platform: dropped without a report, and
				// RemoveLastAchievmentSubmit moves on to the next entry.
				if (achievement != null && achievement.completed)
				{
					RemoveLastAchievmentSubmit();
				}
				else
				{
					state = State.SubmittingAchievment;
					achievementLastSubmit = Time.realtimeSinceStartup;
					Debug.Log("Reporting achievement unlocked : " + achievment.name);
					if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
					{
						GameCenterManager.SubmitAchievementNoCache(100.0f, achievment.socialId);
					}
					else if (Application.platform == RuntimePlatform.Android)
					{
						Social.ReportProgress(achievment.socialId, 100, OnAchievementsProgress);
					}
				}
			}
		}
	}

	/// <summary>
	/// A failed report stays at the head until some later TriggerSubmit call; this callback makes
	/// none.
	/// </summary>
	private void OnSubmittedScore(bool success)
	{
		state = State.Idle;
		if (success)
		{
			levelsToSubmitScore.RemoveAt(0);
			needSerialize = true;
			TriggerSubmit();
		}
	}

	private void OnSubmittedTime(bool success)
	{
		state = State.Idle;
		if (success)
		{
			levelsToSubmitTime.RemoveAt(0);
			needSerialize = true;
			this.TriggerSubmit();
		}
	}

	/// <summary>
	/// Game Center wrappers: forward the success flag to the bool handlers and log the error code
	/// on failure.
	/// </summary>
	private void OnAchievementsProgress(ISN_Result result)
	{
		OnAchievementsProgress(result.IsSucceeded);
		if (!result.IsSucceeded)
		{
			Debug.Log(result.Error.Code + ":" + result.Error.Description);
		}
	}

	private void OnAuthFinished(ISN_Result result)
	{
		OnAuthFinished(result.IsSucceeded);
		if (!result.IsSucceeded)
		{
			Debug.Log(result.Error.Code + ":" + result.Error.Description);
		}
	}

	/// <summary>
	/// Expects a queued head, the achievement just reported. On success the cached platform list is
	/// marked 100%, with an entry created if absent, so later checks treat it as completed. The
	/// unlock then goes to KPI with the time it was queued, and the head is removed. On failure the
	/// head stays for a later retry.
	/// </summary>
	private void OnAchievementsProgress(bool success)
	{
		state = State.Idle;
		stopSubmittingAchievements = false;
		AchievmentSubmit a = achievmentsToSubmit[0];
		Achievment achievment = Achievments.GetById(a.id);
		if (success)
		{
			Debug.Log("Achievement unlocked : " + achievment.name);
			UnityEngine.SocialPlatforms.IAchievement achievement = achievments.FirstOrDefault((UnityEngine.SocialPlatforms.IAchievement achvmnt) => achvmnt.id.Equals(achievment.socialId));
			if (achievement == null)
			{
				achievement = Social.CreateAchievement();
				achievement.id = achievment.socialId;
				achievments.Add(achievement);
			}
			achievement.percentCompleted = 100.0;
			KPI.AchievementUnlock(achievment.id, a.date);
			RemoveLastAchievmentSubmit();
		}
		else
		{
			Debug.Log("Achievement unlocked '" + achievment.name + "' failed");
		}
	}

	/// <summary>
	/// State becomes Idle here, so queued reports can start; Android then opens the cloud save,
	/// continuing in OnSavedGameOpened.
	/// </summary>
	private void OnAuthFinished(bool success)
	{
		state = State.Idle;
		if (success)
		{
			Debug.Log("Social authentication success");
			TriggerSubmit();
			if (UnityEngine.Application.platform == RuntimePlatform.Android)
			{
				GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(
					"save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,
					GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseOriginal,
					this.OnSavedGameOpened
				);
			}
		}
		else
		{
			Debug.Log("Social authentication failed");
		}
	}

	/// <summary>
	/// Android counterpart of iCloud init: keeps the handle for later commits, starts the data
	/// read, and takes the uid from the save description the first time only.
	/// </summary>
	void OnSavedGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		this.game = game;
		iCloudLastSync = Time.realtimeSinceStartup;
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			Debug.Log("Save Init succeeded");
			GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(this.game, this.OnSavedGameDataRead);
			if (!this.iCloudGameUidReceived)
			{
				this.iCloudGameUidReceived = true;
				iCloudGameUid = game.Description;
				SynchronizeICloudGameUid();
			}
		}
		else
		{
			Debug.Log("Save Init failed : " + status);
		}
	}

	/// <summary>
	/// Same reconciliation as the iCloud save branch, applied to the bytes decoded as UTF-8.
	/// </summary>
	void OnSavedGameDataRead(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] cloudData)
	{
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			iCloudSaveReceived = true;
			if (cloudData.Length == 0)
			{
				Debug.Log("Empty save data, sending local");
				ICloudSave();
			}
			else
			{
				string cloudSave = System.Text.Encoding.UTF8.GetString(cloudData);
				if (string.Equals(PlayerPrefs.GetString("save"), cloudSave))
				{
					Debug.Log("Cloud & local save are already synchronized");
					return;
				}
				Data other = JsonConvert.DeserializeObject<Data>(cloudSave);
				if (data.MergeWith(other))
				{
					CheckAchievements();
					Serialize(false);
					CheckIntegrity();
					Debug.Log("iCloud save has more recent data, applying it locally");
					LocalSave();
				}
				if (other.MergeWith(data))
				{
					Debug.Log("iCloud save has older data, sending local");
					ICloudSave();
				}
			}
		}
		else
		{
			Debug.Log("Save Read failed : " + status);
		}
	}

	/// <summary>
	/// Removes the head of the achievement queue, the one just handled, marks the queues dirty and
	/// starts the next report.
	/// </summary>
	private void RemoveLastAchievmentSubmit()
	{
		this.achievmentsToSubmit.RemoveAt(0);
		this.needSerialize = true;
		this.TriggerSubmit();
	}

	/// <summary>
	/// Writes pending queues and preferences into PlayerPrefs without an explicit flush.
	/// </summary>
	public static void OnApplicationQuit()
	{
		if (s_instance != null)
		{
			s_instance.Serialize(false);
		}
	}

	/// <summary>
	/// Writes and flushes pending state; does nothing when nothing changed.
	/// </summary>
	public static void LazySerialize()
	{
		if (s_instance != null)
		{
			s_instance.Serialize(true);
		}
	}

	/// <summary>
	/// Persists queues and preferences, not progress, which LocalSave handles. An empty queue
	/// deletes its key, so the constructor starts a new list. With save false the values stay
	/// unflushed until a later PlayerPrefs.Save.
	/// </summary>
	private void Serialize(bool save)
	{
		if (!this.needSerialize)
		{
			return;
		}
		PlayerPrefs.SetInt("PreferredPlayer", this.preferredPlayer);
		PlayerPrefs.SetInt("muteSfx", this.muteSfx ? 1 : 0);
		PlayerPrefs.SetInt("muteMusic", this.muteMusic ? 1 : 0);
		if (this.levelsToSubmitScore.Count == 0)
		{
			PlayerPrefs.DeleteKey("levels.submit.score");
		}
		else
		{
			PlayerPrefs.SetString("levels.submit.score", JsonConvert.SerializeObject(this.levelsToSubmitScore));
		}
		if (this.levelsToSubmitTime.Count == 0)
		{
			PlayerPrefs.DeleteKey("levels.submit.time");
		}
		else
		{
			PlayerPrefs.SetString("levels.submit.time", JsonConvert.SerializeObject(this.levelsToSubmitTime));
		}
		if (achievmentsToSubmit.Count == 0)
		{
			PlayerPrefs.DeleteKey("achievments.submit");
		}
		else
		{
			PlayerPrefs.SetString("achievments.submit", JsonConvert.SerializeObject(achievmentsToSubmit));
		}
		if (save)
		{
			PlayerPrefs.Save();
		}
		needSerialize = false;
	}

	/// <summary>
	/// A queued achievement id with the local time it was earned, passed to KPI on unlock.
	/// </summary>
	private struct AchievmentSubmit
	{
		public int id;
		public DateTime date;

		public AchievmentSubmit(int id, DateTime date)
		{
			this.id = id;
			this.date = date;
		}
	}

	/// <summary>
	/// Progress stored as JSON under the save key and in the cloud; the derived counts are
	/// JsonIgnore and recomputed from levels.
	/// </summary>
	private class Data
	{
		public List<int> availablePlayers = new List<int>();
		public List<LevelData> levels = new List<LevelData>();
		public bool isInfiniteLevelAvailable;
		public bool infiniteLevelPlayed;
		public int infiniteLevelHighScore;
		public int infiniteLevelHighestWave;

		public Data()
		{
		}

		/// <summary>
		/// Merges data into this object as a union and returns true if this gained anything.
		/// Missing players and levels are added, flags become true if either side is true, and
		/// endless records take the larger value. Shared levels merge through LevelData.MergeWith.
		/// Added levels are the other object's instances.
		/// </summary>
		public bool MergeWith(Data data)
		{
			bool ret = false;
			foreach (int player in data.availablePlayers)
			{
				if (!availablePlayers.Contains(player))
				{
					ret = true;
					availablePlayers.Add(player);
				}
			}
			foreach (var otherLevel in data.levels)
			{
				LevelData level = GetLevel(otherLevel.id);
				if (level == null)
				{
					ret = true;
					levels.Add(otherLevel);
				}
				else if (level.MergeWith(otherLevel))
				{
					ret = true;
				}
			}
			if (data.isInfiniteLevelAvailable && !this.isInfiniteLevelAvailable)
			{
				ret = true;
				this.isInfiniteLevelAvailable = true;
			}
			if (data.infiniteLevelPlayed && !this.infiniteLevelPlayed)
			{
				ret = true;
				this.infiniteLevelPlayed = true;
			}
			if (data.infiniteLevelHighScore > this.infiniteLevelHighScore)
			{
				ret = true;
				this.infiniteLevelHighScore = data.infiniteLevelHighScore;
			}
			if (data.infiniteLevelHighestWave > this.infiniteLevelHighestWave)
			{
				ret = true;
				this.infiniteLevelHighestWave = data.infiniteLevelHighestWave;
			}
			return ret;
		}

		public LevelData GetLevel(int id)
		{
			return levels.FirstOrDefault((LevelData level) => level.id == id);
		}

		[JsonIgnore]
		public int levelCompletedCount { get { return levels.Count; } }

		[JsonIgnore]
		public int medalCount { get { return levels.Sum((level) => level.medalCount); } }
	}

	/// <summary>
	/// Busy covers both the time before sign-in and achievement loading; each Submitting value
	/// names the queue whose head is in flight.
	/// </summary>
	private enum State
	{
		Idle,
		SubmittingScore,
		SubmittingTime,
		SubmittingAchievment,
		Busy
	}
}
