using Xunit;

public class LevelTests
{
	[Fact]
	public void HookedMobIsKilledAndTheVictoryScreenShows()
	{
		string output = new Play().Run(Play.ClearLevel2("show"));
		Assert.Contains("text levelText: Level 1 - 2", output);
		Assert.Contains("text scoreText: 3", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void EarlyTapDuringTheIntroDoesNothing()
	{
		// The same tap once the intro is over hooks the floor and moves the player.
		string output = new Play().Run("scene level2", "wait 2", "tap 10 10", "wait 0.5", "show");
		Assert.Contains("player 0.0 -18.0", output);
	}

	[Fact]
	public void ComboOfUnderTenPointsEndsInOneBanana()
	{
		// Level 9 opens with one zooka worth 3 points; its combo ends in the second wave.
		string output = new Play().Run("scene level9", "wait 3", "tap Bananazooka(Clone)", "wait 18", "show");
		Assert.Contains("text total: 3", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void MobsAppearAtPortalsOfTheirKind()
	{
		// Level 3 is a copter (flying), then balloons (flying), then a pichon; level 9 a zooka.
		string flying = new Play().Run("scene level3", "wait 3.05", "show");
		Assert.Matches("mob Bananacopter\\(Clone\\) -?\\d+\\.\\d (0\\.0|45\\.0)", flying);
		string ground = new Play().Run("scene level9", "wait 3.05", "show");
		Assert.Matches("mob Bananazooka\\(Clone\\) -?\\d+\\.\\d -14\\.0", ground);
	}
}
