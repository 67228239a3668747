/*
 * Pushes rigidbodies that hit a bumper, through either solid collisions or trigger overlaps, and
 * can cut the player's rope on contact. Both entry points build a candidate velocity and a force,
 * then Apply picks the outcome from mode, plays the bump animation and plays the sound.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Bumper : MonoBehaviour {
	public enum BumperMode {
		FIXED_ANGLE_AND_FIXED_VELOCITY,
		DYNAMIC_ANGLE_AND_FIXED_VELOCITY,
		FIXED_ANGLE_AND_DYNAMIC_VELOCITY,
		DYNAMIC_ANGLE_AND_DYNAMIC_VELOCITY
	}
	public bool breakRope;
	[Range(0, 400)]
	public float intensity = 3;
	public BumperMode mode = BumperMode.FIXED_ANGLE_AND_DYNAMIC_VELOCITY;

	/// <summary>
	/// Unit vector along the object's z rotation, scaled by intensity; at 90 degrees and intensity
	/// 3 it is (0, 3).
	/// </summary>
	Vector2 direction {
		get {
			float radAngle = Mathf.Deg2Rad * transform.rotation.eulerAngles.z;
			return new Vector3(Mathf.Cos(radAngle), Mathf.Sin(radAngle), 0) * intensity;
		}
	}

	private Animator animator;

	void Awake() {
		UpdateLayer();
		animator = GetComponent<Animator>();
	}

	void OnCollisionEnter2D(Collision2D collision) {
		if(this.breakRope && collision.transform == Player.instance.transform) {
			Player.instance.StopHook(true);
		}
		Rigidbody2D r2d = collision.rigidbody;
		// Keeps the body's travel direction but adds the impact speed to its current speed, and
		// pushes along the negated contact normal.
		Apply(r2d, r2d.velocity.normalized * (r2d.velocity.magnitude + collision.relativeVelocity.magnitude), collision.contacts[0].normal * -intensity);
	}

	void OnTriggerEnter2D(Collider2D col) {
		if(col.isTrigger) {
			return;
		}

		if(this.breakRope && col.transform == Player.instance.transform) {
			Player.instance.StopHook(true);
		}

		Rigidbody2D r2d = col.GetComponent<Rigidbody2D>();
		Vector2 dir = direction;

		Apply(r2d, Vector2.Reflect(r2d.velocity, dir.normalized), dir);
	}

	void Apply(Rigidbody2D r2d, Vector2 velocity, Vector2 force) {
		animator.SetTrigger("bump");
		FMODUtils.Play(Sounds.envBumper, false, this.transform);
		switch(mode) {
		case BumperMode.FIXED_ANGLE_AND_FIXED_VELOCITY:
			r2d.velocity = force;
			break;
		case BumperMode.DYNAMIC_ANGLE_AND_FIXED_VELOCITY:
			r2d.velocity = (velocity + force).normalized * intensity;
			break;
		case BumperMode.FIXED_ANGLE_AND_DYNAMIC_VELOCITY:
			// For example, a force of length 3 and an incoming speed of 5 give a speed of 8 along
			// the force.
			r2d.velocity = force.normalized * (force.magnitude + velocity.magnitude);
			break;
		case BumperMode.DYNAMIC_ANGLE_AND_DYNAMIC_VELOCITY:
			r2d.velocity = velocity + force;
			break;
		}
	}

	void UpdateLayer() {
		Collider2D col = GetComponent<Collider2D>();
		if(col != null) {
			gameObject.layer = LayerMask.NameToLayer(col.isTrigger ? "TriggerBumper" : "Map");
		}
	}
}
