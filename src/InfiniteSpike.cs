/*
 * Hazard that ends the game when the player touches it after Activate; Reset returns it to idle
 * and stops any looping sound it started.
 */
using UnityEngine;

public class InfiniteSpike : Resetable
{
	private Animator animator;
	private bool activated = false;
	private FMOD.Studio.EventInstance spikesnd;

	private void Awake()
	{
		animator = GetComponent<Animator>();
	}

	private void OnTriggerEnter2D(Collider2D hit)
	{
		if (activated && hit.transform == Player.instance.transform)
		{
			GameState.instance.GameOver(0);
		}
	}

	public void Activate()
	{
		activated = true;
		animator.SetTrigger("Activate");
	}
	
	/// <summary>
	/// Cycles the GameObject off and on to run its disable/enable cycle; the sound fades out and is
	/// released so it stops after a restart.
	/// </summary>
	public override void Reset()
	{
		activated = false;
		gameObject.SetActive(false);
		gameObject.SetActive(true);

		if(spikesnd != null)
		{
			spikesnd.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			spikesnd.release();
			spikesnd = null;
		}
	}

	void PlaySpikeSound()
	{
		spikesnd = FMODUtils.Play(Sounds.envElectricTrap, true, this.transform);
	}

	void OnDestroy()
	{
		if(spikesnd != null)
		{
			spikesnd.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			spikesnd.release();
			spikesnd = null;
		}
	}
}
