/*
 * A flying mob that, after one shot, becomes a kamikaze: Fire aims a 100-unit-per-second velocity
 * at the player and raises mass to 10, then Update only steers toward that velocity instead of
 * running the base behaviour. While kamikaze, the firing setter and further Fire calls do nothing,
 * shockwaves redirect the dive, Freeze is refused and hooking grants an achievement. Kamikaze
 * collisions outside the Default layer end the game on the player or explode this mob on walls and
 * other mobs. previousMass, saved in Awake, lets impulses and impact forces be scaled back to the
 * normal mass.
 */
using UnityEngine;

public class Banazai : FlyingMob
{
	private const float kamikazeSpeed = 100f;

	private const float kamikazeMass = 10f;

	private FMOD.Studio.EventInstance engine;

	private bool kamikaze;

	private Vector2 kamikazeVelocity;

	private float previousMass;

	protected override Sounds hitSnd
	{
		get
		{
			return Sounds.banazaiHit;
		}
	}

	protected override Sounds deathSnd
	{
		get
		{
			return Sounds.banazaiExplose;
		}
	}

	protected override Sounds voiShrtReacSnd
	{
		get
		{
			return Sounds.banazaiVoiShrtReac;
		}
	}

	protected override Sounds projectileSnd
	{
		get
		{
			return Sounds.banazaiProjectile;
		}
	}

	protected override Sounds firePreSnd
	{
		get
		{
			return Sounds.banazaiFirePre;
		}
	}

	protected override Sounds fireSnd
	{
		get
		{
			return Sounds.banazaiFire;
		}
	}

	protected override FirePreview preview
	{
		get
		{
			return new DynamicFirePreview(1.48f);
		}
	}

	protected override Rect los
	{
		get
		{
			return new Rect(-50f, -50f, 100f, 100f);
		}
	}

	protected override int GetBananaType()
	{
		return 3;
	}

	protected override float firingAngleMin
	{
		get
		{
			return 0f;
		}
	}

	protected override float firingAngleMax
	{
		get
		{
			return 0f;
		}
	}

	protected override void ApparitionComplete()
	{
		base.ApparitionComplete();
		this.engine = FMODUtils.Play(Sounds.banazaiMove, true, base.transform);
	}

	public override void ApplyShockwave(Vector2 force)
	{
		if (this.kamikaze)
		{
			// The impulse is applied at the pre-kamikaze mass so it changes velocity as much as on
			// a normal Banazai; with previousMass 1 it moves ten times more than at mass 10. The
			// dive then follows the push: force (-3, 4) gives kamikazeVelocity (-60, 80),
			// lookingRight false and a rotation of about 306.9 degrees.
			this.r2D.mass = this.previousMass;
			this.r2D.AddForce(force, ForceMode2D.Impulse);
			this.r2D.mass = kamikazeMass;
			this.kamikazeVelocity = force.normalized * kamikazeSpeed;
			this.lookingRight = (this.kamikazeVelocity.x > 0f);
			base.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(this.kamikazeVelocity.y, this.kamikazeVelocity.x) * Mathf.Rad2Deg + ((!this.lookingRight) ? 180f : 0f));
		}
		else
		{
			this.r2D.AddForce(force, ForceMode2D.Impulse);
		}
	}

	protected override bool firing
	{
		set
		{
			if (this.kamikaze)
			{
				return;
			}
			base.firing = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		this.previousMass = this.r2D.mass;
		this.kamikaze = false;
	}

	protected override void Update()
	{
		if (this.kamikaze)
		{
			this.ChangeVelocity(this.kamikazeVelocity);
		}
		else
		{
			base.Update();
		}
	}

	public override void OnHooked()
	{
		base.OnHooked();
		if (this.kamikaze)
		{
			Achievments.Add(Achievments.bananaRodeo);
		}
	}

	protected override void OnFiring(Vector3 playerDelta)
	{
		this.lookingRight = (base.transform.position.x < Player.instance.transform.position.x);
		base.OnFiring(playerDelta);
	}

	protected override void HandleCollision(Transform hit, Rigidbody2D hitRigidbody, Vector2 impactForce)
	{
		if (!this.kamikaze || hit.gameObject.layer == LayerMask.NameToLayer("Default"))
		{
			base.HandleCollision(hit, hitRigidbody, impactForce);
		}
		else
		{
			if (hit == Player.instance.transform)
			{
				GameState.instance.GameOver(this.GetBananaType());
				this.Explode(Mob.DestroyedBy.SELF_KILLED_ON_KT, this.r2D.velocity);
			}
			else
			{
				float angle = Mathf.Atan2(Player.instance.r2D.velocity.y, Player.instance.r2D.velocity.x) * Mathf.Rad2Deg;
				if (hitRigidbody == null)
				{
					Player.instance.Keke(angle);
					// The impact force was produced at the kamikaze mass, so dividing by it and
					// multiplying by previousMass rescales it: impact (50, 0) with previousMass 1
					// becomes (5, 0).
					this.Explode(Mob.DestroyedBy.SELF_KILLED_ON_WALL, impactForce / this.r2D.mass * this.previousMass);
				}
				else
				{
					// A rigidbody without a Mob component is ignored, and the kamikaze keeps
					// flying.
					Mob mob = hit.GetComponent<Mob>();
					if (mob != null)
					{
						mob.Explode(Mob.DestroyedBy.HIT_MOB_WHILE_PROJECTILE, hitRigidbody.velocity);
						Player.instance.Keke(angle);
						this.Explode(Mob.DestroyedBy.SELF_KILLED_ON_MOB, this.r2D.velocity);
					}
				}
			}
		}
	}

	protected override void Fire()
	{
		if (this.kamikaze)
		{
			return;
		}
		// firing is cleared before kamikaze is set, because the overridden setter ignores writes
		// once kamikaze is true.
		this.firing = false;
		base.Fire();
		this.kamikaze = true;
		Vector3 toPlayer = Player.instance.transform.position - base.transform.position;
		this.kamikazeVelocity = toPlayer.normalized * kamikazeSpeed;
		this.r2D.velocity = this.kamikazeVelocity;
		// Adds 180 degrees when not looking right, the same flip ApplyShockwave uses; lookingRight
		// here comes from OnFiring's comparison with the player's x.
		base.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(toPlayer.y, toPlayer.x) * Mathf.Rad2Deg + ((!this.lookingRight) ? 180f : 0f));
		this.r2D.mass = kamikazeMass;
	}

	protected override void ChangeVelocity(Vector2 targetVelocity)
	{
		this.r2D.velocity = Vector2.MoveTowards(this.r2D.velocity, targetVelocity, Time.deltaTime * ((this.kamikaze || !this.isConnected) ? this.highLerpSpeed : this.lerpSpeed));
	}

	public override bool Freeze()
	{
		if (this.kamikaze)
		{
			this.isFreezed = true;
			return false;
		}
		base.Freeze();
		return true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (this.engine != null)
		{
			this.engine.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			this.engine.release();
			this.engine = null;
		}
	}
}
