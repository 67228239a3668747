/*
 * Starts loading the named scene, and plays the button sound only if the loading screen accepts
 * the request.
 */
using UnityEngine;

public class LevelSelect : MonoBehaviour {

	public void LoadLevel(string levelName) {
		if (LoadingScreen.instance.Load(levelName)) {
			FMODUtils.Play(Sounds.uiBtnLevel, transform: transform);
		}
	}
}
