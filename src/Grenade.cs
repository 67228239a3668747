/*
 * A grenade whose Start keeps any velocity already on the body, capped at startSpeed, or otherwise
 * spins it with a random torque, then randomises its lifetime by up to 10 percent, so 5 becomes
 * 4.5 to 5.5. One second before its lifetime ends it triggers a warning animation and sound once;
 * Explode silences that warning and plays the blast.
 */
using System;
using UnityEngine;

public class Grenade : Fire
{
	private bool warn;

	private FMOD.Studio.EventInstance m_grenadeWarning;

	protected override int getOwnerType()
	{
		return 4;
	}

	protected override void Start()
	{
		Vector2 velocity = this.r2D.velocity;
		base.Start();
		if (velocity.EqualTo(Vector2.zero))
		{
			this.r2D.AddTorque(UnityEngine.Random.Range(-20f, 20f), ForceMode2D.Impulse);
		}
		else
		{
			// A velocity of (30, 40) with startSpeed 20 is cut to (12, 16).
			this.r2D.velocity = ((velocity.magnitude <= this.startSpeed) ? velocity : (velocity.normalized * this.startSpeed));
		}
		this.lifetime = UnityEngine.Random.Range(this.lifetime * 0.9f, this.lifetime * 1.1f);
	}

	protected override void InternalUpdate()
	{
		if (!this.warn && !this.dead && this.lifetime - this.timer < 1f)
		{
			this.warn = true;
			this.animator.SetTrigger("warning");
			this.m_grenadeWarning = FMODUtils.Play(Sounds.bananagrenadeGrenade, false, base.transform);
		}
	}

	public override void Explode()
	{
		base.Explode();
		this.col2D.isTrigger = true;
		if (this.m_grenadeWarning != null)
		{
			this.m_grenadeWarning.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			this.m_grenadeWarning.release();
			this.m_grenadeWarning = null;
		}
		FMODUtils.Play(Sounds.bananagrenadeGrenadeExplose, true, base.transform);
	}

	private void OnDestroy()
	{
		if (this.m_grenadeWarning != null)
		{
			this.m_grenadeWarning.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			this.m_grenadeWarning.release();
			this.m_grenadeWarning = null;
		}
	}
}
