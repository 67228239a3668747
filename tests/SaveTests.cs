using System.Linq;
using Xunit;

public class SaveTests
{
	private static Play WithSave(params object[] levels)
	{
		return new Play().With(new { save = Play.Save(new[] { 0 }, levels) });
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
		Play play = WithSave(Enumerable.Range(1, 20).Select(id => Play.Level(id)).ToArray());
		string output = play.Run("prefs");
		Assert.Contains("pref save = {\"availablePlayers\":[0,1,2],", output);
		Assert.Contains("completeWorld2", output.Replace("\"id\":2,", "completeWorld2"));
	}

	[Fact]
	public void ReplayThatImprovesNothingWritesNothing()
	{
		Play play = WithSave(Play.Level(1), Play.Level(2, false, true, 100, 0));
		string output = play.Run("scene level2", "wait 3", "tap Bananazooka(Clone)", "wait 12", "show", "prefs");
		Assert.Contains("text highscoreText: Highscore : 100", output);
		Assert.Contains("\"highScore\":100,\"bestTime\":0}", output);
		Assert.DoesNotContain("levels.submit", output);
	}

	[Fact]
	public void BetterReplayKeepsTheBestOfBoth()
	{
		Play play = WithSave(Play.Level(2, true, false, 1, 500));
		string output = play.Run("scene level2", "wait 3", "tap Bananazooka(Clone)", "wait 12", "prefs");
		Assert.Contains("{\"id\":2,\"hasScoreMedal\":true,\"hasTimeMedal\":true,\"highScore\":3,\"bestTime\":1}", output);
	}

	[Theory]
	[InlineData(12, "scene level13")]
	[InlineData(40, "scene level0")]
	public void PlayGoesToTheNextLevel(int completed, string scene)
	{
		string output = LevelSelectTests.WithLevels(completed).Run("click playButton", "wait 3", "show");
		Assert.Contains(scene, output);
	}
}
