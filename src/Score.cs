/*
 * Drives the score display: a running combo score with its multiplier label, and a banked total.
 * SetCurrent updates the combo and restarts its countdown. LateUpdate fills the combo mask as the
 * countdown runs, blinks the label near its end and then calls ComboComplete, which splits the
 * combo into flying bananas and clears it. Collect adds to the displayed total. Reset restores the
 * look captured in Awake and hides the object until Init shows it again.
 */
using FMOD.Studio;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Score : Resetable
{
    #region Constants

    private const int MAX_BANANA = 50;
    private const int BANANA_VALUE = 10;

    private const string MAX = "MAX!";

    #endregion

    #region Public attributes

    public Text total;
    public Text current;
    public Text comboFront;
    public Text comboBack;
    public Mask comboMask;
    public RectTransform combo;

    public Banana bananaPrefab;

    public Color maxColor;

    #endregion

    #region Private attributes

    private Camera2D.ShakeData shake;
    private float timer;
    private Vector2 comboInitialPosition;
    private float comboInitialheight;
    private int currentScore;
    private int totalScore;

    private Vector3 initialTotalScale;
    private Vector3 initialCurrentScale;
    private Vector3 initialComboScale;
    private Color initialCurrentColor;

    private EventInstance m_blinkSound;

    private Animator totalAnimator;

    private float blinkDuration = 2f;
    private float blinkSpeed = 0.1f;

    #endregion

    #region Properties

    public static Score instance
    {
        get;
        private set;
    }

    public Animator animator
    {
        get;
        private set;
    }

    #endregion

    private void Awake()
    {
        instance = this;
        animator = GetComponent<Animator>();
        totalAnimator = total.GetComponent<Animator>();
        comboInitialPosition = combo.anchoredPosition;
        comboInitialheight = comboMask.rectTransform.rect.height;
        initialComboScale = comboFront.transform.localScale;
        initialCurrentScale = current.transform.localScale;
        initialTotalScale = total.transform.localScale;
        initialCurrentColor = current.color;
        // Reset runs last because it restores the values captured just above, and it leaves the
        // object inactive until Init.
        Reset();
    }

    public void Init()
    {
        shake = null;
        timer = 0f;
        currentScore = 0;
        totalScore = 0;
        gameObject.SetActive(true);
    }

    #region MonoBehavior

    private void LateUpdate()
    {
        // The shake runs on unscaled time and freezes while paused; its strength falls linearly as
        // shake.timer runs down, so the offsets shrink to zero by the end.
        if (shake != null && !Pause.instance.paused)
        {
            float power = ((shake.timer / shake.duration) * shake.intensity) * 1f;
            combo.anchoredPosition = comboInitialPosition + new Vector2(Random.Range(-power, power), Random.Range(-power, power));

            shake.timer -= Time.unscaledDeltaTime;

            if (shake.timer < 0)
            {
                shake = null;
            }
        }

        // An empty label means no combo is running, so the countdown below is skipped, though the
        // shake above still plays out.
        if (string.IsNullOrEmpty(comboBack.text))
        {
            return;
        }

        // The countdown uses scaled time and holds while the player has end-of-wave invincibility.
        if(!Player.instance.endWaveInvincible)
        {
            timer += Time.deltaTime;
        }
        // The mask grows from zero to the captured full height as timer reaches
        // GameState.COMBO_TIMER; halfway there gives half height.
        float p = Mathf.Clamp01(timer / GameState.COMBO_TIMER);
        Vector2 size = comboMask.rectTransform.sizeDelta;
        size.x = comboFront.preferredWidth;
        size.y = p * comboInitialheight;
        comboMask.rectTransform.sizeDelta = size;

        // b turns positive blinkDuration seconds before the countdown ends and exceeds
        // blinkDuration once it has ended, which completes the combo.
        float b = (timer - GameState.COMBO_TIMER) + blinkDuration;
        if(b > 0)
        {
            if(b > blinkDuration)
            {
                ComboComplete();
            }
            else
            {
                // Kept so the blink sound starts only once per blinking phase and can be stopped
                // later.
                if (m_blinkSound == null)
                {
                    m_blinkSound = FMODUtils.Play(Sounds.uiScoreBlink, false);
                }
                // Visibility flips every blinkSpeed seconds: b = 0.25 gives slot 2 (hidden), b =
                // 0.35 gives slot 3 (shown).
                combo.gameObject.SetActive(((int)(b / blinkSpeed) % 2) == 1);
            }
        }
        else
        {
            combo.gameObject.SetActive(true);
        }
    }

    #endregion

    public void SetCurrent(int score, int comboValue)
    {
        currentScore = score;
        animator.SetTrigger("Point");
        current.text = score.ToString(CultureInfo.InvariantCulture);
        // The MAX sound plays only on entering MAX, because the old label is checked before it is
        // overwritten below.
        var isMax = comboValue == GameState.COMBO_MAX;
        if (isMax && !comboBack.text.Equals(MAX))
        {
            FMODUtils.Play(Sounds.uiScoreMax);
        }
        comboBack.text = comboValue == 0 ? string.Empty : isMax ? MAX : "x" + comboValue.ToString(CultureInfo.InvariantCulture);
        comboFront.text = comboBack.text;
        comboBack.color = isMax ? maxColor : Color.white;
        // The first shake value grows by 2 per combo step, so a combo of 5 gives 20.
        shake = new Camera2D.ShakeData(10f + (10f / 5) * comboValue, 0.3f, true);
        // A new point restarts the countdown and silences any blink sound with a fade-out.
        timer = 0f;
        if(m_blinkSound != null)
        {
            m_blinkSound.stop(STOP_MODE.ALLOWFADEOUT);
            m_blinkSound.release();
            m_blinkSound = null;
        }
    }

    public void Collect(int value)
    {
        totalScore += value;
        total.text = totalScore.ToString(CultureInfo.InvariantCulture);
        totalAnimator.SetTrigger("Point");
    }

    /// <summary>
    /// A zero delay completes at once; any other delay waits in a coroutine, in scaled time, before
    /// completing.
    /// </summary>
    public void ComboComplete(float delay)
    {
        if (Mathf.Approximately(0, delay))
        {
            ComboComplete();
        }
        else
        {
            StartCoroutine(DelayComboComplete(delay));
        }
    }

    IEnumerator DelayComboComplete(float delay)
    {
        yield return new WaitForSeconds(delay);
        ComboComplete();
    }

    private void ComboComplete()
    {
        // Nothing to complete without points: the guard skips an empty combo and stops a second
        // completion.
        if(currentScore == 0)
        {
            return;
        }   

        // The blink sound stops abruptly here, unlike the fade-out in SetCurrent.
        if (m_blinkSound != null)
        {
            m_blinkSound.stop(STOP_MODE.IMMEDIATE);
            m_blinkSound.release();
            m_blinkSound = null;
        }

        FMODUtils.Play(Sounds.uiScoreComplete);

        GameState.instance.ResetStreakParameter();
        combo.gameObject.SetActive(false);
        comboBack.text = string.Empty;
        comboFront.text = string.Empty;
        animator.SetTrigger("Complete");

        // One banana per 10 points, capped at 50, and at least one: a score of 9 flies as one
        // banana worth 9.
        var n = Mathf.Max(1, Mathf.Min(MAX_BANANA, currentScore / BANANA_VALUE));
        // The remainder goes to the first banana only: 57 points gives 5 bananas worth 11, with
        // the first carrying 13, for a total of 57.
        var bananaValue = currentScore / n;
        var remaining = currentScore % n;
        for (var i = 0; i < n; i++)
        {
            var angle = Random.Range(0f, 360f);
            var position = current.transform.position;
            position.x += Random.Range(-current.preferredWidth * 0.5f, current.preferredWidth * 0.5f);
            var banana = (Banana)Instantiate(bananaPrefab, position, Quaternion.Euler(0f, 0f, angle));
            banana.Init(new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)), bananaValue + remaining);
            // Each banana is reparented under the score object and moved to the first sibling
            // slot, so it draws behind the labels.
            banana.GetComponent<RectTransform>().SetParent(transform);
            banana.transform.localScale = Vector3.one;
            banana.transform.SetAsFirstSibling();
            remaining = 0;
        }

        currentScore = 0;
    }

    public override void Reset()
    {
        comboFront.transform.localScale = initialComboScale;
        current.transform.localScale = initialCurrentScale;
        total.transform.localScale = initialTotalScale;
        current.color = initialCurrentColor;
        current.text = string.Empty;
        total.text = "0";
        comboBack.text = string.Empty;
        comboFront.text = string.Empty;
        comboBack.color = Color.white;

        // Bananas still parented here are reset along with the labels.
        var bananas = GetComponentsInChildren<Banana>();
        foreach (var banana in bananas)
        {
            banana.Reset();
        }

        gameObject.SetActive(false);
    }
}
