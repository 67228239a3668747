// Stand-in for the jailbreak device-check plug-in: the device is never cracked.
public static class JailBrakeDetectBinding
{
	public static void InitJailBreakDetect() { System.Console.WriteLine("[JailBreak] device check"); }
	public static bool isDeviceCracked() => false;
}
