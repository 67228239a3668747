using UnityEngine;

/// <summary>
/// Base for ground enemies that patrol the floor, turn at walls, stop and aim when the player is in
/// their line of sight, fire on their animation's Fire event, and tumble once knocked into a
/// projectile.
/// </summary>
public abstract class WalkingMob : FiringMob
{
	#region VARIABLES
	public float speed = 20f;
	public float walkTime = 2f;
	public float pauseTime = 1f;
	private State currentState;
	private float stateTimer;
	#endregion

	#region PROPERTIES
	protected abstract float rotationLerpSpeed { get; }

	protected enum State { Idle, Moving }

	/// <summary>
	/// Stopping a shot also restarts the idle pause.
	/// </summary>
	protected override bool firing {
		get { return base.firing; }
		set {
			bool stopping = base.firing && !value;
			base.firing = value;
			if (stopping) {
				currentState = State.Idle;
				animator.SetBool("Run", false);
				stateTimer = pauseTime;
			}
		}
	}
	#endregion

	#region UNITY
	protected override void Awake()
	{
		base.Awake();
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
			Tumble(rotationLerpSpeed);
			return;
		}

		if (isConnected) {
			// Hooked: the tongue pulls it, it neither walks nor aims.
			firing = false;
		} else if (firing) {
			r2D.velocity = new Vector2(0f, r2D.velocity.y);
			if (!fired && !Camera2D.instance.IsVisible(transform)) {
				firing = false;
			}
		} else if (CanFire()) {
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

	public override bool Freeze() {
		base.Freeze();
		currentState = State.Idle;
		animator.SetBool("Run", false);
		stateTimer = 0f;
		return true;
	}
}
