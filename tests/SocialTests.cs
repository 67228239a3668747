using System;
using Xunit;

public class SocialTests
{
	private static readonly string[] clearLevel2 = { "scene level2", "wait 3", "tap Bananazooka(Clone)", "wait 12" };

	[Fact]
	public void ClearedLevelScoreThenTimeReachTheirBoardsOnAndroid()
	{
		var play = new Play();
		play.env["UNITY_PLATFORM"] = "Android";
		string output = play.Run(clearLevel2);
		int score = output.IndexOf("[Social] score 3 to LEADERBOARD_ID_SCORE_2", StringComparison.Ordinal);
		int time = output.IndexOf("[Social] score 1 to LEADERBOARD_ID_TIME_2", StringComparison.Ordinal);
		Assert.True(score >= 0 && time > score);
	}

	[Fact]
	public void ReportsQueuedOnAComputerGoOutOnTheNextPhoneRun()
	{
		var play = new Play();
		string computer = play.Run(clearLevel2);
		Assert.DoesNotContain("[Social] score", computer);
		play.env["UNITY_PLATFORM"] = "IPhonePlayer";
		string phone = play.Run("wait 2", "prefs");
		Assert.Contains("[Social] score 3 to score.2", phone);
		Assert.Contains("[Social] score 1 to time.2", phone);
	}

	[Fact]
	public void AndroidBoardNames()
	{
		Assert.Equal("LEADERBOARD_ID_SCORE_0", Leaderboards.GetByName("score.0"));
		Assert.Equal("LEADERBOARD_ID_TIME_40", Leaderboards.GetByName("time.40"));
		Assert.Throws<InvalidOperationException>(() => Leaderboards.GetByName("score.41"));
	}
}

public class RankTests
{
	[Fact]
	public void EndlessPanelShowsTheRanksOnceSignedIn()
	{
		Play play = EndlessTests.Open(5000, 5, "[0]");
		play.env["UNITY_PLATFORM"] = "Android";
		string output = play.Run("scene LevelSelect", "wait 1", "show");
		Assert.Contains("[Social] score 5000 to LEADERBOARD_ID_SCORE_0", output);
		Assert.Contains("text rank: #3", output);
		Assert.Contains("text friendsRank: #2 (#1: Ana)", output);
	}
}
