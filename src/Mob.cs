/*
 * Base for enemies that can be hooked, knocked into projectiles and exploded. Collision and
 * trigger callbacks all lead to HandleCollision, which weighs projectile state, what was hit and
 * impact strength against breakSpeed to decide who bounces, who becomes a projectile and who
 * explodes. LateUpdate times hooks for achievements, clears the per-contact punch flag, records
 * previousVelocity and explodes stalled or long-flying projectiles. Explode runs at most once per
 * mob: it spawns pieces, shakes the camera, reports to GameState and analytics, then destroys the
 * object, and OnDestroy stops the projectile sound loop.
 */
using UnityEngine;
using FMOD.Studio;

public abstract class Mob : Element
{
	#region CONSTANTS
	private const string APPARITION_ANIMATION_NAME = "apparition";
	/// <summary>
	/// Bounds on the force given to the pieces: a force of 50 becomes 100 and 300 becomes 200, with
	/// direction kept.
	/// </summary>
	private const float impactMinStrength = 100f;
	private const float impactMaxStrength = 200f;
	#endregion

	/// <summary>
	/// Explode maps DestroyedBy onto these, and the int value goes to analytics.
	/// </summary>
	private enum BananaDeath { Punch, Sonic, Collision, Suicide, Mob }

	public enum DestroyedBy {
		HIT_WALL_WHILE_PROJECTILE,
		HIT_MOB_WHILE_PROJECTILE,
		HIT_KT_WHILE_PROJECTILE,
		EXPLODED_BY_MOB,
		EXPLODED_BY_KT,
		SELF_KILLED_ON_WALL,
		SELF_KILLED_ON_MOB,
		SELF_KILLED_ON_KT,
		NINJA
	}

	#region VARIABLES
	public Pieces pieces;
	public bool flying;
	public float breakSpeed = 70f;
	/// <summary>
	/// isProjectile is set only by SetProjectile and never cleared here; isExploded guards Explode.
	/// </summary>
	protected bool isProjectile, isExploded;
	public bool isFreezed { get; protected set; }
	/// <summary>
	/// While punchedByPlayer is set, further contacts with the player are ignored; it is cleared
	/// one LateUpdate after the contact ends.
	/// </summary>
	protected bool punchedByPlayer, kickedByPlayer;
	protected bool removePunchedByPlayerOnLateUpdate;
	public int bananaCount;
	public float explosionShakeIntensity = 1f;
	public float explosionShakeDuration = 0.5f;
	public bool explosionShakeSmooth = true;
	/// <summary>
	/// Stored at the end of each LateUpdate and read in the next frame by trigger impacts and
	/// FlyingMob's stall bounce.
	/// </summary>
	protected Vector2 previousVelocity;
	protected SpriteRenderer spriteRenderer;
	public bool visible { get { return spriteRenderer.isVisible; } }
	private bool isLookingRight = true;
	public bool apparitionCompleted { get; protected set; }
	protected Animator animator;
	protected FirePreview firePreview;
	#endregion

	#region PROPERTIES
	protected abstract Sounds hitSnd { get; }
	protected abstract Sounds deathSnd { get; }
	protected abstract Sounds voiShrtReacSnd { get; }
	protected abstract Sounds projectileSnd { get; }
	protected abstract FirePreview preview { get; }

	/// <summary>
	/// Sound handle from SetProjectile, stopped and released in OnDestroy.
	/// </summary>
	FMOD.Studio.EventInstance m_projectile;
	protected abstract int GetBananaType();

	//Is the mob located at the left of the playing character?
	protected bool mobIsleft { get { return transform.position.x < Player.instance.transform.position.x; } }

	//Is the mob currently attached to the hook?
	protected bool isConnected { get { return Shoot.instance.IsConnectedTo(transform); } }

	//Is the mob facing right?
	protected bool lookingRight {
		get { return isLookingRight; }
		set {
			if (value == isLookingRight) return;
			isLookingRight = value;
			// Flips only the sign of the x scale, keeping its size.
			transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x) * (value ? 1f : -1f), transform.localScale.y, transform.localScale.z);
			if (firePreview != null) firePreview.Flip();
		}
	}
	#endregion

	#region UNITY
	protected override void Awake()
	{
		base.Awake();
		// preview may be null; every use of firePreview checks for it.
		firePreview = preview;
		if (firePreview != null) firePreview.Init(GetComponentInChildren<LineRenderer>());
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		animator = GetComponent<Animator>();
	}
	#endregion

	#region ACTIONS
	public override void OnHooked()
	{
		FMODUtils.Play(Sounds.uiGrab, true, this.transform);
		FMODUtils.Play(voiShrtReacSnd, true, this.transform);
		// Being hooked while already a projectile unlocks an achievement; both timers restart on
		// each hook.
		if (isProjectile) Achievments.Add(Achievments.bananaToy);
		hookDuration = 0f;
		projectileDuration = 0f;
	}
	
	public override void OnUnhooked()
	{

    }
	
	protected virtual bool SetProjectile()
	{
		// Returns true only on the first change, so callers run their one-time setup from the
		// result.
		if (isProjectile) {
			return false;
		} else {
			isProjectile = true;
			m_projectile = FMODUtils.Play(projectileSnd, true, this.transform);
			return true;
		}
	}
    #endregion
    /// <summary>
    /// Added up in LateUpdate while hooked.
    /// </summary>
    float hookDuration = 0f;

    /// <summary>
    /// Added up while a projectile is unhooked; beyond 5 seconds the mob explodes.
    /// </summary>
    float projectileDuration = 0f;

	#region COLLISION
	protected virtual void OnCollisionEnter2D(Collision2D hit) {
		HandleCollision(hit.transform, hit.rigidbody, hit.relativeVelocity);
	}

	protected virtual void OnTriggerEnter2D(Collider2D hit) {
		Vector2 impactForce;
		Rigidbody2D hitRigidbody = hit.GetComponent<Rigidbody2D>();
		if (hitRigidbody != null) {
			// Momentum difference: mass 1 moving (10,0) against mass 2 moving (-5,0) gives (20,0).
			impactForce = r2D.velocity * r2D.mass - hitRigidbody.velocity * hitRigidbody.mass;
		} else {
			impactForce = previousVelocity * r2D.mass;
		}
		HandleCollision(hit.transform, hitRigidbody, impactForce);
	}

	protected virtual void OnCollisionExit2D(Collision2D hit) {
		if (hit.transform == Player.instance.transform) {
			removePunchedByPlayerOnLateUpdate = true;
		}
	}

	protected virtual void OnTriggerExit2D(Collider2D hit) {
		if (hit.transform == Player.instance.transform) {
			removePunchedByPlayerOnLateUpdate = true;
		}
	}

	protected virtual void HandleCollision(Transform hit, Rigidbody2D hitRigidbody, Vector2 impactForce) {
		bool hitKaepora = hit == Player.instance.transform;
		// Skips repeat hits while the player is still touching after a punch.
		if (hitKaepora && punchedByPlayer) {
			return;
		}

		Vector2 direction = new Vector2();
		float angle;

		if (hitRigidbody != null)
		{
			// Averages the direction away from the other body with that body's direction of
			// travel; with no rigidbody, direction stays zero.
			direction = ((transform.position - hit.position).To2D().normalized + hitRigidbody.velocity.normalized).normalized;
			angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		}
		else
		{
			angle = Mathf.Atan2(Player.instance.r2D.velocity.y, Player.instance.r2D.velocity.x) * Mathf.Rad2Deg;
		}

		if (isProjectile) { //Projectile
			if (hitRigidbody == null) { //Wall
				Player.instance.Keke(angle);
				Explode(DestroyedBy.HIT_WALL_WHILE_PROJECTILE, impactForce);
			} else {
				Mob mob = hit.GetComponent<Mob>();
				if (mob != null) { //Mob
					if (mob.isProjectile) { //Mob during projectile
						mob.Explode(DestroyedBy.HIT_MOB_WHILE_PROJECTILE, mob.r2D.velocity);
						Player.instance.Keke(angle);
						Explode(DestroyedBy.HIT_MOB_WHILE_PROJECTILE, r2D.velocity);
					} else { //Mob not in impact
						// Judged by the other mob's breakSpeed: a hard enough hit pushes and
						// explodes it and this mob survives; otherwise this mob explodes.
						if (impactForce.magnitude > mob.breakSpeed) {
							mob.r2D.AddForce(-direction * r2D.velocity.magnitude, ForceMode2D.Impulse);
							mob.Explode(DestroyedBy.EXPLODED_BY_MOB, mob.r2D.velocity);
						} else {
							Player.instance.Keke(angle);
							Explode(DestroyedBy.HIT_MOB_WHILE_PROJECTILE, r2D.velocity);
						}
					}
				} else { //Kaepora
					Player.instance.Punch(angle);
					Explode(DestroyedBy.HIT_KT_WHILE_PROJECTILE, r2D.velocity);
				}
			}
		} else { //Not projectile
			// Strong impacts do something only when the other body has a rigidbody.
			if (impactForce.magnitude > breakSpeed) {
				if (hitRigidbody != null) {
					float magnitude = hitRigidbody.velocity.magnitude;
					if (isFreezed && hitKaepora) {
						// A frozen mob hit by the player gets an impulse of at least 500.
						magnitude = Mathf.Max(500f, magnitude);
					}
					if (isFreezed) {
						Unfreeze();
					}
					r2D.AddForce(direction * magnitude, ForceMode2D.Impulse);
					if (hitKaepora) { //Hit by Kaepora in sonic mode
						Player.instance.Punch(angle);
						FMODUtils.Play(hitSnd, true, "combo", GameState.instance.combo, this.transform);
						Explode(DestroyedBy.EXPLODED_BY_KT, r2D.velocity);
					} else { //Mob
						Explode(DestroyedBy.EXPLODED_BY_MOB, r2D.velocity);
					}
				}
			} else {
				// A soft hit from the player pushes by punchIntensity plus player speed and turns
				// the mob into a projectile if the result passes breakSpeed.
				if (hitKaepora) { //Hit by Kaepora in normal mode
					punchedByPlayer = true;
					float intensity = Player.instance.punchIntensity + Player.instance.r2D.velocity.magnitude;
					if (isFreezed) {
						Unfreeze();
						intensity = Mathf.Max(intensity, 500f);
					}
					r2D.AddForce(direction * intensity, ForceMode2D.Impulse);
					if (r2D.velocity.magnitude > breakSpeed && SetProjectile()) {
						kickedByPlayer = true;
					}
					FMODUtils.Play(hitSnd, true, "combo", GameState.instance.combo, this.transform);
					Player.instance.Kick(angle, isProjectile);
				} else {
					//Hit a wall
					Mob mob = hit.GetComponent<Mob>();
					// A soft contact with anything else matters only if the other mob is a
					// projectile, which then explodes.
					if (mob != null && mob.isProjectile) {
						mob.Explode(DestroyedBy.HIT_MOB_WHILE_PROJECTILE, mob.r2D.velocity);
					}
				}
			}
		}
	}

	protected virtual void LateUpdate() {
		if (firePreview != null) firePreview.Update();

		bool connected = Shoot.instance.IsConnectedTo(transform);
		if (connected)
		{
			// Crosses the 3-second mark at most once per hook: 2.99 + 0.02 counts, and the next
			// frame starts above 3.
			if (hookDuration < 3 && hookDuration + Time.deltaTime > 3)
				Achievments.Add(Achievments.bananaDanse);

			hookDuration += Time.deltaTime;
		}

		// Clearing in LateUpdate, after the exit callbacks, keeps the flag for the rest of the
		// frame in which the contact ended.
		if (removePunchedByPlayerOnLateUpdate) punchedByPlayer = false;
		removePunchedByPlayerOnLateUpdate = false;
		previousVelocity = r2D.velocity;

		if (isProjectile)
		{
			if (!connected)
			{
				projectileDuration += Time.deltaTime;
			}

			// A projectile that has stopped or flown more than 5 seconds unhooked explodes.
			if (previousVelocity.EqualTo(Vector2.zero) || projectileDuration > 5f)
			{
				Explode(DestroyedBy.HIT_WALL_WHILE_PROJECTILE, Vector2.down);
			}
		}

		if (!apparitionCompleted) {
			// Apparition ends when the base animator layer leaves the apparition state, which
			// turns physics and colliders on.
			if (!animator.GetCurrentAnimatorStateInfo(0).IsName(APPARITION_ANIMATION_NAME)) {
				ApparitionComplete();
			}
		}
	}
	#endregion

	public virtual void Explode(DestroyedBy destroyedBy, Vector2 force) {
		// Several hits in one frame can reach here before Destroy takes effect; the flag makes
		// sure only one collects and spawns pieces.
		if (isExploded) return;

		isExploded = true;

		//Abandon the grab
		if (Shoot.instance.IsConnectedTo(this.transform)) Player.instance.StopHook(false);

		//Create the pieces
		(Instantiate(pieces, transform.localPosition, transform.localRotation) as Pieces).Init(force.normalized * Mathf.Clamp(force.magnitude, impactMinStrength, impactMaxStrength));
		Camera2D.instance.Shake(explosionShakeDuration, explosionShakeIntensity, explosionShakeSmooth, transform.position);
		GameState.instance.Collect(this, destroyedBy);

		if (destroyedBy == DestroyedBy.HIT_MOB_WHILE_PROJECTILE || destroyedBy == DestroyedBy.HIT_WALL_WHILE_PROJECTILE) {
			// A kick already played hitSnd, so projectile endings skip it for kicked mobs.
			if (!kickedByPlayer) {
				FMODUtils.Play(hitSnd, true,"combo", GameState.instance.combo, transform);
			}
		}
		FMODUtils.Play(deathSnd, false, "combo", GameState.instance.combo, transform);
		FMODUtils.Play(Sounds.uiScoreCombo, false, "combo", GameState.instance.combo, transform);

		// Analytics are sent only while the player is alive; SELF_KILLED_ON_KT and NINJA keep the
		// default Punch.
		if (!Player.instance.IsDead()) {
			BananaDeath death = BananaDeath.Punch;
			switch (destroyedBy) {
				case DestroyedBy.HIT_WALL_WHILE_PROJECTILE:
				case DestroyedBy.HIT_MOB_WHILE_PROJECTILE:
				case DestroyedBy.HIT_KT_WHILE_PROJECTILE:
					death = BananaDeath.Collision;
					break;
				case DestroyedBy.EXPLODED_BY_MOB:
					death = BananaDeath.Mob;
					if (!(this is WalkingMob)) {
						Achievments.Add(Achievments.bananaception);
					}
					break;
				case DestroyedBy.EXPLODED_BY_KT:
					death = Player.instance.isInSonicMode ? BananaDeath.Sonic : BananaDeath.Punch;
					break;
				case DestroyedBy.SELF_KILLED_ON_WALL:
				case DestroyedBy.SELF_KILLED_ON_MOB:
					death = BananaDeath.Suicide;
					break;
			}
			KPI.BananaKill(Player.instance.id, GetBananaType(), (int)death, GameState.instance.level);
		}

		Destroy(gameObject);
	}

	public override void ApplyShockwave(Vector2 force) {
		base.ApplyShockwave(force);
		// A shockwave strong enough turns the mob into a projectile.
		if (r2D.velocity.magnitude > breakSpeed) {
			SetProjectile();
		}
	}

	public virtual bool Freeze() {
		r2D.isKinematic = true;
		isFreezed = true;
		return true;
	}
	public virtual void Unfreeze() {
		r2D.isKinematic = false;
		isFreezed = false;
	}

	protected virtual void ApparitionComplete() {
		apparitionCompleted = true;
		r2D.isKinematic = false;

		// Turns on every Collider2D on this object.
		foreach (var item in GetComponents<Collider2D>()) {
			item.enabled = true;
		}
	}

	protected virtual void OnDestroy() {
		// Lets the loop fade, then releases the handle and nulls it so it is released only once.
		if (m_projectile != null) {
			m_projectile.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			m_projectile.release();
			m_projectile = null;
		}
	}
}
