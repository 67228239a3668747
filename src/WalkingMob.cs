using UnityEngine;

/// <summary>
/// Base for ground enemies that patrol the floor, turn at walls, stop and aim when the player is in
/// their line of sight, fire on their animation's Fire event, and tumble once knocked into a
/// projectile.
/// </summary>
public abstract class WalkingMob : Mob
{
	#region CONSTANTS
	private const float projectileGravity = 3f;
	#endregion

	#region VARIABLES
	public Fire fire;
	public Transform firePlaceHolder;
	protected float fireAngle;
	public float speed = 20f;
	public float walkTime = 2f;
	public float pauseTime = 1f;
	public float fireCooldown = 1.5f;
	private Rect lineOfSight;
	private bool fired;
	private float cooldownTimer;
	private State currentState;
	private float stateTimer;
	#endregion

	#region PROPERTIES
	protected abstract float rotationLerpSpeed { get; }
	protected abstract Sounds firePreSnd { get; }
	protected abstract Sounds fireSnd { get; }
	protected abstract Rect los { get; }
	protected abstract float firingAngleMin { get; }
	protected abstract float firingAngleMax { get; }

	protected enum State { Idle, Moving }

	bool isFiring;
	/// <summary>
	/// As in FlyingMob: only a real change shows or hides the preview; clearing it restarts the
	/// pause and the cooldown.
	/// </summary>
	protected virtual bool firing {
		get { return isFiring; }
		set {
			if (isFiring == value) return;
			isFiring = value;
			animator.SetBool("Fire", value);
			if (isFiring) {
				// Captured once, so the shot leaves along the angle the preview showed.
				fireAngle = firingAngle;
				if (firePreview != null) firePreview.Start(fireAngle);
				FMODUtils.Play(firePreSnd, true, this.transform);
			} else {
				currentState = State.Idle;
				animator.SetBool("Run", false);
				stateTimer = pauseTime;
				cooldownTimer = fireCooldown;
				if (firePreview != null) firePreview.Stop();
			}
		}
	}

	/// <summary>
	/// From firingAngleMin next to the mob to firingAngleMax at the reach of its line of sight,
	/// mirrored when facing left. Returned in radians.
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
	/// The line-of-sight rect in front of the mob, mirrored when it faces left.
	/// </summary>
	protected virtual Rect vision {
		get { return new Rect(lookingRight ? transform.position.x + lineOfSight.x : transform.position.x - lineOfSight.width - lineOfSight.x, transform.position.y + lineOfSight.y, lineOfSight.width, lineOfSight.height); }
	}
	#endregion

	#region UNITY
	protected override void Awake()
	{
		base.Awake();
		lineOfSight = los;
		cooldownTimer = fireCooldown;
		fired = false;
		currentState = State.Idle;
		stateTimer = pauseTime;
		lookingRight = Random.value > 0.5f;
	}

	protected virtual void Update()
	{
		// Frozen or still appearing.
		if (r2D.isKinematic) {
			return;
		}
		cooldownTimer -= Time.deltaTime;

		if (!isProjectile && r2D.velocity.magnitude > breakSpeed && SetProjectile()) {
			if (!Mathf.Approximately(r2D.velocity.x, 0f)) {
				lookingRight = r2D.velocity.x < 0f;
			}
		}

		if (isProjectile) {
			// Tumbles toward its velocity, or points at the hook while hooked.
			Vector2 heading = isConnected ? (Shoot.instance.FirstPoint() - transform.position).To2D().normalized : r2D.velocity.normalized;
			Quaternion rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg + (lookingRight ? 180f : 0f));
			transform.localRotation = isConnected ? rotation : Quaternion.Lerp(transform.localRotation, rotation, rotationLerpSpeed * Time.deltaTime);
			return;
		}

		Vector3 playerDelta = Player.instance.transform.position - transform.position;
		if (isConnected) {
			// Hooked: the tongue pulls it, it neither walks nor aims.
			firing = false;
		} else if (firing) {
			r2D.velocity = new Vector2(0f, r2D.velocity.y);
			if (!fired && !Camera2D.instance.IsVisible(transform)) {
				firing = false;
			}
		} else if (CanFire(playerDelta)) {
			firing = true;
			r2D.velocity = new Vector2(0f, r2D.velocity.y);
		} else {
			stateTimer -= Time.deltaTime;
			if (stateTimer < 0f) {
				if (currentState == State.Idle) {
					lookingRight = Random.value > 0.5f;
					currentState = State.Moving;
					animator.SetBool("Run", true);
					stateTimer = walkTime;
				} else {
					currentState = State.Idle;
					animator.SetBool("Run", false);
					stateTimer = pauseTime;
				}
			} else if (currentState == State.Moving && Mathf.Abs(r2D.velocity.x) < 0.1f && stateTimer < walkTime - 0.1f) {
				// Stopped while walking: a wall is in the way, so it turns round.
				lookingRight = !lookingRight;
			}
			r2D.velocity = new Vector2(currentState == State.Idle ? 0f : (lookingRight ? speed : -speed), r2D.velocity.y);
		}
	}
	#endregion

	/// <summary>
	/// Cooldown over, on screen, the player in its line of sight and no wall between them.
	/// </summary>
	private bool CanFire(Vector3 playerDelta) {
		if (cooldownTimer > 0f || !Camera2D.instance.IsVisible(transform) || !vision.Contains(Player.instance.transform.position)) {
			return false;
		}
		RaycastHit2D hit = Physics2D.Raycast(transform.position, playerDelta.normalized, playerDelta.magnitude, 1 << LayerMask.NameToLayer("Map"));
		return hit.transform == null;
	}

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
	/// Animation event: the shot leaves along the angle captured when firing started.
	/// </summary>
	protected virtual void Fire() {
		if (fire != null) (Instantiate(fire, firePlaceHolder.transform.position, Quaternion.Euler(0f, 0f, fireAngle * Mathf.Rad2Deg)) as Fire).OverrideOwner(GetBananaType());
		FMODUtils.Play(fireSnd, false, transform);
		if (firePreview != null) firePreview.Stop();
		fired = true;
	}

	/// <summary>
	/// Animation event at the end of the firing clip.
	/// </summary>
	protected virtual void FireComplete() {
		firing = false;
		fired = false;
	}

	public override bool Freeze() {
		base.Freeze();
		firing = false;
		currentState = State.Idle;
		animator.SetBool("Run", false);
		stateTimer = 0f;
		r2D.velocity = Vector2.zero;
		return true;
	}
}
