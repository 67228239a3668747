/*
 * Runs the in-game tutorial in three steps: hook to a point, hook a banana and use the power. Each
 * step is a coroutine that greys the screen, zeroes the game time scale, points at a target, waits
 * for input, then restores time and moves state from 0 toward 3. The caller starts each step and
 * reads state to know when the next may begin. Reset stops any running step, returns state to 0
 * and hides every overlay. Awake calls Reset too, and OnDisable stops the waiting sound loop.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using FMOD.Studio;

public class Tutorial : Resetable 
{
	public static Tutorial instance { get; private set; }
	public int state { get; set; }

	// Set in editor
	public GameObject target;
	public GameObject release;
	public GameObject power;
	public GameObject grey;

	/// <summary>
	/// Set by the target button's click; ResetTuto clears it.
	/// </summary>
	bool clicked;

	EventInstance m_waitingPlayerLp;
	
	void Awake()
	{
		instance = this;
		target.GetComponentInChildren<Button>().onClick.AddListener(Clicked);
		Reset();
	}

	public void ResetTuto()
	{
		clicked = false;
		target.SetActive(false);
		release.SetActive(false);
		power.SetActive(false);
		grey.SetActive(false);
		SoundManager.instance.SetLastPunchMix(false);
	}

	public override void Reset()
	{
		state = 0;
		StopAllCoroutines();
		ResetTuto();
	}

	void Clicked()
	{
		clicked = true;
	}

	public IEnumerator DisplayMoveTuto()
	{
		// Find hook target
		Vector3 hook = default(Vector3);

		// Takes the first direct child of the level named HookPoint; if there is none, the hook
		// stays at the zero vector.
		foreach (Transform t in Level.instance.transform)
		{
			if (t.name.Equals("HookPoint"))
			{
				hook = t.position;
				break;
			}
		}

		yield return new WaitForSeconds(1);

		// Slow time
		SoundManager.instance.SetLastPunchMix(true);
		grey.SetActive(true);
		KingTongueMain.timeScale = 0;

		// Wait counts Time.unscaledDeltaTime, which is unaffected by Time.timeScale, while the
		// WaitForSeconds steps here follow scaled time.
		yield return Wait(1);

		target.SetActive(true);
		// Converts the world point to screen space so the UI target sits over the hook.
		target.transform.position = RectTransformUtility.WorldToScreenPoint(Camera2D.instance.cam, hook);

		m_waitingPlayerLp = FMODUtils.Play(Sounds.uiTutoWaitingPlayer, false, target.transform);

		while (!clicked) yield return null;

		if (m_waitingPlayerLp != null)
		{
			m_waitingPlayerLp.stop(STOP_MODE.IMMEDIATE);
			m_waitingPlayerLp.release();
		}

		FMODUtils.Play(Sounds.uiTutoActionPlayer, false, target.transform);
		SoundManager.instance.SetLastPunchMix(false);
		Player.instance.StartHook(hook);

		KingTongueMain.ResetTimeScale();
		target.SetActive(false);
		grey.SetActive(false);

		yield return new WaitForSeconds(3.2f);

		// Slow time
		SoundManager.instance.SetLastPunchMix(true);
		grey.SetActive(true);
		KingTongueMain.timeScale = 0;

		yield return Wait(1);

		// This step waits for any mouse press, not the target button, and then releases the hook.
		release.SetActive(true);

		m_waitingPlayerLp = FMODUtils.Play(Sounds.uiTutoWaitingPlayer, false, target.transform);

		while (!Input.GetMouseButtonDown(0)) yield return null;

		SoundManager.instance.SetLastPunchMix(false);

		if (m_waitingPlayerLp != null)
		{
			m_waitingPlayerLp.stop(STOP_MODE.IMMEDIATE);
			m_waitingPlayerLp.release();
		}

		FMODUtils.Play(Sounds.uiTutoActionPlayer, false, target.transform);
		Player.instance.StopHook(false);

		KingTongueMain.ResetTimeScale();
		release.SetActive(false);
		grey.SetActive(false);
		Player.instance.UpdateInteractivity(true);

		yield return new WaitForSeconds(5f); // Waiting for the next banana
		FMODUtils.Play(Sounds.uiGameTransition);
		state = 1;
	}

	public IEnumerator DisplayKillBananaTuto()
	{
		yield return new WaitForSeconds(2f);

		// Slow time
		grey.SetActive(true);
		SoundManager.instance.SetLastPunchMix(true);
		KingTongueMain.timeScale = 0;

		yield return Wait(1);

		target.SetActive(true);
		// Takes the first current mob as the banana, so the list needs at least one entry when
		// this runs.
		Vector3 banana = GameState.instance.currentMobs[0].transform.position;
		target.transform.position = RectTransformUtility.WorldToScreenPoint(Camera2D.instance.cam, banana);

		m_waitingPlayerLp = FMODUtils.Play(Sounds.uiTutoWaitingPlayer, false, target.transform);

		while (!clicked) yield return null;

		if (m_waitingPlayerLp != null)
		{
			m_waitingPlayerLp.stop(STOP_MODE.IMMEDIATE);
			m_waitingPlayerLp.release();
		}

		SoundManager.instance.SetLastPunchMix(false);
		Player.instance.StartHook(banana);
		KingTongueMain.ResetTimeScale();
		target.SetActive(false);
		grey.SetActive(false);

		yield return new WaitForSeconds(3);
		FMODUtils.Play(Sounds.uiGameTransition);
		state = 2;
	}

	public IEnumerator DisplayPowerTuto()
	{
		yield return new WaitForSeconds(1.8f);

		// Slow time
		SoundManager.instance.SetLastPunchMix(true);
		grey.SetActive(true);
		KingTongueMain.timeScale = 0;

		int sibling = PowerFeedback.instance.transform.GetSiblingIndex();
		// Moving PowerFeedback to the last sibling draws it above the grey overlay, and its old
		// index is restored after input.
		PowerFeedback.instance.transform.SetAsLastSibling();

		yield return Wait(1f);

		// Charges the gauge over one second of unscaled time, inside the 2.5 s wait below.
		PowerFeedback.instance.SetReadyForTuto();

		yield return Wait(2.5f);

		power.SetActive(true);

		m_waitingPlayerLp = FMODUtils.Play(Sounds.uiTutoWaitingPlayer, false, PowerFeedback.instance.transform);

		while (!PowerFeedback.instance.inputCheck()) yield return null;

		SoundManager.instance.SetLastPunchMix(false);

		if (m_waitingPlayerLp != null)
		{
			m_waitingPlayerLp.stop(STOP_MODE.IMMEDIATE);
		}

		PowerFeedback.instance.transform.SetSiblingIndex(sibling);
		// Activate here also ends tutorial mode in PowerFeedback.
		PowerFeedback.instance.Activate();
		KingTongueMain.ResetTimeScale();
		power.SetActive(false);
		grey.SetActive(false);

		yield return new WaitForSeconds(3);
		FMODUtils.Play(Sounds.uiGameTransition);
		state = 3;
	}

	Coroutine Wait(float duration)
	{
		return StartCoroutine(WaitCoroutine(duration));
	}

	static IEnumerator WaitCoroutine(float duration)
	{
		// For example, Wait(1) at 60 frames per second ends after about 60 frames, and a duration
		// of 0 or less ends at once.
		while (duration > 0)
		{
			yield return null;
			duration -= Time.unscaledDeltaTime;
		}
	}

	void OnDisable()
	{
		if (m_waitingPlayerLp != null)
		{
			m_waitingPlayerLp.stop(STOP_MODE.IMMEDIATE);
			m_waitingPlayerLp.release();
			m_waitingPlayerLp = null;
		}
	}
}
