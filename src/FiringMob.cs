using UnityEngine;

/// <summary>
/// Base of the walking and targeting mobs: aims at the player inside its line of sight with its
/// preview, fires its fire prefab from its fire point on the animation's Fire event, and tumbles
/// toward its velocity once knocked into a projectile.
/// </summary>
public abstract class FiringMob : Mob
{
	#region CONSTANTS
	private const float projectileGravity = 3f;
	#endregion

	#region VARIABLES
	public Fire fire;
	public Transform firePlaceHolder;
	public float fireCooldown = 1.5f;
	protected float fireAngle;
	protected float cooldownTimer;
	protected bool fired;
	private Rect lineOfSight;
	#endregion

	#region PROPERTIES
	protected abstract Sounds firePreSnd { get; }
	protected abstract Sounds fireSnd { get; }
	protected abstract Rect los { get; }
	protected abstract float firingAngleMin { get; }
	protected abstract float firingAngleMax { get; }

	/// <summary>
	/// A live preview follows the player and its shot leaves straight ahead.
	/// </summary>
	private bool dynamicFire { get { return firePreview is DynamicFirePreview; } }

	bool isFiring;
	/// <summary>
	/// As in FlyingMob: only a real change shows or hides the preview; clearing it restarts the
	/// cooldown.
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

	protected override void Awake()
	{
		base.Awake();
		lineOfSight = los;
		cooldownTimer = fireCooldown;
		fired = false;
	}

	/// <summary>
	/// Cooldown over, on screen, the player in its line of sight and no wall between them.
	/// </summary>
	protected bool CanFire() {
		if (cooldownTimer > 0f || !Camera2D.instance.IsVisible(transform) || !vision.Contains(Player.instance.transform.position)) {
			return false;
		}
		Vector3 playerDelta = Player.instance.transform.position - transform.position;
		RaycastHit2D hit = Physics2D.Raycast(transform.position, playerDelta.normalized, playerDelta.magnitude, 1 << LayerMask.NameToLayer("Map"));
		return hit.transform == null;
	}

	/// <summary>
	/// A projectile turns toward its velocity, or points at the hook while hooked.
	/// </summary>
	protected void Tumble(float lerpSpeed) {
		Vector2 heading = isConnected ? (Shoot.instance.FirstPoint() - transform.position).To2D().normalized : r2D.velocity.normalized;
		Quaternion rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(heading.y, heading.x) * Mathf.Rad2Deg + (lookingRight ? 180f : 0f));
		transform.localRotation = isConnected ? rotation : Quaternion.Lerp(transform.localRotation, rotation, lerpSpeed * Time.deltaTime);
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
	/// Animation event: the shot leaves along the angle captured when firing started, or straight
	/// ahead with a live preview.
	/// </summary>
	protected virtual void Fire() {
		if (fire != null) (Instantiate(fire, firePlaceHolder.transform.position, Quaternion.Euler(0f, 0f, dynamicFire ? (lookingRight ? 0f : 180f) : fireAngle * Mathf.Rad2Deg)) as Fire).OverrideOwner(GetBananaType());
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
		r2D.velocity = Vector2.zero;
		return true;
	}
}
