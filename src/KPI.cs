/*
 * Turns gameplay moments into Haapi events, each payload a comma-separated list of JSON members
 * without braces that the queue later wraps. Values are integers or the true/false literals, so
 * nothing needs JSON escaping.
 */
using System;

public static class KPI
{
	public static void ClickLevelMenu()
	{
		// Events without data are sent with an empty object {}.
		Haapi.SendEvent(GameEvent.CLICK_LEVEL_MENU);
	}
	
	public static void ClickStart()
	{
		Haapi.SendEvent(GameEvent.CLICK_START);
	}
	
	public static void LevelStart(int level, int character)
	{
		// Example: LevelStart(3, 1) gives "level_id":3,"character_id":1, sent as
		// {"level_id":3,"character_id":1}.
		Haapi.SendEvent(GameEvent.LEVEL_START, String.Format("\"level_id\":{0},\"character_id\":{1}", level, character));
	}
	
	public static void WaveWin(int level, int character, int wave)
	{
		Haapi.SendEvent(GameEvent.WAVE_WIN, String.Format("\"level_id\":{0},\"character_id\":{1},\"wave_id\":{2}", level, character, wave));
	}

	public static void LevelFail(int level, int character, int wave, int bananaType, int playerX, int playerY, int longestStreak)
	{
		// Placeholders must match argument order: {3} is bananaType and {6} longestStreak; a
		// missing argument makes String.Format throw.
		Haapi.SendEvent(GameEvent.LEVEL_FAIL, String.Format("\"level_id\":{0},\"character_id\":{1},\"wave_id\":{2},\"killer_banana_type_id\":{3},\"death_location_x\":{4},\"death_location_y\":{5},\"longest_streak\":{6}", level, character, wave, bananaType, playerX, playerY, longestStreak));
	}

	public static void LevelWin(int level, int character, int score, int seconds, bool timeMedalObtained, bool scoreMedalObtained, int longestStreak)
	{
		// Booleans go through ToString below so they appear as JSON literals.
		Haapi.SendEvent(GameEvent.LEVEL_WIN, String.Format("\"level_id\":{0},\"character_id\":{1},\"score\":{2},\"time_seconds\":{3},\"time_medal_obtained\":{4},\"score_medal_obtained\":{5},\"longest_streak\":{6}", level, character, score, seconds, ToString(timeMedalObtained), ToString(scoreMedalObtained), longestStreak));
	}

	public static void InfiniteMode(int level, int character, int wave, int bananaType, int playerX, int playerY, int score, int seconds, int longestStreak)
	{
		// LevelFail's fields plus score as {6} and seconds as {7}.
		Haapi.SendEvent(GameEvent.INFINITE_MODE_END, String.Format("\"level_id\":{0},\"character_id\":{1},\"wave_id\":{2},\"killer_banana_type_id\":{3},\"death_location_x\":{4},\"death_location_y\":{5},\"score\":{6},\"time_seconds\":{7},\"longest_streak\":{8}", level, character, wave, bananaType, playerX, playerY, score, seconds, longestStreak));
	}

	public static void PowerFull(int character, int level)
	{
		Haapi.SendEvent(GameEvent.POWER_FULL, String.Format("\"character_id\":{0},\"level_id\":{1}", character, level));
	}

	public static void PowerUsage(int character, int level)
	{
		Haapi.SendEvent(GameEvent.POWER_USAGE, String.Format("\"character_id\":{0},\"level_id\":{1}", character, level));
	}

	public static void ComboMaxWasReached(int character, int comboCount, int comboDuration, int level)
	{
		Haapi.SendEvent(GameEvent.COMBO_MAX_WAS_REACHED, String.Format("\"character_id\":{0},\"combo_count\":{1},\"combo_duration_seconds\":{2},\"level_id\":{3}", character, comboCount, comboDuration, level));
	}

	public static void BananaKill(int character, int bananaType, int bananaDeathType, int level)
	{
		Haapi.SendEvent(GameEvent.BANANA_KILL, String.Format("\"character_id\":{0},\"banana_type_id\":{1},\"banana_death_type\":{2},\"level_id\":{3}", character, bananaType, bananaDeathType, level));
	}

	public static void AttitudeUnlock(int attitude)
	{
		Haapi.SendEvent(GameEvent.ATTITUDE_UNLOCK, String.Format("\"attitude_id\":{0}", attitude));
	}

	public static void CharacterUnlock(int character)
	{
		Haapi.SendEvent(GameEvent.CHARACTER_UNLOCK, String.Format("\"character_id\":{0}", character));
	}

	public static void AchievementUnlock(int achievement, DateTime date)
	{
		// The caller's date replaces the queueing time; every other event here is stamped when
		// queued.
		Haapi.SendEvent(GameEvent.ACHIEVEMENT_UNLOCK, String.Format("\"achievement_id\":{0}", achievement), date);
	}

	public static void Jailbreak(bool isCracked)
	{
		Haapi.SendEvent(GameEvent.IOS_JAILBREAK, String.Format("\"is_cracked\":{0}", ToString(isCracked)));
	}

	public static void DisplayAd()
	{
		Haapi.SendEvent(GameEvent.DISPLAY_AD);
	}

	/// <summary>
	/// bool.ToString gives "True"/"False", which are not valid JSON literals.
	/// </summary>
	private static String ToString(bool value)
	{
		return value ? "true" : "false";
	}
}
