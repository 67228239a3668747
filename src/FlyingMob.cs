/*
 * Drives an airborne enemy that wanders left and right, stops to shoot at the player when it can
 * see them, and becomes a tumbling projectile once it is knocked fast enough. Each Update first
 * checks whether speed has passed breakSpeed, then either steers the projectile along its heading
 * or runs the wander and firing logic. The firing property is the one switch for shooting: turning
 * it on starts the preview and pre-fire sound, and turning it off resets the wander cycle and
 * cooldown. Fire spawns the shot and sets fired, which stops OnFiring's cancel checks until
 * FireComplete clears both flags.
 */
using UnityEngine;

public abstract class FlyingMob : Mob
{
	#region CONSTANTS
	/// <summary>
	/// This is the interpolation rate per second for a free-flying projectile's rotation; at 60 fps
	/// each frame moves about 4% of the remaining angle.
	/// </summary>
	private const float rotationLerpSpeed = 2.5f;
	/// <summary>
	/// Gravity scale applied once, when the mob turns into a projectile.
	/// </summary>
	private const float projectileGravity = 3f;
	#endregion

	#region VARIABLES
	public Fire fire;
	public Transform firePlaceHolder;
	/// <summary>
	/// Radians, fixed when a non-dynamic fire starts, so that the shot in Fire follows the same
	/// angle the preview showed.
	/// </summary>
	private float fireAngle;
	public float speed = 50f;
	public float lerpSpeed = 0.5f;
	/// <summary>
	/// ChangeVelocity uses lerpSpeed while hooked and this much faster rate otherwise.
	/// </summary>
	public float highLerpSpeed = 250f;
	public float walkTime = 1f;
	public float pauseTime = 1f;
	public float fireCooldown = 0.5f;
	/// <summary>
	/// Copied from los once in Awake; its offsets are for a mob facing right and vision mirrors
	/// them.
	/// </summary>
	private Rect lineOfSight;
	private bool fired;
	#endregion

	#region PROPERTIES
	protected abstract Sounds firePreSnd { get; }
	protected abstract Sounds fireSnd { get; }
	protected abstract Rect los { get; }
	protected abstract float firingAngleMin { get; }
	protected abstract float firingAngleMax { get; }

	bool isFiring;
	/// <summary>
	/// Setting the value it already has does nothing, so calling this every frame never restarts
	/// the preview or sound and never resets the timers.
	/// </summary>
	protected virtual bool firing {
		get { return isFiring; }
		set {
			if (isFiring == value) return;
			isFiring = value;
			animator.SetBool("Fire", value);
			if (isFiring && firePreview != null) {
				if (dynamicFire) {
					firePreview.Start();
				} else {
					fireAngle = firingAngle;
					firePreview.Start(fireAngle);
				}
				FMODUtils.Play(firePreSnd, true, this.transform);
			} else if (!isFiring) {
				currentState = State.Idle;
				animator.SetBool("Run", false);
				stateTimer = pauseTime;
				cooldownTimer = fireCooldown;
				if (firePreview != null) {
					firePreview.Stop();
				}
			}
		}
	}

	/// <summary>
	/// Scales the angle by horizontal distance to the player. Example: lineOfSight x 20, width 100
	/// gives a max of 120; a player 60 away gives 0.5; with min 10 and max 50 that is 30°, or 150°
	/// when facing left, returned in radians.
	/// </summary>
	protected virtual float firingAngle {
		get {
			float xDistance = Mathf.Abs(Player.instance.transform.position.x - transform.position.x);
			float maxXDistance = Mathf.Max(Mathf.Abs(lineOfSight.x), Mathf.Abs(lineOfSight.x + lineOfSight.width));
			float angle = firingAngleMin + Mathf.Clamp01(xDistance / maxXDistance) * (firingAngleMax - firingAngleMin);
			return (lookingRight ? angle : 180f - angle) * Mathf.Deg2Rad;
		}
	}

	/// <summary>
	/// Mirrors lineOfSight to the facing side. Example: at x 0 with offset 20 and width 100, facing
	/// right covers 20 to 120, facing left covers -120 to -20.
	/// </summary>
	protected virtual Rect vision {
		get { return new Rect(lookingRight ? transform.position.x + lineOfSight.x : transform.position.x - lineOfSight.width - lineOfSight.x, transform.position.y + lineOfSight.y, lineOfSight.width, lineOfSight.height); }
	}

	float cooldownTimer;

	private State currentState;
	private float stateTimer;

	protected enum State { Idle, Moving }

	private bool dynamicFire; //Did we want a dynamic fire preview?
	#endregion

	#region UNITY
	protected override void Awake()
	{
		base.Awake();
		// Must follow base.Awake, which assigns firePreview.
		dynamicFire = firePreview is DynamicFirePreview;
		lineOfSight = los;
		cooldownTimer = fireCooldown;
		fired = false;
		currentState = State.Idle;
		stateTimer = pauseTime;
		lookingRight = Random.value > 0.5f;
	}
	
    protected virtual void Update()
    {
		// Freeze makes the body kinematic and ApparitionComplete clears it; while it is kinematic
		// nothing here runs, not even the cooldown countdown.
		if (r2D.isKinematic) {
			return;
		}
		cooldownTimer -= Time.deltaTime;

		if (!isProjectile) {
			// SetProjectile returns true only on the first change, so facing is set once, against
			// the horizontal travel, and left as it is if that is near zero.
			if (r2D.velocity.magnitude > breakSpeed && SetProjectile()) {
				if (!Mathf.Approximately(r2D.velocity.x, 0f)) {
					lookingRight = r2D.velocity.x < 0f;
				}
			}
		}

		if (isProjectile) {
			Vector3 shootPoint = Shoot.instance.FirstPoint();
			bool projectile = SetProjectile();
			if (projectile && Mathf.Approximately(r2D.velocity.x, 0f)) {
				lookingRight = r2D.velocity.x < 0f;
			}
			// While hooked the mob points at the rope's first point; in free flight it points
			// along its velocity.
			Vector2 heading = isConnected ? (shootPoint - transform.position).To2D().normalized : r2D.velocity.normalized;
			Quaternion rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg + (lookingRight ? 180f : 0f));
			// Snaps to the heading while hooked and eases toward it otherwise.
			if (isConnected) {
				transform.localRotation = rotation;
			} else {
				transform.localRotation = Quaternion.Lerp(transform.localRotation, rotation, rotationLerpSpeed * Time.deltaTime);
			}
		} else {
			Vector3 playerDelta = Player.instance.transform.position - transform.position;
			if (firing) {
				OnFiring(playerDelta);
			} else {
				// Any failed check blocks firing: cooldown, being on camera, the player inside
				// vision, and no Map collider between them.
				bool canFire = true;

				if (cooldownTimer > 0f) {
					canFire = false;
				} else if (!Camera2D.instance.IsVisible(transform)) {
					canFire = false;
				} else if (!vision.Contains(Player.instance.transform.position)) {
					canFire = false;
				} else {
					// The ray stops at the player's distance and only hits the Map layer, so only
					// level geometry in between blocks the shot.
					RaycastHit2D hit = Physics2D.Raycast(transform.position, playerDelta.normalized, playerDelta.magnitude, 1 << LayerMask.NameToLayer("Map"));
					if (hit.transform != null) {
						canFire = false;
					}
				}

				if (canFire) {
					firing = true;
					r2D.velocity = new Vector2(0f, r2D.velocity.y);
				} else {
					firing = false;
					stateTimer -= Time.deltaTime;
					// Idle lasts pauseTime and Moving lasts walkTime; each new move picks a random
					// direction.
					if (stateTimer < 0f) {
						if (currentState == State.Idle) {
							lookingRight = Random.value > 0.5f;
							currentState = State.Moving;
							animator.SetBool("Run", true);
							stateTimer = walkTime;
							r2D.velocity = new Vector2(lookingRight ? speed : -speed, r2D.velocity.y);
						} else {
							currentState = State.Idle;
							animator.SetBool("Run", false);
							stateTimer = pauseTime;
							r2D.velocity = new Vector2(0f, r2D.velocity.y);
						}
					} else {
						if ((currentState == State.Moving) && (!firing)) {
							// A mob that is moving but has stalled horizontally turns round and
							// bounces back, using the velocity stored in the last LateUpdate.
							if (Mathf.Approximately(r2D.velocity.x, 0f)) {
								lookingRight = !lookingRight;
								r2D.velocity = new Vector2(-previousVelocity.x, previousVelocity.y);
							}
						}

						ChangeVelocity(new Vector2(currentState == State.Idle ? 0f : (lookingRight ? speed : -speed), 0f));
					}
				}
			}
		}
    }
	#endregion

	/// <summary>
	/// Runs its setup only on the first change to projectile; setting firing to false here also
	/// stops the preview and resets the wander state.
	/// </summary>
	protected override bool SetProjectile() {
		if (base.SetProjectile()) {
			firing = false;
			r2D.gravityScale = projectileGravity;
			animator.SetTrigger("Projectile");
			gameObject.layer = LayerMask.NameToLayer("Projectile");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Holds the mob still while firing. Until the shot leaves, it cancels if the mob goes off
	/// camera or, with a dynamic preview, if a wall comes between it and the player.
	/// </summary>
	protected virtual void OnFiring(Vector3 playerDelta) {
		ChangeVelocity(Vector2.zero);
		if (fired) return;
		if (!Camera2D.instance.IsVisible(transform)) {
			firing = false;
		} else if (dynamicFire) {
			RaycastHit2D hit = Physics2D.Raycast(transform.position, playerDelta.normalized, playerDelta.magnitude, 1 << LayerMask.NameToLayer("Map"));
			if (hit.transform != null) {
				firing = false;
			}
		}
	}

	protected virtual void Fire() {
		// A dynamic shot goes straight along the facing (0° or 180°); otherwise it uses the fixed
		// fireAngle, turned into degrees.
		if (fire != null) (Instantiate(fire, firePlaceHolder.transform.position, Quaternion.Euler(0f, 0f, dynamicFire ? (lookingRight ? 0f : 180f) : fireAngle * Mathf.Rad2Deg)) as Fire).OverrideOwner(GetBananaType());
		FMODUtils.Play(fireSnd, false, transform);
		if (firePreview != null) firePreview.Stop();
		fired = true;
	}

	protected virtual void FireComplete() {
		// Setting firing to false runs the setter's reset of state, timers and preview.
		firing = false;
		fired = false;
	}

	protected virtual void ChangeVelocity(Vector2 targetVelocity) {
		// Velocity changes by at most deltaTime times the rate each frame; at dt 0.02 that is 0.01
		// when hooked and 5 otherwise.
		r2D.velocity = Vector2.MoveTowards(r2D.velocity, targetVelocity, Time.deltaTime * (isConnected ? lerpSpeed : highLerpSpeed));
	}

	public override bool Freeze() {
		base.Freeze();
		firing = false;
		currentState = State.Idle;
		animator.SetBool("Run", false);
		// With the timer at 0, the first unfrozen Update that cannot fire pushes it below zero and
		// starts a new move at once.
		stateTimer = 0f;
		r2D.velocity = new Vector2(0f, r2D.velocity.y);
		return true;
	}
}
