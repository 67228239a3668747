using System.IO;
using Xunit;

public class EnemyTests
{
	[Theory]
	[InlineData(9, "3", 1, "")]             // Bananazooka: its ParableFire reaches the idle player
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
	public void WalkingMobTurnsWhenAWallStopsIt()
	{
		// With this seed the zooka walks right into the wall, then back within the same walk.
		var play = new Play();
		play.env["UNITY_SEED"] = "5";
		string output = play.Run("scene level9", "wait 7.75", "show", "wait 1.25", "show");
		Assert.Contains("mob Bananazooka(Clone) 93.5 -17.5", output);
		Assert.Contains("mob Bananazooka(Clone) 68.7 -17.5", output);
	}
}
