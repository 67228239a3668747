using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

/// <summary>
/// Runs the host example on a script in its own process, as `dotnet run --project example`
/// does, with its own prefs file, and returns what it printed.
/// </summary>
public class Play
{
	public readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
	public readonly Dictionary<string, string> env = new Dictionary<string, string>();

	/// <summary>Starts the prefs file with these keys and values.</summary>
	public Play With(object prefs)
	{
		File.WriteAllText(this.prefs, JsonConvert.SerializeObject(prefs));
		return this;
	}

	/// <summary>A completed level of a save.</summary>
	public static object Level(int id, bool scoreMedal = false, bool timeMedal = false, int highScore = 10, int bestTime = 10)
	{
		return new { id, hasScoreMedal = scoreMedal, hasTimeMedal = timeMedal, highScore, bestTime };
	}

	/// <summary>A save as the game writes it under the key save.</summary>
	public static string Save(int[] characters, IEnumerable<object> levels, bool endless = false, int highscore = 0, int wave = 0)
	{
		return JsonConvert.SerializeObject(new { availablePlayers = characters, levels, isInfiniteLevelAvailable = endless, infiniteLevelPlayed = wave > 0, infiniteLevelHighScore = highscore, infiniteLevelHighestWave = wave });
	}

	/// <summary>Clears level 2: hooks its one zooka and waits for the victory screen; then the more commands.</summary>
	public static string[] ClearLevel2(params string[] more)
	{
		return new[] { "scene level2", "wait 3", "tap Bananazooka(Clone)", "wait 12" }.Concat(more).ToArray();
	}

	public string Run(params string[] script)
	{
		string file = Path.GetTempFileName();
		File.WriteAllLines(file, script);
		var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\" \"" + file + "\"")
		{
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false
		};
		info.Environment["PLAYERPREFS"] = prefs;
		info.Environment["UNITY_SEED"] = "7";
		info.Environment.Remove("HAAPI_BASE_URL");
		foreach (var pair in env)
		{
			info.Environment[pair.Key] = pair.Value;
		}
		using (var process = Process.Start(info))
		{
			var error = process.StandardError.ReadToEndAsync();
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			File.Delete(file);
			return output + error.Result;
		}
	}
}
