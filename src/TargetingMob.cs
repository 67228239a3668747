using UnityEngine;

/// <summary>
/// Base for flying enemies that go to the player's position plus their delta (mirrored to the side
/// they are on), hold there, and fire whenever their cooldown has run down and the player is in
/// sight.
/// </summary>
public abstract class TargetingMob : FiringMob
{
	#region CONSTANTS
	private const float rotationLerpSpeed = 2.5f;
	private const float arrivalDistance = 2f;
	#endregion

	#region VARIABLES
	public float speed = 30f;
	public float lerpSpeed = 0.5f;
	public float highLerpSpeed = 60f;
	#endregion

	#region PROPERTIES
	/// <summary>Where the mob holds, from the player, on the side it is on.</summary>
	protected abstract Vector2 delta { get; }
	/// <summary>Whether the animator has an idle state for holding in place.</summary>
	protected abstract bool hasIdle { get; }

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
			Tumble(rotationLerpSpeed);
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

		if (firing) {
			if (!fired && !Camera2D.instance.IsVisible(transform)) {
				firing = false;
			}
		} else if (CanFire()) {
			firing = true;
		}
	}
	#endregion

	/// <summary>
	/// Hooked mobs change speed slowly, free ones quickly.
	/// </summary>
	protected virtual void ChangeVelocity(Vector2 targetVelocity) {
		r2D.velocity = Vector2.MoveTowards(r2D.velocity, targetVelocity, Time.deltaTime * (isConnected ? lerpSpeed : highLerpSpeed));
	}
}
