/*
 * Covers side features through Play scripts. These are the credits profile link and Escape back to
 * the main scene, ad pacing over repeated failed rounds, and the record button's start and stop
 * count. The last is a jailbreak check that prints on the first iOS run and not on a second run of
 * the same Play.
 */
using System.Text.RegularExpressions;
using Xunit;

public class ExtrasTests
{
	[Fact]
	public void CreditsProfileButtonOpensItsLinkAndEscapeGoesHome()
	{
		string output = new Play().Run("click creditsButton", "wait 2", "click lyButton", "key Escape", "wait 2", "show");
		Assert.Contains("OpenURL https://twitter.com/credits_member_two", output);
		Assert.Contains("scene Main", output);
	}

	[Fact]
	public void AdsWaitForTheirIntervalAfterATrigger()
	{
		// The copter ends a round about every 11 s: no ad in the first minute, one later as
		// each failure brings the next ad 10 s sooner.
		string output = new Play().Run("scene level3", "wait 60", "show", "wait 100", "show");
		// This is the output printed before the first mention of scene level3.
		string first = output.Substring(0, output.IndexOf("scene level3"));
		Assert.DoesNotContain("[Ads] ad shown", first);
		Assert.Single(Regex.Matches(output, "\\[Ads\\] ad shown"));
	}

	[Fact]
	public void RecordButtonRecordsAndTheLevelEndStopsIt()
	{
		string output = new Play().Run("scene level2", "wait 3", "click EveryplayButton", "click EveryplayButton", "click EveryplayButton", "tap Bananazooka(Clone)", "wait 12");
		Assert.Contains("[Everyplay] sharing view, score 0", output);
		// The three clicks start, stop and restart recording, and the level's end gives the second
		// stop.
		Assert.Equal(2, Regex.Matches(output, "recording stopped").Count);
	}

	[Fact]
	public void JailbreakCheckRunsOnceOnIos()
	{
		var play = new Play();
		play.env["UNITY_PLATFORM"] = "IPhonePlayer";
		string first = play.Run("wait 1");
		// The second run reuses this Play and therefore its prefs, where the first run's check is
		// remembered.
		string second = play.Run("wait 1");
		Assert.Contains("[JailBreak] device check", first);
		Assert.DoesNotContain("[JailBreak] device check", second);
	}
}
