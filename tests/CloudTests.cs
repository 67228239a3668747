/*
 * Checks cloud save syncing on iOS and Android. Each run starts from a local save of levels 1 to 3
 * under game id localuid01 and a cloud JSON file that CLOUD_SAVE points to. A cloud save with more
 * levels is merged with the local one and the union is pushed back, the game id switches to the
 * cloud's, and the old ghost is deleted. An empty cloud receives the local save and id.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Xunit;

public class CloudTests
{
	/// <summary>Levels 1 to count; level 2 with the given score, level 3 with or without its time medal.</summary>
	private static string SaveJson(int[] characters, int count, int level2Score, bool level3TimeMedal)
	{
		// For example, SaveJson(new[] { 0 }, 3, 10, true) gives levels 1, 2 and 3. Level 2 has
		// score 10, the others 5, and only level 3 has its time medal.
		return Play.Save(characters, Enumerable.Range(1, count).Select(id => Play.Level(id, false, id == 3 && level3TimeMedal, id == 2 ? level2Score : 5, 50)));
	}

	private static Play OnPhone(string platform, object cloud)
	{
		Play play = new Play().With(new { save = SaveJson(new[] { 0 }, 3, 10, true), gameUid = "localuid01" });
		play.env["UNITY_PLATFORM"] = platform;
		string cloudFile = play.prefs + ".cloud";
		File.WriteAllText(cloudFile, JsonConvert.SerializeObject(cloud));
		play.env["CLOUD_SAVE"] = cloudFile;
		return play;
	}

	[Theory]
	[InlineData("IPhonePlayer")]
	[InlineData("Android")]
	public void CloudSaveWithMoreLevelsIsMergedAndTheUnionPushed(string platform)
	{
		// The cloud holds characters 0 and 1, twelve levels, a level 2 score of 500 and no time
		// medal on level 3. The merge is expected to keep the cloud's score and characters while
		// the local time medal survives.
		string output = OnPhone(platform, new { save = SaveJson(new[] { 0, 1 }, 12, 500, false), gameUid = "clouduid02" }).Run("wait 3", "prefs");
		string local = output.Split('\n').First(line => line.StartsWith("pref save = "));
		Assert.Contains("\"availablePlayers\":[0,1]", local);
		Assert.Contains("{\"id\":2,\"hasScoreMedal\":false,\"hasTimeMedal\":false,\"highScore\":500,", local);
		Assert.Contains("{\"id\":12,", local);
		// The local save had the time medal of level 3 more: the union goes back up.
		Assert.Contains("[Cloud] save = " + local.Substring("pref save = ".Length), output);
		Assert.Contains("pref gameUid = clouduid02", output);
		Assert.Contains("[HaapiServer] delete ghost localuid01 replaced by clouduid02", output);
	}

	[Fact]
	public void EmptyCloudGetsTheLocalSaveAndId()
	{
		// A cloud with no save and gameUid "(null)" is treated as empty, so the local save and id
		// go up to it.
		string output = OnPhone("IPhonePlayer", new { gameUid = "(null)" }).Run("wait 3", "prefs");
		Assert.Contains("[Cloud] save = {\"availablePlayers\":[0],", output);
		Assert.Contains("[Cloud] gameUid = localuid01", output);
		Assert.Contains("pref gameUid = localuid01", output);
	}
}
