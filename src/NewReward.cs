/*
 * Shows a reward reveal in two clicks: Display plays a drumroll over a bouncing gift, then on the
 * first click swaps in the reward sprite, caption and jingle, and a second click hides it. Awake
 * registers the static instance and deactivates the object, and Display, run as a coroutine, turns
 * it back on itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using FMOD.Studio;

public class NewReward : MonoBehaviour
{
	public static NewReward instance;

	// set in editor
	public Gift gift;
	public Image kt;
	public Text text;
	public Image flash;

	Animator animator;

	EventInstance m_drumLp;

	void Awake()
	{
		instance = this;

		animator = GetComponent<Animator>();

		gameObject.SetActive(false);
	}

	public IEnumerator Display(string newReward, bool forNewKt)
	{
		m_drumLp = FMODUtils.Play(Sounds.uiVictoryDrumroll);

		// A reward name containing "all" marks the last reward, which selects the endless-mode
		// caption, the sprite's own pivot and jingle parameter 4.
		bool last = newReward.Contains("all");

		text.text = forNewKt ? (last ? "World complete!\nEndless mode unlocked!" : "World complete!\nNew character unlocked!") : "New attack skin unlocked!";

		gameObject.SetActive(true);
		gift.Bounce();
		kt.gameObject.SetActive(false);
		text.gameObject.SetActive(false);
		flash.gameObject.SetActive(true);

		BigSpeedlines.instance.Display();

		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

		if (m_drumLp != null)
		{
			m_drumLp.stop(STOP_MODE.IMMEDIATE);
			m_drumLp.release();
			m_drumLp = null;
		}

		FMODUtils.Play(Sounds.uiVictoryDrumrollEnd);
		kt.sprite = Resources.Load<Sprite>(newReward);

		if (last)
		{
			// Converts the sprite pivot from pixels to the 0..1 range, so a pivot of (64, 0) in a
			// 128×256 rect gives (0.5, 0).
			kt.rectTransform.pivot = new Vector2(kt.sprite.pivot.x / kt.sprite.textureRect.width, kt.sprite.pivot.y / kt.sprite.textureRect.height);
		}
		else
		{
			kt.rectTransform.pivot = Vector2.one * 0.5f;
		}

		kt.SetNativeSize();
		flash.gameObject.SetActive(false);
		// Turning the flash off and on again restarts it for the reveal.
		flash.gameObject.SetActive(true);
		kt.gameObject.SetActive(true);
		text.gameObject.SetActive(true);
		gift.gameObject.SetActive(false);

		if (forNewKt)
		{
			float id;
			if (last) id = 4;
			else if (newReward.Contains("qt")) id = 3;
			else if (newReward.Contains("pt")) id = 2;
			else id = 1;

			FMODUtils.Play(Sounds.musicJingleNewWorld, false, "player", id);
		}
		else
		{
			FMODUtils.Play(Sounds.musicJingleNewRecord);
		}
		
		BigSpeedlines.instance.Transition();
		// The half-second pause keeps the second click from being taken too soon after the reveal.
		yield return new WaitForSeconds(0.5f);

		while (!Input.GetMouseButtonDown(0))
		{
			yield return null;
		}

		BigSpeedlines.instance.Hide();

		animator.SetTrigger("hide");
		flash.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.2f);
		gameObject.SetActive(false);
	}
}
