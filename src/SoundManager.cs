/*
 * Lazily created, scene-persistent holder for FMOD mix snapshots. The instance getter instantiates
 * a SoundManager prefab from Resources on first access. Start turns each assigned snapshot asset
 * into an event instance. Each Set...Mix method starts its snapshot on true or stops it with
 * fade-out on false if it is playing, and unassigned snapshots leave their setter doing nothing.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	public FMODAsset uisMixSnapshot = null;
	public FMODAsset lastPuncMixSnapshot = null;
	public FMODAsset pauseMixSnapshot = null;
	public FMODAsset powerNinjaSnapshot = null;
	public FMODAsset powerPaintballSnapshot = null;
	public FMODAsset powerLoveSnapshot = null;

	FMOD.Studio.EventInstance uisMix;
	FMOD.Studio.EventInstance lastPunchMix;
	FMOD.Studio.EventInstance powerNinjaMix;
	FMOD.Studio.EventInstance powerPaintballMix;
	FMOD.Studio.EventInstance powerLoveMix;

	private static SoundManager _instance;

	public static SoundManager instance
	{
		get
		{
            // Unity's overloaded null check also matches a destroyed instance, so a fresh prefab
            // copy is made after the old one is gone.
            if (_instance == null)
            {
                // A prefab must exist at Resources/Prefabs/SoundManager with a SoundManager
                // component on its root, or this getter fails.
                var prefab = Resources.Load("Prefabs/SoundManager");
                var instance = Instantiate(prefab) as GameObject;
                // Drops the (Clone) suffix Unity adds to instantiated objects.
                instance.name = prefab.name;
                _instance = instance.GetComponent<SoundManager>();
		    }

		    return _instance;
		}
	}

	void Start() {
		// Event instances are created here rather than in the getter, so a Set...Mix call made
		// before Start runs finds them null and is ignored.
		DontDestroyOnLoad(gameObject);
		if(lastPuncMixSnapshot != null) {
			lastPunchMix = FMOD_StudioSystem.instance.GetEvent(lastPuncMixSnapshot);
		}
		if(uisMixSnapshot != null) {
			uisMix = FMOD_StudioSystem.instance.GetEvent(uisMixSnapshot);
		}
		if(powerNinjaSnapshot != null) {
			powerNinjaMix = FMOD_StudioSystem.instance.GetEvent(powerNinjaSnapshot);
		}
		if(powerPaintballSnapshot != null) {
			powerPaintballMix = FMOD_StudioSystem.instance.GetEvent(powerPaintballSnapshot);
		}
		if(powerLoveSnapshot != null) {
			powerLoveMix = FMOD_StudioSystem.instance.GetEvent(powerLoveSnapshot);
		}
	}

	public static bool IsPlaying(FMOD.Studio.EventInstance fmodEvent)
	{
		if (fmodEvent == null || !fmodEvent.isValid())
		{
			return false;
		}
		
		FMOD.Studio.PLAYBACK_STATE state;
		fmodEvent.getPlaybackState(out state);
		// STARTING and SUSTAINING count as playing, so a snapshot still starting up is stopped
		// too.
		return state == FMOD.Studio.PLAYBACK_STATE.PLAYING || state == FMOD.Studio.PLAYBACK_STATE.STARTING || state == FMOD.Studio.PLAYBACK_STATE.SUSTAINING;
	}



	public void SetUiMix(bool ui) {
		if(uisMix == null) {
			return;
		}
		if(ui) {
			// Only stopping is guarded by IsPlaying; start is called whatever the current playback
			// state.
			uisMix.start();
		} else if (IsPlaying(uisMix)) {
			// ALLOWFADEOUT lets the snapshot release over its fade instead of cutting the mix at
			// once.
			uisMix.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
				}
	}
	
	public void SetLastPunchMix(bool lastPunch) {
		if(lastPunchMix == null) {
			return;
		}

		if(lastPunch) {
			lastPunchMix.start();
		} else if (IsPlaying(lastPunchMix)) {
			lastPunchMix.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}
	}
	
	public void SetPowerNinjaMix(bool power) {
		if(powerNinjaMix == null) {
			return;
		}
		if(power) {
			powerNinjaMix.start();
		} else if (IsPlaying(powerNinjaMix)) {
			powerNinjaMix.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}
	}

	public void SetPowerPaintballMix(bool power) {
		if(powerPaintballMix == null) {
			return;
		}
		if(power) {
			powerPaintballMix.start();
		} else if (IsPlaying(powerPaintballMix)) {
			powerPaintballMix.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}
	}

	public void SetPowerLoveMix(bool power) {
		if(powerLoveMix == null) {
			return;
		}
		if(power) {
			powerLoveMix.start();
		} else if (IsPlaying(powerLoveMix)) {
			powerLoveMix.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		}
	}
}
