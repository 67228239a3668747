/*
 * Drives the level select scene through scripted runs of the example, each run on a prefs file
 * seeded by WithLevels with a save of completed levels. The tests then check the printed button
 * states, the scene that loads and the stored prefs. Every Play has its own prefs file, so no test
 * sees another's save.
 */
using System.Linq;
using Xunit;

public class LevelSelectTests
{
	/// <summary>A prefs file whose save has the first levels completed, each with the given medals.</summary>
	public static Play WithLevels(int count, int preferred = 0)
	{
		// Even ids get the score medal and multiples of 3 the time medal, so level 6 has both and
		// level 5 has neither; the high score is 100 times the id.
		var levels = Enumerable.Range(1, count).Select(id => Play.Level(id, id % 2 == 0, id % 3 == 0, 100 * id, 60));
		// One character opens per ten levels, capped at four: 12 levels give 1 + 12/10 = 2, so
		// [0,1]; 40 levels give 5, cut to [0,1,2,3].
		int[] characters = Enumerable.Range(0, 1 + count / 10).Take(4).ToArray();
		// The endless flag is set only from 40 completed levels on.
		return new Play().With(new { save = Play.Save(characters, levels, count >= 40), PreferredPlayer = preferred });
	}

	[Fact]
	public void TwelveLevelsOpenTwoWorldsAndTileThirteenStartsIt()
	{
		string output = WithLevels(12).Run("scene LevelSelect", "show", "click level13", "wait 2", "show");
		Assert.Contains("button level11: on", output);
		Assert.Contains("button level14: off", output);
		Assert.Contains("scene level13", output);
	}

	[Fact]
	public void LockedCharacterIsNeverPreferred()
	{
		// Characters 0 and 1 are open: 1 is saved, 2 (locked) is not.
		Play play = WithLevels(12);
		string output = play.Run("scene LevelSelect", "click nextKtButton", "click nextKtButton", "wait 1", "key Escape", "wait 2", "prefs");
		Assert.Contains("pref PreferredPlayer = 1", output);
	}

	[Fact]
	public void LockedTileDoesNotLoad()
	{
		// With no call to With, the prefs file is never written, so this run starts with no save
		// and only the first levels can be open.
		string output = new Play().Run("scene LevelSelect", "click level5", "wait 2", "show");
		Assert.Contains("button level5 is disabled", output);
		Assert.DoesNotContain("scene level5", output);
	}

	[Fact]
	public void WorldButtonsScrollToOpenWorldsOnly()
	{
		string output = WithLevels(12).Run("scene LevelSelect", "click button1", "wait 1", "show", "click button3", "wait 1", "show");
		// Each show prints the scene line, so the first show's lines land in shows[1] and the
		// second's in shows[2].
		string[] shows = output.Split("scene LevelSelect");
		Assert.Contains("button level1: on", shows[1]);
		Assert.DoesNotContain("button level11:", shows[1]);
		// button3 is past the two open worlds, so the view must stay where button1 left it.
		Assert.Contains("button level1: on", shows[2]);
	}
}
