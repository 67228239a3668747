using System.Collections.Generic;
using System.Linq;
using Xunit;

public class EndlessTests
{
	/// <summary>All 40 levels cleared, endless mode open, with the given record (none when wave is 0).</summary>
	public static Play Open(int highscore, int wave, string submitScores = null)
	{
		string save = Play.Save(new[] { 0, 1, 2, 3 }, Enumerable.Range(1, 40).Select(id => Play.Level(id)), true, highscore, wave);
		Play play = submitScores == null ? new Play().With(new { save }) : new Play().With(new Dictionary<string, string> { { "save", save }, { "levels.submit.score", submitScores } });
		// With this seed the first wave's kamikaze reaches the player within half a minute.
		play.env["UNITY_SEED"] = "6";
		return play;
	}

	[Fact]
	public void DeathSavesTheScoreAndWaveAndShowsThem()
	{
		Play play = Open(0, 0);
		string output = play.Run("scene LevelSelect", "click endlessButton", "wait 36", "show", "prefs");
		Assert.Contains("text timeOrWaveTitleText: Wave :", output);
		Assert.Contains("text timeOrWaveText: 1", output);
		Assert.Contains("\"infiniteLevelPlayed\":true,\"infiniteLevelHighScore\":0,\"infiniteLevelHighestWave\":1}", output);
		Assert.DoesNotContain("button nextButton: on", output);
	}

	[Fact]
	public void SpikeArmedAfterTheFirstWaveEndsTheRound()
	{
		// With this seed the hooks clear the first wave, then fling the player onto the armed spike.
		Play play = Open(0, 0);
		play.env["UNITY_SEED"] = "7";
		var taps = Enumerable.Repeat(new[] { "tap Bananazooka(Clone)", "wait 1.5" }, 7).SelectMany(pair => pair);
		string output = play.Run(new[] { "scene level0", "wait 3" }.Concat(taps).Append("wait 2").ToArray());
		Assert.Contains("\"wave_id\":2,\"killer_banana_type_id\":0,", output);
	}

	[Fact]
	public void RecordIsKeptAndShownWhenNotBeaten()
	{
		string output = Open(100, 5).Run("scene level0", "wait 34", "show", "prefs");
		Assert.Contains("text highscoreInfiniteText: Highscore : 100", output);
		Assert.Contains("text highestWaveText: Highest Wave : 5", output);
		Assert.Contains("\"infiniteLevelHighScore\":100,\"infiniteLevelHighestWave\":5}", output);
	}

	[Fact]
	public void EndlessPanelShowsTheRecordAndIsLockedBeforeLevel40()
	{
		string open = Open(100, 5).Run("scene LevelSelect", "show");
		Assert.Contains("text score: 100", open);
		Assert.Contains("text wave: 5", open);
		string locked = LevelSelectTests.WithLevels(39).Run("scene LevelSelect", "click endlessButton", "wait 2", "show");
		Assert.DoesNotContain("scene level0", locked);
	}
}
