/*
 * Flies a medal toward a target over duration seconds, with three curves of progress driving
 * position, tilt and scale, then destroys it. Reset destroys it at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Medal : Resetable {

	public AnimationCurve velocityCurve;
	public AnimationCurve scaleCurve;
	public AnimationCurve rotationCurve;

	public float duration = 1;
	public float rotationStrength = 10;

	public IEnumerator Execute(Transform target) {
		float current = 0;
		Vector2 from = transform.transform.position.To2D();
		Vector2 to = target.transform.position.To2D();
		Vector2 delta = to - from;
		float ratio = 0;

		// Each pose is drawn before time advances, so the first frame uses ratio 0 and ratio 1 is
		// never drawn. With duration 1 and 0.3 s frames, poses are drawn at 0, 0.3, 0.6 and 0.9.
		do {
			transform.position = from + velocityCurve.Evaluate(ratio) * delta ;
			transform.rotation = Quaternion.Euler(0, 0, rotationCurve.Evaluate(ratio) * rotationStrength);
			transform.localScale = Vector3.one * scaleCurve.Evaluate(ratio);

			current += Time.deltaTime;
			ratio = current / duration;
			yield return null;
		} while (ratio < 1);

		Destroy(gameObject);
	}

	public override void Reset() {
		Destroy(gameObject);
	}
}
