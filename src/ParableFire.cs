/*
 * A projectile whose physics body sets its direction while InternalUpdate faces it along that
 * direction and holds its speed at currentVelocity; a shockwave makes the pushed speed the new
 * currentVelocity.
 */
using UnityEngine;

public class ParableFire : Fire
{
	protected override int getOwnerType()
	{
		return 1;
	}

	protected override void InternalUpdate()
	{
		Vector2 direction = this.r2D.velocity.normalized;
		base.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
		this.r2D.velocity = direction * this.currentVelocity;
	}

	public override void ApplyShockwave(Vector2 force)
	{
		base.ApplyShockwave(force);
		this.currentVelocity = this.r2D.velocity.magnitude;
	}

	public override void Explode()
	{
		base.Explode();
		FMODUtils.Play(Sounds.bananazookaMissileExplose, false, base.transform);
	}
}
