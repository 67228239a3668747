using System.IO;
using Xunit;

public class EnemyTests
{
	[Fact]
	public void WalkingMobShotEndsTheRoundWithOwnerTypeOne()
	{
		// Level 9 starts with a Bananazooka; its ParableFire reaches the idle player.
		var play = new Play();
		play.env["UNITY_SEED"] = "3";
		play.Run("scene level9", "wait 40");
		Assert.Matches("killer_banana_type_id\\W+1\\b", File.ReadAllText(play.prefs));
	}

	[Theory]
	[InlineData(3, "7", 2, "")]             // Bananacopter: homing missile
	[InlineData(4, "7", 8, "")]             // Bananaballon: mine dropped from above
	[InlineData(6, "7", 3, "")]             // Banazai: the kamikaze dive
	[InlineData(11, "7", 9, "")]            // BananaDino: two ParableFire shots
	[InlineData(8, "7", 6, "Bananabunker")] // Bananabunker: touched while closed on the hook
	public void EachEnemyEndsTheRoundWithItsType(int level, string seed, int type, string hook)
	{
		var play = new Play();
		play.env["UNITY_SEED"] = seed;
		string output = hook.Length == 0 ? play.Run("scene level" + level, "wait 40") : play.Run("scene level" + level, "wait 4", "tap " + hook + "(Clone)", "wait 6");
		Assert.Matches("killer_banana_type_id\\W+" + type + "\\b", File.ReadAllText(play.prefs));
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void TappingAnAppearingMobIsHarmless()
	{
		string output = new Play().Run("scene level2", "wait 3", "tap Bananazooka(Clone)", "wait 0.5", "show");
		Assert.Contains("mob Bananazooka(Clone)", output);
		Assert.DoesNotContain("Exception", output);
	}
}
