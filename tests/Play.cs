using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs the host example on a script in its own process, as `dotnet run --project example`
/// does, with its own prefs file, and returns what it printed.
/// </summary>
public class Play
{
	public readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
	public readonly Dictionary<string, string> env = new Dictionary<string, string>();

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
