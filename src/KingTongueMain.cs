/*
 * One-time global setup, run on first use of the time scale or the first Start; it also plays menu
 * music and keeps a single persistent instance.
 */
using UnityEngine;

public class KingTongueMain : MonoBehaviour
{
	static private bool initialized = false;
	static public float defaultTimeScale { get; private set; }

	//time scale to allow pausing games
	static public float timeScale {
		get {
			Initialize();
            
			return Time.timeScale;
		}
		set {
			Initialize();
            
			Time.timeScale = Mathf.Clamp(value, 0.0f, 100.0f);
			// Physics step follows time scale: default 0.02 s at scale 1 becomes 0.01 s at scale
			// 0.5.
			Time.fixedDeltaTime = Time.timeScale * defaultFixedDeltaTime / defaultTimeScale;
		}
	}

	static public void ResetTimeScale()
	{
		Initialize();
		timeScale = defaultTimeScale;
	}

	static private bool Initialize()
	{
		if (initialized == true)
			return false;
		
		// Captured before anything changes them, since the timeScale setter divides by
		// defaultTimeScale.
		defaultFixedDeltaTime = Time.fixedDeltaTime;
		defaultTimeScale = Time.timeScale;

		Application.targetFrameRate = 60;
		
		// Save.Init precedes Haapi.Init, whose first Resume reads the game uid from Save.instance.
		Save.Init();

		Haapi.Init();

		// Runs once per install, iOS only; the stored key prevents repeats.
		if (!PlayerPrefs.HasKey("JailbreakTest") && Application.platform == RuntimePlatform.IPhonePlayer)
		{
			JailBrakeDetectBinding.InitJailBreakDetect();
			bool isCracked = JailBrakeDetectBinding.isDeviceCracked();
			PlayerPrefs.SetInt("JailbreakTest", isCracked ? 1 : 0);
			KPI.Jailbreak(isCracked);
		}

		Everyplay.SetDisableSingleCoreDevices(true);
		Everyplay.SetLowMemoryDevice(SystemInfo.systemMemorySize <= 512);

		initialized = true;

		return true;
	}

	static FMOD.Studio.EventInstance menuMusic;
	static int instanceCount = 0;
	static float defaultFixedDeltaTime;

	void Start()
	{
		Initialize();

		// menuMusic is static, so music starts once per run until StopMusic clears it.
		if(menuMusic == null)
		{
			if(Application.loadedLevelName.Equals("Main"))
				menuMusic = FMODUtils.Play(Sounds.musicMenu);
			else
				menuMusic = FMODUtils.Play(Sounds.musicMenu, false, "menu", 1.0f);
		}

		// The first instance persists across scenes; later ones destroy themselves.
		if (instanceCount == 0) {
			instanceCount = 1;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	static public void StopMusic()
	{
		if(menuMusic != null)
		{
			menuMusic.stop( FMOD.Studio.STOP_MODE.ALLOWFADEOUT );
			menuMusic.release();
			menuMusic = null;
		}
	}
}
