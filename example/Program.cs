using System;
using System.IO;

/// <summary>
/// The host example: starts the analytics server stand-in, registers the game's scenes and prefabs,
/// then plays a script of commands (or loads Main, runs 3 s and prints the screen).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		using (var server = new HaapiServer())
		{
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HAAPI_BASE_URL")))
			{
				Environment.SetEnvironmentVariable("HAAPI_BASE_URL", server.BaseUrl);
			}
			Scenes.Register();
			string[] script = args.Length > 0 ? File.ReadAllLines(args[0]) : new[] { "wait 3", "show" };
			new Runner(Console.Out).Run(script);
		}
		return 0;
	}
}
