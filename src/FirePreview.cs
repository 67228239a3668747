/*
 * Animates a LineRenderer as an aiming line whose end width and colors tween over tweenDuration. A
 * preview built without magnitude follows the player: each Update redraws the line from the
 * renderer to the player. One built with magnitude is fixed: Start(radAngle) draws it once at that
 * angle and length. Init must be called first, and the owner must call Update every frame.
 */
using UnityEngine;

public class FirePreview {
	public static readonly Color DEFAULT_START_COLOR_FROM = new Color(1, 1, 0, 1);
	public static readonly Color DEFAULT_START_COLOR_TO = new Color(1, 0, 0, 1);
	public static readonly Color DEFAULT_END_COLOR_FROM = new Color(1, 1, 0, 0.15f);
	public static readonly Color DEFAULT_END_COLOR_TO = new Color(1, 0, 0, 0.15f);
	public static readonly AnimationCurve DEFAULT_WIDTH_CURVE = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1) { inTangent = 2, outTangent = 2 });
	public static readonly AnimationCurve DEFAULT_COLOR_CURVE = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1) { inTangent = 2, outTangent = 2 });
	public const float DEFAULT_START_WIDTH = 0;
	public const float DEFAULT_END_WIDTH_FROM = 12;
	public const float DEFAULT_END_WIDTH_TO = 0.5f;
	public const float DEFAULT_MAGNITUDE = 25;
	
	private readonly float startWidth, endWidthFrom, endWidthTo, tweenDuration;
	private readonly Color startColorFrom, startColorTo, endColorFrom, endColorTo;
	private readonly AnimationCurve widthCurve, colorCurve;
	/// <summary>
	/// Null selects following mode; the matching Start overload throws for the other mode.
	/// </summary>
	private float? magnitude;

	private LineRenderer lineRenderer;
	private float timer;
	private bool flipped;

	public FirePreview(float startWidth, float endWidthFrom, float endWidthTo, float tweenDuration, Color startColorFrom, Color startColorTo, Color endColorFrom, Color endColorTo, AnimationCurve widthCurve, AnimationCurve colorCurve, float? magnitude = null) {
		this.startWidth = startWidth;
		this.endWidthFrom = endWidthFrom;
		this.endWidthTo = endWidthTo;
		this.tweenDuration = tweenDuration;
		this.magnitude = magnitude;
		this.startColorFrom = startColorFrom;
		this.startColorTo = startColorTo;
		this.endColorFrom = endColorFrom;
		this.endColorTo = endColorTo;
		this.widthCurve = widthCurve;
		this.colorCurve = colorCurve;
		this.flipped = false;
	}

	public void Init(LineRenderer lineRenderer) {
		this.lineRenderer = lineRenderer;
		this.lineRenderer.enabled = false;
	}

	public void Start() {
		if(magnitude != null) {
			throw new System.Exception("Cannot start following FirePreview with magnitude!");
		}
		lineRenderer.enabled = true;
		timer = 0;
	}

	public void Start(float radAngle) {
		if(magnitude == null) {
			throw new System.Exception("Cannot start fixed FirePreview without magnitude!");
		}
		
		lineRenderer.enabled = true;
		lineRenderer.SetPosition(0, Vector3.zero);
		// Flip mirrors x here only at start, so flipping a fixed preview takes effect at the next
		// Start; with magnitude 25 and angle 0 the end is at (25, 0), or (-25, 0) when flipped.
		lineRenderer.SetPosition(1, new Vector3(Mathf.Cos(radAngle) * (flipped ? -1 : 1), Mathf.Sin(radAngle), 0) * magnitude.Value);
		timer = 0;
	}

	public void Update() {
		if(lineRenderer.enabled) {
			if(magnitude == null) {
				lineRenderer.SetPosition(0, Vector3.zero);
				var pos = Player.instance.transform.position - lineRenderer.transform.position;
				if(flipped) {
					pos.x *= -1;
				}
				lineRenderer.SetPosition(1, pos);
			}
			timer += Time.deltaTime;
			// Progress is clamped to 0..1, so after tweenDuration the values hold; with the
			// default width curve and ends 12 and 0.5, the end width runs from 12 at start to 0.5
			// when done, while startWidth stays constant.
			lineRenderer.SetWidth(startWidth, endWidthFrom + widthCurve.Evaluate(Mathf.Clamp01(timer / tweenDuration)) * (endWidthTo - endWidthFrom));
			var colorValue = colorCurve.Evaluate(Mathf.Clamp01(timer / tweenDuration));
			// Both colors share one curve value, so the start and end colors move in step.
			lineRenderer.SetColors(startColorFrom + colorValue * (startColorTo - startColorFrom), endColorFrom + colorValue * (endColorTo - endColorFrom));
		}
	}

	public void Stop() {
		lineRenderer.enabled = false;
	}

	public void Flip() {
		flipped = !flipped;
	}
}
