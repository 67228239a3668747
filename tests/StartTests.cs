/*
 * A first run with no prefs opens Main, enables Play and writes a save holding only character 0.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void MainStartsAndMakesTheSave()
	{
		string output = new Play().Run("wait 1", "show", "prefs");
		Assert.Contains("scene Main", output);
		Assert.Contains("button playButton: on", output);
		Assert.Contains("pref save = {\"availablePlayers\":[0]", output);
		Assert.DoesNotContain("Exception", output);
	}
}
