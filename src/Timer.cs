/*
 * Level timer. Init zeroes the elapsed time, shows the object, draws 00:00 and starts counting.
 * While started, Update adds frame time and redraws the mm:ss text, StopTimer freezes it, and the
 * Resetable override hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Timer : Resetable {
    public Text text;

    public static Timer instance { get; private set; }

    private float time;
    private bool started;

    public Animator animator { get; private set; }

    void Awake () {
        instance = this;
        animator = GetComponent<Animator>();
        gameObject.SetActive(false);
	}

    public void Init() {
        time = 0f;
        started = false;
        gameObject.SetActive(true);
        UpdateDisplay();
        started = true;
    }

    /// <summary>
    /// Whole seconds, truncated, so 59.9 seconds reads 59.
    /// </summary>
    public int levelTime { get { return (int)time; } }

    public void StopTimer() {
        started = false;
    }

	void Update () {
        if(!started) return;
        time += Time.deltaTime;
        UpdateDisplay();
	}

    private void UpdateDisplay() {
        int minutesInt = (int)(time / 60);
        // Example: 125.7 seconds gives 2 minutes and floor(5.7) = 5 seconds, shown as 02:05.
        int secondsInt = Mathf.FloorToInt(time % 60);

        if(secondsInt == 60) {
            secondsInt = 0;
            minutesInt++;
        }

        // Past 99 minutes the minute part grows a digit, e.g. 100:00.
        string result = minutesInt.ToString("00") + ":" + secondsInt.ToString("00");
        text.text = result;
    }

    public override void Reset() {
        gameObject.SetActive(false);
    }

}
