/*
 * Clears a level and checks the victory screen: medal count, reward panels and the next button.
 * The taps close the panels one by one, and the buttons must stay disabled until they are closed.
 * The next button loads the next level.
 */
using System.Linq;
using Xunit;

public class VictoryTests
{
	[Fact]
	public void ClearedLevelShowsItsMedalsAndNextLoadsTheNextLevel()
	{
		string output = new Play().Run(Play.ClearLevel2("show", "click nextButton", "wait 2", "show"));
		// First clear and under 01:30: the completed and time medals.
		Assert.Contains("text medalText: 2/10", output);
		Assert.Contains("button nextButton: on", output);
		Assert.Contains("scene level3", output);
	}

	[Fact]
	public void TenthMedalShowsTheRewardAndLocksTheButtonsUntilItCloses()
	{
		// Nine medals: a tenth brings the reward.
		var levels = new[] { Play.Level(1, true, true), Play.Level(2, false, false, 2, 200), Play.Level(3, true, true), Play.Level(4, false, true) };
		Play play = new Play().With(new { save = Play.Save(new[] { 0 }, levels) });
		// Clicking next while the reward is open must be refused.
		string output = play.Run(Play.ClearLevel2("show", "click nextButton", "tap 100 100", "wait 1", "show", "tap 100 100", "wait 3", "show"));
		Assert.Contains("button nextButton is disabled", output);
		Assert.Contains("text text: New attack skin unlocked!", output);
		Assert.Contains("text highscoreText: Highscore : 3", output);
		Assert.Contains("text medalText: 10/20", output);
		// The last line printed before the final retry button must show next enabled again once
		// the panels are closed.
		Assert.EndsWith("button nextButton: on", output.Substring(0, output.LastIndexOf("button retryButton")).Trim());
	}

	[Fact]
	public void FirstClearOfTheTenthLevelOpensTheNextWorldAndItsCharacter()
	{
		// Nine cleared levels with character 0 only, so the first clear of level 10 ends world 1.
		Play play = new Play().With(new { save = Play.Save(new[] { 0 }, Enumerable.Range(1, 9).Select(id => Play.Level(id))) });
		// Each tap closes one reward panel; the waits let the next one appear.
		string output = play.Run("scene level10", "wait 3", "tap Bananazooka(Clone)", "wait 20", "tap 100 100", "wait 1", "show", "tap 100 100", "wait 4",
			"tap 100 100", "wait 1", "show", "tap 100 100", "wait 4", "click nextButton", "wait 2", "show", "prefs");
		Assert.Contains("text text: New attack skin unlocked!", output);
		Assert.Contains("text text: World complete!\nNew character unlocked!", output);
		Assert.Contains("scene level11", output);
		// The newly opened character 1 becomes the preferred one.
		Assert.Contains("pref PreferredPlayer = 1", output);
		Assert.Contains("pref save = {\"availablePlayers\":[0,1],", output);
	}
}
