// Stand-in for the Everyplay video-recording plug-in: it keeps the recording state and metadata
// and prints what it is told; nothing is recorded.
using System;
using System.Collections.Generic;

public static class Everyplay
{
	public static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();
	static bool recording;
	public static bool IsSupported() => true;
	public static bool IsRecordingSupported() => true;
	public static bool IsRecording() => recording;
	public static void StartRecording() { recording = true; Console.WriteLine("[Everyplay] recording started"); }
	public static void StopRecording() { recording = false; Console.WriteLine("[Everyplay] recording stopped"); }
	public static void Show() { Console.WriteLine("[Everyplay] video view"); }
	public static void ShowSharingModal() { Console.WriteLine("[Everyplay] sharing view, score " + (metadata.TryGetValue("score", out var s) ? s : 0)); }
	public static void SetMetadata(string key, object value) { metadata[key] = value; }
	public static void SetDisableSingleCoreDevices(bool value) { }
	public static void SetLowMemoryDevice(bool value) { }
}
