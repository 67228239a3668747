/*
 * Checks what lasts from one run to the next. A Play reuses its prefs file on every Run call, so
 * each run starts from the prefs the last one left. On a computer, reports to the social services
 * are kept in queues inside those prefs.
 */
using System.Linq;
using Xunit;

public class SaveTests
{
	private static Play WithSave(params object[] levels)
	{
		// Only character 0 is open; the levels are the ones given.
		return new Play().With(new { save = Play.Save(new[] { 0 }, levels) });
	}

	[Fact]
	public void ClearedLevelAndMuteComeBackOnTheNextRun()
	{
		var play = new Play();
		play.Run("click musicButton", "wait 1");
		play.Run(Play.ClearLevel2());
		// Three runs on one prefs file: mute, clear level 2, then print the prefs and the level
		// select.
		string output = play.Run("prefs", "scene LevelSelect", "show");
		Assert.Contains("pref muteMusic = 1", output);
		Assert.Contains("\"levels\":[{\"id\":2,\"hasScoreMedal\":false,\"hasTimeMedal\":true,\"highScore\":3,", output);
		// With no platform set, the level 2 report is only queued.
		Assert.Contains("pref levels.submit.score = [2]", output);
		Assert.Contains("text medalText: 2/10", output);
	}

	[Fact]
	public void MissingCharactersAreRepairedAndTheMuteOutlivesTheQueuesWrittenOnStart()
	{
		// Twenty levels with character 0 only: the start unlocks characters 1 and 2 and queues
		// worlds 1 and 2; on a phone each start queues them again and writes the queue.
		Play play = WithSave(Enumerable.Range(1, 20).Select(id => Play.Level(id)).ToArray());
		play.env["UNITY_PLATFORM"] = "Android";
		string first = play.Run("click musicButton", "wait 1", "prefs");
		Assert.Contains("pref save = {\"availablePlayers\":[0,1,2],", first);
		// The queue must hold an entry with id 1 and, later in the same array, one with id 2.
		Assert.Matches("pref achievments.submit = \\[\\{\"id\":1,[^\\]]*\\{\"id\":2,", first);
		string second = play.Run("prefs");
		Assert.Contains("pref muteMusic = 1", second);
	}

	[Fact]
	public void ClearThatJumpsPastNinetyMedalsStillGivesTheirAchievement()
	{
		// 89 medals; the first clear of level 2 brings two more.
		var levels = new[] { 1 }.Concat(Enumerable.Range(3, 28)).Select(id => Play.Level(id, true, true)).Append(Play.Level(31, false, true));
		Play play = new Play().With(new { save = Play.Save(new[] { 0, 1, 2, 3 }, levels) });
		play.env["UNITY_PLATFORM"] = "Android";
		string output = play.Run(Play.ClearLevel2());
		Assert.Contains("[Social] achievement ACHIEVEMENT_ID_COMPLETE_MEDALS_90 100", output);
	}

	[Fact]
	public void ReplayThatImprovesNothingWritesNothing()
	{
		// A high score of 100 and a best time of 0 cannot be beaten by a clear worth 3 points.
		Play play = WithSave(Play.Level(1), Play.Level(2, false, true, 100, 0));
		string output = play.Run(Play.ClearLevel2("show", "prefs"));
		Assert.Contains("text highscoreText: Highscore : 100", output);
		Assert.Contains("\"highScore\":100,\"bestTime\":0}", output);
		Assert.DoesNotContain("levels.submit", output);
	}

	[Fact]
	public void BetterReplayKeepsTheBestOfBoth()
	{
		Play play = WithSave(Play.Level(2, true, false, 1, 500));
		string output = play.Run(Play.ClearLevel2("prefs"));
		// The saved score medal stays, while the new score 3 and time 1 replace the old 1 and 500.
		Assert.Contains("{\"id\":2,\"hasScoreMedal\":true,\"hasTimeMedal\":true,\"highScore\":3,\"bestTime\":1}", output);
	}

	[Theory]
	[InlineData(12, "scene level13")]
	[InlineData(40, "scene level0")]
	public void PlayGoesToTheNextLevel(int completed, string scene)
	{
		// WithLevels(40) sets the endless flag, and Play then loads level0.
		string output = LevelSelectTests.WithLevels(completed).Run("click playButton", "wait 3", "show");
		Assert.Contains(scene, output);
	}
}
