/*
 * Keeps an FMOD event at its object's position while playing and removes itself when the event
 * stops; its destruction stops the event with fade-out and releases it.
 */
using UnityEngine;

public class FMODOneShotEventEmitter : MonoBehaviour {
	public FMOD.Studio.EventInstance evt;

	void Start() {
		evt.start();
		evt.set3DAttributes(FMOD.Studio.UnityUtil.to3DAttributes(transform.position));
	}

	void Update() {
		FMOD.Studio.PLAYBACK_STATE playbackState;
		evt.getPlaybackState(out playbackState);
		if(playbackState == FMOD.Studio.PLAYBACK_STATE.STOPPED) {
			Destroy(this);
		} else {
			evt.set3DAttributes(FMOD.Studio.UnityUtil.to3DAttributes(transform.position));
		}
	}

	void OnDestroy() {
		evt.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		evt.release();
	}
}
