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
}
