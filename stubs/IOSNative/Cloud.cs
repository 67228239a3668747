// The cloud store behind the iCloud and saved-games stand-ins: it keeps what it is given in the JSON
// file that CLOUD_SAVE names ({"save": "...", "gameUid": "..."}), so a run can start with another
// device's save and a later run receives what this one pushed; in memory when it is unset. Each
// push is printed.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public static class CloudStore
{
	static Dictionary<string, string> values;
	static string path => Environment.GetEnvironmentVariable("CLOUD_SAVE");
	public static Dictionary<string, string> Values
	{
		get
		{
			if (values != null) return values;
			values = !string.IsNullOrEmpty(path) && File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
			return values;
		}
	}
	public static string Get(string key) => Values.TryGetValue(key, out var v) ? v : null;
	public static void Set(string key, string value)
	{
		Values[key] = value;
		if (!string.IsNullOrEmpty(path)) File.WriteAllText(path, JsonConvert.SerializeObject(Values));
		Console.WriteLine("[Cloud] " + key + " = " + value);
	}
}
