/*
 * Floating score number. Init sets its text, scale factor and color tier, then Update fades,
 * scales and lifts it by three curves over duration seconds, and destroys it once the timer passes
 * duration. Awake must run before Init, because Init multiplies the scale that Awake captures.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class MobScore : Resetable {

	public AnimationCurve alphaTween;
	public AnimationCurve scaleTween;
	public AnimationCurve positionTween;

	public float directionY;
	public float duration;

	public Color lowColor;
	public Color normalColor;
	public Color highColor;
	public Color veryHighColor;

	private Text text;
	private float timer;

	private float initialY;
	private Vector3 initialScale;

	private void Awake() {
		//Para a mobScore n ficar de fora do vídeo quando gravar
		transform.SetParent(Camera2D.instance.transform.parent);

		text = GetComponent<Text>();
		initialY = transform.position.y;
		initialScale = transform.localScale;
	}

	private void Update() {
		// The check comes before the timer grows, so the last frame drawn uses the clamped ratio 1
		// and removal happens on the next frame.
		if (timer > duration) {
			Destroy(gameObject);
			return;
		}
		timer += Time.deltaTime;

		float ratio = Mathf.Clamp01(timer / duration);

		Color color = text.color;
		color.a = alphaTween.Evaluate(ratio);
		text.color = color;

		text.transform.localScale = initialScale * scaleTween.Evaluate(ratio);

		Vector3 position = text.transform.position;
		position.y = initialY + positionTween.Evaluate(ratio) * directionY;
		text.transform.position = position;

	}

	public void Init(int value, float scale, int size) {
		text.text = value.ToString(CultureInfo.InvariantCulture);
		initialScale *= scale;
		// Size picks one of four colors, and any other value keeps the Text's current color. Only
		// the RGB part lasts, because Update overwrites alpha every frame.
		switch (size) {
			case 0: text.color = lowColor; break;
			case 1: text.color = normalColor; break;
			case 2: text.color = highColor; break;
			case 3: text.color = veryHighColor; break;
		}
	}

	public override void Reset() {
		Destroy(gameObject);
	}
}
