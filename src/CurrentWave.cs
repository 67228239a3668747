/*
 * Shows a wave banner. Init or InitInfinite resets the counter and hides the object. Each Next run
 * reactivates it, bumps the count, sets the label and triggers Display. It then slides the text
 * right at speed units per second until Complete clears playing, then plays the out sound and
 * hides.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CurrentWave : MonoBehaviour {
    public Text text;
    public int offsetX = 200;
    public int speed = 50;

    public static CurrentWave instance { get; private set; }

    private Animator animator;

    private int current;
    private int waveCount;
    private bool playing;
    private bool infinite;

    private Vector2 textPosition;

    void Awake () {
        instance = this;
        animator = GetComponent<Animator>();
        gameObject.SetActive(false);
        textPosition = text.rectTransform.anchoredPosition;
        // The text starts offsetX to the left of its layout position, e.g. anchored x 0 becomes
        // -200 with the default offset.
        textPosition.x -= offsetX;
	}

    public void Init(int waveCount) {
        current = 0;
        this.waveCount = waveCount;
        infinite = false;
        gameObject.SetActive(false);
    }

    public void InitInfinite() {
        current = 0;
        infinite = true;
        gameObject.SetActive(false);
    }

    public IEnumerator Next() {
        gameObject.SetActive(true);
        playing = true;
        current++;

        FMODUtils.Play(Sounds.uiCurrentWaveIn);

        // The label adds one after the increment, so the first Next after Init(5) reads WAVE 2/5.
        // Infinite mode omits the total.
        text.text = "WAVE " + (current + 1) + (!infinite ? "/" + waveCount : string.Empty);

        animator.SetTrigger("Display");
        // The position is reset on every call so each slide starts from the offset point again.
        text.rectTransform.anchoredPosition = textPosition;
        while(playing) {
            yield return null;
            text.transform.Translate(Time.deltaTime * speed, 0, 0);
        }

        FMODUtils.Play(Sounds.uiCurrentWaveOut);

        gameObject.SetActive(false);
    }

    private void Complete() {
        playing = false;
    }
}
