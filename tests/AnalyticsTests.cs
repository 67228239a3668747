using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xunit;

public class AnalyticsTests
{
	[Fact]
	public void LevelEventsReachTheServerWhenTheVictoryScreenEnds()
	{
		string output = new Play().Run(Play.ClearLevel2());
		Assert.Contains("[HaapiServer] create ghost", output);
		Assert.Contains("[HaapiServer] event 3 {\"level_id\":2,\"character_id\":0}", output);
		Assert.Contains("[HaapiServer] event 6 {\"level_id\":2,", output);
		// Slung fast into the zooka, the player rolls as a ball: a sonic kill.
		Assert.Contains("[HaapiServer] event 11 {\"character_id\":0,\"banana_type_id\":1,\"banana_death_type\":1,", output);
	}

	[Fact]
	public void EventsWaitInThePrefsWhileTheServerIsDownAndGoOutLater()
	{
		var play = new Play();
		// The test expects this base URL to fail, which makes the game report itself offline.
		play.env["HAAPI_BASE_URL"] = "http://127.0.0.1:9/json/v2/";
		string offline = play.Run("click levelButton", "wait 3");
		Assert.Contains("seems to be offline", offline);
		// The prefs file still holds a queued event whose evt is 1, shown by the word boundary
		// after the 1.
		Assert.Matches("evt\\W+1\\b", File.ReadAllText(play.prefs));
		play.env.Remove("HAAPI_BASE_URL");
		// Removing the override lets this second run on the same Play reach the server with the
		// queue that the first run left in the prefs.
		string online = play.Run("wait 3");
		Assert.Contains("[HaapiServer] event 1 {}", online);
		Assert.DoesNotMatch("evt\\W+1\\b", File.ReadAllText(play.prefs));
	}

	[Fact]
	public void EventsGoInBatchesOfTwoHundred()
	{
		// One stored session carries 250 copies of event 11, each numbered in its data. At 200 per
		// batch they go out as 200 and then 50.
		var kpis = Enumerable.Range(0, 250).Select(i => new { evt = 11, data = "\"n\":" + i, date = "2026-12-01T10:00:00+00:00" });
		var sessions = new[] { new { newSignOn = true, accountSessionId = (string)null, gameSessionId = (string)null, kpis, date = "2026-12-01T10:00:00+00:00" } };
		Play play = new Play().With(new { sessions = JsonConvert.SerializeObject(sessions) });
		string output = play.Run("wait 2");
		Assert.Contains("[Haapi] Sending 200 event(s)", output);
		Assert.Contains("[Haapi] Sending 50 event(s)", output);
		Assert.Equal(250, Regex.Matches(output, "\\[HaapiServer\\] event 11 ").Count);
	}
}
