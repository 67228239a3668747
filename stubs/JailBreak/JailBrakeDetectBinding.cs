// Stand-in for the jailbreak device-check plug-in: the device is never cracked.
public static class JailBrakeDetectBinding
{
	public static int checks { get; private set; }
	public static void InitJailBreakDetect() { checks++; System.Console.WriteLine("[JailBreak] device check"); }
	public static bool isDeviceCracked() => false;
}
