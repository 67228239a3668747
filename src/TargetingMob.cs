using UnityEngine;

/// <summary>
/// Base for flying enemies that go to the player's position plus their delta (mirrored to the side
/// they are on), hold there, and fire whenever their cooldown has run down and the player is in
/// sight.
/// </summary>
public abstract class TargetingMob : Mob
{
	#region CONSTANTS
	private const float rotationLerpSpeed = 2.5f;
	private const float projectileGravity = 3f;
	private const float arrivalDistance = 2f;
	#endregion

	#region VARIABLES
	public Fire fire;
	public Transform firePlaceHolder;
	protected float fireAngle;
	public float speed = 30f;
	public float lerpSpeed = 0.5f;
	public float highLerpSpeed = 60f;
	public float fireCooldown = 3f;
	protected float cooldownTimer;
	private Rect lineOfSight;
	private bool fired;
	private bool dynamicFire;
	#endregion

	#region PROPERTIES
	protected abstract Sounds firePreSnd { get; }
	protected abstract Sounds fireSnd { get; }
	protected abstract Rect los { get; }
	protected abstract float firingAngleMin { get; }
	protected abstract float firingAngleMax { get; }
	/// <summary>Where the mob holds, from the player, on the side it is on.</summary>
	protected abstract Vector2 delta { get; }
	/// <summary>Whether the animator has an idle state for holding in place.</summary>
	protected abstract bool hasIdle { get; }

	bool isFiring;
	protected virtual bool firing {
		get { return isFiring; }
		set {
			if (isFiring == value) return;
			isFiring = value;
			animator.SetBool("Fire", value);
			if (isFiring) {
				fireAngle = firingAngle;
				if (firePreview != null) {
					if (dynamicFire) firePreview.Start(); else firePreview.Start(fireAngle);
				}
				FMODUtils.Play(firePreSnd, true, this.transform);
			} else {
				cooldownTimer = fireCooldown;
				if (firePreview != null) firePreview.Stop();
			}
		}
	}

	/// <summary>
	/// Between the two angles by horizontal distance, mirrored when facing left, in radians.
	/// </summary>
	protected virtual float firingAngle {
		get {
			float xDistance = Mathf.Abs(Player.instance.transform.position.x - transform.position.x);
			float maxXDistance = Mathf.Max(Mathf.Abs(lineOfSight.x), Mathf.Abs(lineOfSight.x + lineOfSight.width));
			float angle = firingAngleMin + Mathf.Clamp01(xDistance / maxXDistance) * (firingAngleMax - firingAngleMin);
			return (lookingRight ? angle : 180f - angle) * Mathf.Deg2Rad;
		}
	}

	protected virtual Rect vision {
		get { return new Rect(lookingRight ? transform.position.x + lineOfSight.x : transform.position.x - lineOfSight.width - lineOfSight.x, transform.position.y + lineOfSight.y, lineOfSight.width, lineOfSight.height); }
	}

	/// <summary>
	/// The player's position plus delta, on the mob's side of the player.
	/// </summary>
	protected Vector2 target {
		get {
			Vector2 d = delta;
			if (mobIsleft) d.x = -d.x;
			return Player.instance.transform.position.To2D() + d;
		}
	}
	#endregion

	#region UNITY
	protected override void Awake()
	{
		base.Awake();
		dynamicFire = firePreview is DynamicFirePreview;
		lineOfSight = los;
		cooldownTimer = fireCooldown;
		fired = false;
	}

	protected virtual void Update()
	{
		if (r2D.isKinematic) {
			return;
		}
		cooldownTimer -= Time.deltaTime;

		if (!isProjectile && r2D.velocity.magnitude > breakSpeed) {
			SetProjectile();
		}

		if (isProjectile) {
			Vector2 heading = isConnected ? (Shoot.instance.FirstPoint() - transform.position).To2D().normalized : r2D.velocity.normalized;
			Quaternion rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg + (lookingRight ? 180f : 0f));
			transform.localRotation = isConnected ? rotation : Quaternion.Lerp(transform.localRotation, rotation, rotationLerpSpeed * Time.deltaTime);
			return;
		}

		// Faces the player.
		lookingRight = mobIsleft;
		Vector2 toTarget = target - transform.position.To2D();
		bool holding = toTarget.magnitude < arrivalDistance;
		if (hasIdle) {
			animator.SetBool("Idle", holding);
		}
		ChangeVelocity(firing || holding ? Vector2.zero : toTarget.normalized * Mathf.Min(speed, toTarget.magnitude * 4f));

		Vector3 playerDelta = Player.instance.transform.position - transform.position;
		if (firing) {
			if (!fired && !Camera2D.instance.IsVisible(transform)) {
				firing = false;
			}
		} else if (cooldownTimer <= 0f && Camera2D.instance.IsVisible(transform) && vision.Contains(Player.instance.transform.position)) {
			RaycastHit2D hit = Physics2D.Raycast(transform.position, playerDelta.normalized, playerDelta.magnitude, 1 << LayerMask.NameToLayer("Map"));
			if (hit.transform == null) {
				firing = true;
			}
		}
	}
	#endregion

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
	/// Animation event. A live preview fires straight ahead, a fixed one along its angle.
	/// </summary>
	protected virtual void Fire() {
		if (fire != null) (Instantiate(fire, firePlaceHolder.transform.position, Quaternion.Euler(0f, 0f, dynamicFire ? (lookingRight ? 0f : 180f) : fireAngle * Mathf.Rad2Deg)) as Fire).OverrideOwner(GetBananaType());
		FMODUtils.Play(fireSnd, false, transform);
		if (firePreview != null) firePreview.Stop();
		fired = true;
	}

	protected virtual void FireComplete() {
		firing = false;
		fired = false;
	}

	/// <summary>
	/// Hooked mobs change speed slowly, free ones quickly.
	/// </summary>
	protected virtual void ChangeVelocity(Vector2 targetVelocity) {
		r2D.velocity = Vector2.MoveTowards(r2D.velocity, targetVelocity, Time.deltaTime * (isConnected ? lerpSpeed : highLerpSpeed));
	}

	public override bool Freeze() {
		base.Freeze();
		firing = false;
		r2D.velocity = Vector2.zero;
		return true;
	}
}
