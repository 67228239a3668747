/*
 * A missile that steers toward the player each frame, turning faster the closer it gets, and plays
 * a looping sound that follows its position until it explodes or is destroyed. A shockwave resets
 * both its speed and heading to whatever the push produced, so steering resumes from the new
 * course.
 */
using UnityEngine;

public class HomingFire : Fire
{
	public float lerpRotation = 100f;

	public float radarSize = 50f;

	private FMOD.Studio.EventInstance fire;

	protected override int getOwnerType()
	{
		return 2;
	}

	protected override void Start()
	{
		base.Start();
		this.fire = FMODUtils.Play(Sounds.bananacopterMissile, true, base.transform);
	}

	public override void ApplyShockwave(Vector2 force)
	{
		base.ApplyShockwave(force);
		this.currentVelocity = this.r2D.velocity.magnitude;
		base.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(this.r2D.velocity.y, this.r2D.velocity.x) * Mathf.Rad2Deg);
	}

	protected override void InternalUpdate()
	{
		float angle = base.transform.localRotation.eulerAngles.z;
		float magnitude = (base.transform.position - Player.instance.transform.position).magnitude;
		// t scales turning by closeness inside radarSize: at 50 units or more it is 0 and the
		// missile flies straight, at 25 it is 0.5, giving 50 degrees per second with lerpRotation
		// 100.
		float t = Mathf.Clamp01((this.radarSize - magnitude) / this.radarSize);
		Vector3 toPlayer = (Player.instance.transform.position - base.transform.position).normalized;
		float targetAngle = Mathf.Atan2(toPlayer.y, toPlayer.x) * Mathf.Rad2Deg;
		angle = Mathf.MoveTowardsAngle(angle, targetAngle, Time.deltaTime * this.lerpRotation * t);
		// Speed stays at currentVelocity; only the heading changes.
		this.r2D.velocity = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)) * this.currentVelocity;
		Vector2 direction = this.r2D.velocity.normalized;
		base.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
		if (this.fire != null)
		{
			this.fire.set3DAttributes(FMOD.Studio.UnityUtil.to3DAttributes(base.transform.position));
		}
	}

	public override void Explode()
	{
		base.Explode();
		if (this.fire != null)
		{
			this.fire.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			this.fire.release();
			this.fire = null;
		}
		FMODUtils.Play(Sounds.bananacopterMissileExplose, true, base.transform);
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
