/*
 * Base class for projectiles: Awake registers each one with GameState and explodes it at once if
 * Player.instance.endWaveInvincible is set, Start launches it along its spawn rotation, and Update
 * counts its lifetime, ramps its speed and hands each frame to the subclass through
 * InternalUpdate. OnTriggerStay2D ends the game on player contact and explodes it on any contact,
 * and Explode stops it, shakes the camera and unregisters it. Subclasses supply the owner code and
 * the per-frame motion.
 */
using System;
using UnityEngine;

public abstract class Fire : Element
{
	public float speed = 70f;

	public float lerpSpeed = 20f;

	public float startSpeed;

	public float explosionShakeIntensity = 0.3f;

	public float explosionShakeDuration = 0.15f;

	public bool explosionShakeSmooth = true;

	protected const float harmlessDuration = 0.2f;

	public float lifetime = 5f;

	protected Animator animator;

	protected Collider2D col2D;

	protected bool dead;

	protected float timer;

	protected float currentVelocity;

	protected float startAngle;

	/// <summary>
	/// When set, this code replaces getOwnerType as the value passed to GameOver.
	/// </summary>
	protected int? overrideOwner;

	public void OverrideOwner(int owner)
	{
		this.overrideOwner = owner;
	}

	protected override void Awake()
	{
		base.Awake();
		this.animator = base.GetComponent<Animator>();
		this.col2D = base.GetComponent<Collider2D>();
		GameState.instance.AddFire(this);
		if (Player.instance.endWaveInvincible)
		{
			this.Explode();
		}
	}

	protected virtual void Start()
	{
		// A projectile that Awake already exploded stays dead and still.
		if (this.dead)
		{
			return;
		}
		this.timer = 0f;
		this.dead = false;
		this.currentVelocity = this.startSpeed;
		this.startAngle = base.transform.localRotation.eulerAngles.z;
		// Launch direction comes from the spawn rotation, converted from degrees to radians, so a z
		// of 90 sends it straight up at startSpeed.
		this.r2D.velocity = new Vector2(Mathf.Cos(this.startAngle * Mathf.Deg2Rad), Mathf.Sin(this.startAngle * Mathf.Deg2Rad)) * this.currentVelocity;
	}

	protected virtual void Update()
	{
		if (this.dead)
		{
			return;
		}
		if (this.timer > this.lifetime)
		{
			this.Explode();
			return;
		}
		this.timer += Time.deltaTime;
		// Speed only ramps upward: from startSpeed 0 with lerpSpeed 20 it reaches 70 after 3.5
		// seconds, and a speed already above the cap is left as it is.
		if (this.currentVelocity < this.speed)
		{
			this.currentVelocity = Mathf.Min(this.speed, this.currentVelocity + this.lerpSpeed * Time.deltaTime);
		}
		this.InternalUpdate();
	}

	protected virtual void OnTriggerStay2D(Collider2D collider)
	{
		if (collider == Player.instance.col2D)
		{
			// Contact with the player in the first 0.2 seconds is ignored so a projectile cannot kill
			// right at its spawn point.
			if (this.timer < harmlessDuration)
			{
				return;
			}
			GameState.instance.GameOver(this.overrideOwner ?? this.getOwnerType());
		}
		// Any other collider, and the player after the harmless window, explodes a live
		// projectile; a dead one is not exploded twice.
		if (!this.dead)
		{
			this.Explode();
		}
	}

	public virtual void Explode()
	{
		this.animator.SetTrigger("Boom");
		this.r2D.velocity = Vector2.zero;
		this.r2D.isKinematic = true;
		Camera2D.instance.Shake(this.explosionShakeDuration, this.explosionShakeIntensity, this.explosionShakeSmooth, base.transform.position);
		ParticleSystem particles = base.GetComponentInChildren<ParticleSystem>();
		if (particles != null)
		{
			particles.Stop();
		}
		this.dead = true;
		GameState.instance.RemoveFire(this);
	}

	public override void OnHooked()
	{
		FMODUtils.Play(Sounds.uiGrab, true, base.transform);
	}

	public override void OnUnhooked()
	{
	}

	protected virtual void Kill()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected abstract int getOwnerType();

	protected abstract void InternalUpdate();
}
