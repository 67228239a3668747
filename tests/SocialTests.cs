/*
 * Checks leaderboard reports. On Android a clear reports at once, while a computer run only queues
 * the report, which a later phone run on the same prefs file sends. RankTests gives the boards
 * through the LEADERBOARDS variable.
 */
using System;
using System.IO;
using Xunit;

public class SocialTests
{
	[Fact]
	public void ClearedLevelScoreThenTimeReachTheirBoardsOnAndroid()
	{
		var play = new Play();
		play.env["UNITY_PLATFORM"] = "Android";
		string output = play.Run(Play.ClearLevel2());
		int score = output.IndexOf("[Social] score 3 to LEADERBOARD_ID_SCORE_2", StringComparison.Ordinal);
		int time = output.IndexOf("[Social] score 1 to LEADERBOARD_ID_TIME_2", StringComparison.Ordinal);
		// IndexOf gives -1 when a line is missing, so this needs the score line present and the
		// time line after it.
		Assert.True(score >= 0 && time > score);
	}

	[Fact]
	public void ReportsQueuedOnAComputerGoOutOnTheNextPhoneRun()
	{
		var play = new Play();
		string computer = play.Run(Play.ClearLevel2());
		Assert.DoesNotContain("[Social] score", computer);
		play.env["UNITY_PLATFORM"] = "IPhonePlayer";
		string phone = play.Run("wait 2", "prefs");
		// On iPhone the board names print as score.2 and time.2.
		Assert.Contains("[Social] score 3 to score.2", phone);
		Assert.Contains("[Social] score 1 to time.2", phone);
	}
}

public class RankTests
{
	[Fact]
	public void EndlessPanelShowsTheRanksOnceSignedIn()
	{
		Play play = EndlessTests.Open(5000, 5, "[0]");
		play.env["UNITY_PLATFORM"] = "Android";
		// The other players: friends friend1 (Ana) and friend2 (Bo), and a stranger ahead of all.
		play.env["LEADERBOARDS"] = play.prefs + ".boards";
		// The file maps a board to player scores. With 5000 the player is third behind 250000 and
		// 90000, and second among the friends' 90000 and 1000.
		File.WriteAllText(play.prefs + ".boards", "{\"LEADERBOARD_ID_SCORE_0\": {\"friend1\": 90000, \"friend2\": 1000, \"stranger\": 250000}}");
		string output = play.Run("scene LevelSelect", "wait 1", "show");
		Assert.Contains("[Social] score 5000 to LEADERBOARD_ID_SCORE_0", output);
		Assert.Contains("text rank: #3", output);
		Assert.Contains("text friendsRank: #2 (#1: Ana)", output);
	}
}
