/*
 * Tracks the special power's cooldown. Update adds time while the player can charge, fills the
 * gauge, signals once when the charge passes the cooldown, and fires Activate on input: Space on
 * desktop, or two or more touches on mobile. Init must run first to take the player's cooldown. In
 * the tutorial the gauge charges in one second of unscaled time, and after that activation the
 * cooldown becomes infinite, so it stays empty until Init runs again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PowerFeedback : Resetable
{
	public static PowerFeedback instance { get; private set; }
	public Func<bool> inputCheck { get; private set; }

	// Set in editor
	public Image image;
	public Animator fireAnimator;

	Animator animator;
	float currentCd;
	bool reloading;
	float cooldown;
	bool runningTuto;
	bool underBlackLines;

	/// <summary>
	/// The comparison is strict, so the power is ready only once the stored time exceeds the
	/// cooldown.
	/// </summary>
	bool available { get { return !Player.instance.IsDead() && currentCd > cooldown; } }

	void Awake()
	{
		instance = this;
		animator = GetComponent<Animator>();

		if (Application.isMobilePlatform) inputCheck = MobileCheck;
		else inputCheck = DesktopCheck;

		gameObject.SetActive(false);
	}

	public void Init()
	{
		currentCd = 0;
		image.fillAmount = 0;
		reloading = true;
		underBlackLines = false;
		cooldown = Player.instance.powerCooldown;

		gameObject.SetActive(true);
	}

	private static bool DesktopCheck()
	{
		return Input.GetKeyDown(KeyCode.Space);
	}

	private static bool MobileCheck()
	{
		return Input.touchCount > 1;
	}

	public void HideUnderBlackLines()
	{
		// If ready, blackscreen kick in right now
		if (available) animator.SetTrigger("Activation");

		// While this is set, a finished charge does not play the ready sound and animation;
		// StopHidingUnderBlackLines plays them if the power is ready by then.
		underBlackLines = true;
	}

	public void StopHidingUnderBlackLines()
	{
		if (available) DisplayPowerAvailable();

		underBlackLines = false;
	}

	void Update()
	{
		if (runningTuto)
		{
			fireAnimator.Update(Time.unscaledDeltaTime);
			animator.Update(Time.unscaledDeltaTime);
		}

		// Check input while readly
		if (inputCheck() && available && Player.instance.GetInteractivity() && !GameState.instance.levelComplete)
		{
			Activate();
		}
		else
		{
			// Availability is checked before and after charging, so the ready burst and sound fire
			// only on the frame it turns true. With a cooldown of 10 and 4 s charged, the gauge
			// shows 0.4, and once ready it stays at 1 until Activate.
			bool wasAvailable = available;

			// Fill while loading
			if (!Player.instance.powerRunning && !Player.instance.IsDead() && !Player.instance.endWaveInvincible) currentCd += runningTuto ? Time.unscaledDeltaTime : Time.deltaTime;

			bool isAvailable = available;

			// Fill display
			image.fillAmount = reloading ? Mathf.Clamp01(currentCd / cooldown) : 1;

			// Display flash when picking up a power up
			if (!wasAvailable && isAvailable)
			{
				reloading = false;

				if (!runningTuto)
				{
					PowerReady.instance.Burst();
					KPI.PowerFull(Player.instance.id, GameState.instance.level);
				}

				if (!underBlackLines) DisplayPowerAvailable();
			}
		}
	}

	void DisplayPowerAvailable()
	{
		FMODUtils.Play(Sounds.uiPowerFeedback, false, transform);

		animator.SetTrigger("Available");
	}

	public void SetReadyForTuto()
	{
		Init();
		runningTuto = true;
		cooldown = 1; // Charge
	}

	public void Activate()
	{
		if (!runningTuto)
		{
			KPI.PowerUsage(Player.instance.id, GameState.instance.level);
			PowerReady.instance.Stop(true);
		}
		else
		{
			runningTuto = false;
			cooldown = float.PositiveInfinity;
		}

		animator.SetTrigger("Activation");
		currentCd = 0;
		reloading = true;

		Player.instance.ActivatePower();
	}

	public override void Reset()
	{
		gameObject.SetActive(false);
	}
}
