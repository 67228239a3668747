/*
 * Walks level 1's tutorial lessons through one scripted run and reads each show in turn. It also
 * checks that a tap made outside the target leaves the first lesson waiting.
 */
using Xunit;

public class TutorialTests
{
	[Fact]
	public void ThreeLessonsThenNormalPlayFromTheThirdWave()
	{
		string output = new Play().Run("click playButton", "wait 3", "wait 4", "show", "click target", "wait 5", "show", "tap 10 10", "wait 9", "show",
			"click target", "wait 12", "show", "key Space", "wait 8", "show");
		// Five shows each print the scene line, which gives six parts; shows[0] is the text before
		// the first show.
		string[] shows = output.Split("scene level1");
		Assert.Equal(6, shows.Length);
		Assert.Contains("button target: on", shows[1]);
		Assert.Contains("text release: Tap to let go", shows[2]);
		Assert.Contains("button target: on", shows[3]);
		Assert.Contains("text power: Use your power", shows[4]);
		Assert.Contains("text text: 00:0", shows[5]);
		Assert.DoesNotContain("text power:", shows[5]);
	}

	[Fact]
	public void MissedTapLeavesTheFirstLessonWaiting()
	{
		string output = new Play().Run("scene level1", "wait 4", "tap 10 10", "wait 3", "show");
		Assert.Contains("button target: on", output);
		// The missed tap must not move the player from its start.
		Assert.Contains("player 0.0 -18.0", output);
	}
}
