/*
 * Checks each character's power in level 8. Each test seeds a save with all four characters open
 * and the character under test preferred, presses the power key or touches, then reads mob
 * positions and texts from the shows.
 */
using Xunit;

public class PowerTests
{
	/// <summary>A save with every character, the given one preferred.</summary>
	private static Play As(int character)
	{
		// The level list is empty: only the characters and the preference matter here.
		return new Play().With(new { save = Play.Save(new[] { 0, 1, 2, 3 }, new object[0]), PreferredPlayer = character });
	}

	[Fact]
	public void FullGaugeShockwavePushesTheNearMob()
	{
		// Level 8 starts with one bunker 30 units away; an early press does nothing.
		string output = As(0).Run("scene level8", "wait 3", "key Space", "wait 11", "show", "key Space", "wait 0.1", "show");
		Assert.Contains("mob Bananabunker(Clone) 30.0 -17.5", output);
		// The second press, after the gauge has filled, moves the bunker from 30.0 to 54.6.
		Assert.Contains("mob Bananabunker(Clone) 54.6", output);
	}

	[Fact]
	public void PaintballPushesTheNearMobAway()
	{
		string output = As(1).Run("scene level8", "wait 14", "key Space", "wait 1", "show");
		Assert.Contains("mob Bananabunker(Clone) 93.5 -17.5", output);
	}

	[Fact]
	public void NinjaExplodesTheVisibleMobsInSlowMotion()
	{
		string output = As(2).Run("scene level8", "wait 14", "key Space", "wait 0.5", "show", "wait 5", "show");
		Assert.Contains("mob Bananabunker(Clone) 30.0 -17.5", output);
		// The shown bunker at 30.0 is taken half a second after the press.
		Assert.Contains("text current: 3", output);
	}

	[Fact]
	public void TwoFingersFireThePowerOnAPhone()
	{
		Play play = As(0);
		// UNITY_PLATFORM makes the example act as a phone, where the power comes from a two-finger
		// touch.
		play.env["UNITY_PLATFORM"] = "Android";
		string output = play.Run("scene level8", "wait 14", "touch 2", "wait 0.1", "show");
		Assert.Contains("mob Bananabunker(Clone) 54.6", output);
	}
}
