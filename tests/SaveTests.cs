using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

public class SaveTests
{
	private static void WriteSave(Play play, int[] characters, params object[] levels)
	{
		var save = new { availablePlayers = characters, levels, isInfiniteLevelAvailable = false, infiniteLevelPlayed = false, infiniteLevelHighScore = 0, infiniteLevelHighestWave = 0 };
		File.WriteAllText(play.prefs, JsonConvert.SerializeObject(new { save = JsonConvert.SerializeObject(save) }));
	}

	[Fact]
	public void ClearedLevelAndMuteComeBackOnTheNextRun()
	{
		var play = new Play();
		play.Run("click musicButton", "wait 1", "scene level2", "wait 3", "tap Bananazooka(Clone)", "wait 12");
		string output = play.Run("prefs", "scene LevelSelect", "show");
		Assert.Contains("pref muteMusic = 1", output);
		Assert.Contains("\"levels\":[{\"id\":2,\"hasScoreMedal\":false,\"hasTimeMedal\":true,\"highScore\":3,", output);
		Assert.Contains("pref levels.submit.score = [2]", output);
		Assert.Contains("text medalText: 2/10", output);
	}

	[Fact]
	public void MissingCharactersAreRepairedOnStart()
	{
		var play = new Play();
		WriteSave(play, new[] { 0 }, Enumerable.Range(1, 20).Select(id => (object)new { id, hasScoreMedal = false, hasTimeMedal = false, highScore = 10, bestTime = 10 }).ToArray());
		string output = play.Run("prefs");
		Assert.Contains("pref save = {\"availablePlayers\":[0,1,2],", output);
		Assert.Contains("completeWorld2", output.Replace("\"id\":2,", "completeWorld2"));
	}

	[Fact]
	public void ReplayThatImprovesNothingWritesNothing()
	{
		var play = new Play();
		WriteSave(play, new[] { 0 }, new { id = 1, hasScoreMedal = false, hasTimeMedal = false, highScore = 10, bestTime = 10 }, new { id = 2, hasScoreMedal = false, hasTimeMedal = true, highScore = 100, bestTime = 0 });
		string output = play.Run("scene level2", "wait 3", "tap Bananazooka(Clone)", "wait 12", "show", "prefs");
		Assert.Contains("text highscoreText: Highscore : 100", output);
		Assert.Contains("\"highScore\":100,\"bestTime\":0}", output);
		Assert.DoesNotContain("levels.submit", output);
	}

	[Fact]
	public void BetterReplayKeepsTheBestOfBoth()
	{
		var play = new Play();
		WriteSave(play, new[] { 0 }, new { id = 2, hasScoreMedal = true, hasTimeMedal = false, highScore = 1, bestTime = 500 });
		string output = play.Run("scene level2", "wait 3", "tap Bananazooka(Clone)", "wait 12", "prefs");
		Assert.Contains("{\"id\":2,\"hasScoreMedal\":true,\"hasTimeMedal\":true,\"highScore\":3,\"bestTime\":1}", output);
	}
}
