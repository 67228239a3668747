/*
 * Debris from a destroyed object. Awake moves it under the camera's parent. Init throws every
 * child rigidbody outward from a base velocity and spins all of them except the explosion child.
 * If blink is set, a coroutine then flashes the pieces with falling alpha before destroying the
 * object. Reset stops that coroutine and destroys the object at once.
 */
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

public class Pieces : Resetable {

	public Transform explosion;

	public bool blink = true;

	/// <summary>
	/// Wait in seconds before each blink step: one long pause first, then quick toggles.
	/// </summary>
	private static readonly float[] blinks = { 1, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f, 0.03f };

	private void Awake() {
		transform.SetParent(Camera2D.instance.transform.parent);
	}

	public void Init(Vector2 velocity) {
		// The random spread per axis is half the speed. Velocity (4, 0) gives an x impulse between
		// 2 and 6 and a y impulse between -2 and 2.
		float explosionVelocity = velocity.magnitude * 0.5f;
		foreach (Rigidbody2D rigidbody in GetComponentsInChildren<Rigidbody2D>()) {
			//Velocity
			rigidbody.AddForce(new Vector2(velocity.x + Random.Range(-explosionVelocity, explosionVelocity), velocity.y + Random.Range(-explosionVelocity, explosionVelocity)), ForceMode2D.Impulse);
			if (rigidbody.transform == explosion) {
				continue;
			}
			//Rotation
			rigidbody.AddTorque(Random.Range(-80f, 80f), ForceMode2D.Impulse);
		}

		// The explosion child gets no torque; instead it starts at a random angle.
		explosion.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));

		if (blink) {
			StartCoroutine(Vanish());
		}
	}

	private IEnumerator Vanish() {
		bool visible = true;
		int count = 0;
		// Visibility flips after each wait. Hidden steps set alpha to 0, and shown steps set it to
		// the share of steps left. With L entries, the first wait hides the pieces and the second
		// shows them at alpha (L - 2) / L.
		foreach (float blink in blinks) {
			yield return new WaitForSeconds(blink);
			visible = !visible;
			count++;
			alpha = visible ? (float)(blinks.Length - count) / blinks.Length : 0;
		}

		Destroy(gameObject);
	}

	private float alpha {  set {
			foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>()) {
				// The explosion sprite keeps its own alpha while the pieces blink.
				if (sprite.transform == explosion) {
					continue;
				}
				Color spriteColor = sprite.color;
				sprite.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, value);
			}
		}
	}

	public override void Reset() {
		StopAllCoroutines();
		Destroy(gameObject);
	}

}
