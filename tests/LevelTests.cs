using Xunit;

public class LevelTests
{
	[Fact]
	public void HookedMobIsKilledAndTheLevelIsSaved()
	{
		string output = new Play().Run("scene level2", "wait 3", "tap Bananazooka(Clone)", "wait 10", "show", "prefs");
		Assert.Contains("text levelText: Level 1 - 2", output);
		Assert.Contains("\"levels\":[{\"id\":2,", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void EarlyTapDuringTheIntroDoesNothing()
	{
		string output = new Play().Run("scene level2", "tap Floor", "wait 0.5", "show");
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
