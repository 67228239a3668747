/*
 * Level intro. RunAnimation begins the black lines, shows the object, sets the level name, fires
 * Start and waits until StartWave marks it complete. StartShake shakes the camera. OnComplete
 * hides the intro, ends the black lines with sound and, outside the tutorial, destroys the object
 * and unloads unused assets.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StartAnimation : MonoBehaviour {

    public Text levelText;
    public float shakeDuration = 0.6f;
    public float shakeIntensity = 1f;
    public bool shakeSmooth;

    public static StartAnimation instance { get; private set; }
    
    private Animator animator;
    private bool complete;
    
    void Awake () {
        instance = this;
        // The Animator sits on a child and is cached before the object is deactivated.
        animator = GetComponentInChildren<Animator>();
        gameObject.SetActive(false);
	}
    
    public IEnumerator RunAnimation () {
        BlackLines.instance.Begin();

        gameObject.SetActive(true);
        animator.SetTrigger("Start");
        levelText.text = GameState.instance.GetLevelName();
        // Reset before waiting, so a repeat run waits for a new StartWave.
        complete = false;
        while(!complete) {
            yield return null;
        }
	}

    private void StartShake() {
        Camera2D.instance.Shake(shakeDuration, shakeIntensity, shakeSmooth);
    }

    private void StartWave() {
        complete = true;
    }

    void OnComplete() {
        gameObject.SetActive(false);
        BlackLines.instance.End(true);
        if(!GameState.instance.tuto) {
            // Once destroyed, instance no longer refers to a live object; in the tutorial the
            // intro is only deactivated, so it can run again.
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }
    }
}
