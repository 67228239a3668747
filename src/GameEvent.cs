/// <summary>
/// The gameplay events KPI sends; Haapi sends each as its number, so every value is fixed.
/// </summary>
public enum GameEvent
{
	CLICK_LEVEL_MENU = 1,
	CLICK_START = 2,
	LEVEL_START = 3,
	WAVE_WIN = 4,
	LEVEL_FAIL = 5,
	LEVEL_WIN = 6,
	INFINITE_MODE_END = 7,
	POWER_FULL = 8,
	POWER_USAGE = 9,
	COMBO_MAX_WAS_REACHED = 10,
	BANANA_KILL = 11,
	ATTITUDE_UNLOCK = 12,
	CHARACTER_UNLOCK = 13,
	ACHIEVEMENT_UNLOCK = 14,
	IOS_JAILBREAK = 15,
	DISPLAY_AD = 16
}
