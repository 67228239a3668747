/*
 * A projectile that keeps its heading and only holds its speed at currentVelocity, with a looping
 * sound. Touching the player ends the game after the harmless window but never explodes it, and
 * Explode keeps it moving as a non-kinematic body with its old velocity, still able to end the
 * game on contact.
 */
using UnityEngine;

public class Sun : Fire
{
	private FMOD.Studio.EventInstance fire;

	protected override void Start()
	{
		base.Start();
		this.fire = FMODUtils.Play(Sounds.bananacopterMissile, true, base.transform);
	}

	protected override int getOwnerType()
	{
		return 7;
	}

	protected override void InternalUpdate()
	{
		this.r2D.velocity = this.r2D.velocity.normalized * this.currentVelocity;
	}

	public override void ApplyShockwave(Vector2 force)
	{
		base.ApplyShockwave(force);
		this.currentVelocity = this.r2D.velocity.magnitude;
	}

	protected override void OnTriggerStay2D(Collider2D collider)
	{
		if (collider == Player.instance.col2D)
		{
			if (this.timer < harmlessDuration)
			{
				return;
			}
			GameState.instance.GameOver(this.overrideOwner ?? this.getOwnerType());
		}
	}

	public override void Explode()
	{
		Vector2 velocity = this.r2D.velocity;
		base.Explode();
		this.r2D.velocity = velocity;
		this.r2D.isKinematic = false;
		if (this.fire != null)
		{
			this.fire.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			this.fire.release();
			this.fire = null;
		}
	}

	private void OnDestroy()
	{
		if (this.fire != null)
		{
			this.fire.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			this.fire.release();
			this.fire = null;
		}
	}
}
