/*
 * A mine dropped straight down by forcing a -90-degree rotation before the base launch. It ignores
 * the player while live, arms when the player comes within radarSize or one second before its
 * lifetime ends, and after exploding its collider becomes a trigger, so player contact in the
 * blast can end the game.
 */
using UnityEngine;

public class Mine : Fire
{
	private bool warn;

	public float radarSize = 20f;

	private FMOD.Studio.EventInstance m_mineWarning;

	protected override int getOwnerType()
	{
		return 8;
	}

	protected override void Start()
	{
		base.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
		base.Start();
	}

	protected override void OnTriggerStay2D(Collider2D collider)
	{
		if (collider == Player.instance.col2D && !this.dead)
		{
			return;
		}
		base.OnTriggerStay2D(collider);
	}

	protected override void InternalUpdate()
	{
		if (!this.dead && !this.warn && ((base.transform.position - Player.instance.transform.position).magnitude < this.radarSize || this.lifetime - this.timer < 1f))
		{
			// Raising the timer to at least 5 leaves lifetime minus 5 seconds: with the default
			// lifetime of 5 the mine explodes within a couple of frames, and with 8 it waits 3
			// seconds.
			this.timer = Mathf.Max(this.timer, 5f);
			this.warn = true;
			this.animator.SetTrigger("warning");
			this.m_mineWarning = FMODUtils.Play(Sounds.bananaballonMine, false, base.transform);
		}
	}

	public override void ApplyShockwave(Vector2 force)
	{
		this.r2D.drag = 0f;
		base.ApplyShockwave(force);
	}

	public override void Explode()
	{
		base.Explode();
		this.col2D.isTrigger = true;
		if (this.m_mineWarning != null)
		{
			this.m_mineWarning.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			this.m_mineWarning.release();
			this.m_mineWarning = null;
		}
		FMODUtils.Play(Sounds.bananazookaMissileExplose, true, base.transform);
	}

	private void OnDestroy()
	{
		if (this.m_mineWarning != null)
		{
			this.m_mineWarning.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			this.m_mineWarning.release();
			this.m_mineWarning = null;
		}
	}
}
