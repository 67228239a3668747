using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class FailureTests
{
	private static string[] Timers(string output)
	{
		return Regex.Matches(output, "text text: (\\d\\d:\\d\\d)").Select(m => m.Groups[1].Value).ToArray();
	}

	[Fact]
	public void ShotEndsTheRoundAndATapAfterTheWaitRestartsAtWaveOne()
	{
		// The copter's homing shot reaches the player near 6.8 s; a tap 0.7 s later is ignored,
		// one 2.4 s later restarts.
		var play = new Play();
		string output = play.Run("scene level3", "wait 7.5", "tap 100 100", "wait 0.2", "show", "wait 1.5", "tap 100 100", "wait 0.5", "show");
		Assert.Equal(new[] { "00:03", "00:00" }, Timers(output));
		Assert.Contains("text total: 0", output);
		// The fail event waits in the prefs while the analytics are paused in the level.
		Assert.Matches("level_id\\W+3\\W+character_id\\W+0\\W+wave_id\\W+0\\W+killer_banana_type_id\\W+2", File.ReadAllText(play.prefs));
	}

	[Fact]
	public void PauseStopsTheTimerAndEscapeResumes()
	{
		string output = new Play().Run("scene level2", "wait 4", "key Escape", "show", "wait 2", "show", "key Escape", "wait 2", "show");
		Assert.Contains("text levelNameText: Level 1 - 2", output);
		string[] timers = Timers(output);
		Assert.Equal(timers[0], timers[1]);
		Assert.NotEqual(timers[1], timers[2]);
	}

	[Fact]
	public void PauseMenuRetriesAndLeaves()
	{
		string output = new Play().Run("scene level2", "wait 5", "key Escape", "click retryButton", "wait 4", "show", "key Escape", "click levelsButton", "wait 3", "show");
		Assert.Equal("00:03", Timers(output)[0]);
		Assert.Contains("scene LevelSelect", output);
	}
}
