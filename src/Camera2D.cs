/*
 * Drives a singleton orthographic camera that follows the player, zooms out as the player speeds
 * up, stays inside a bounds rectangle and adds screen shake. LateUpdate updates a logical
 * position, clamps it, then writes it to the transform with any shake offset added, so shakes
 * never drift the stored position. While the override flag is set, following, zooming and shaking
 * stop, but bounds clamping still runs. Awake must run before other code uses the instance or
 * calls Shake, because the Reset call there creates the shake list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Camera2D : MonoBehaviour {
	const float MAX_SHAKE_INTENSITY = 4;
	static Rect VIEWPORT_RECT = new Rect(0, 0, 1, 1);

	public static Camera2D instance { get; private set; }

	public Camera cam { get; private set; }
	public Vector3 position { get; set; }
	public bool overrideActive { get; private set; }

	public float followChangeSpeed = 0.2f;
	public float followMinSmoothTime = 0.15f;
	public float followMaxSmoothTime;
	public float sizeSmoothTime = 5;
	public float minZoom = 15;
	public float maxZoom = 30;
	public float distanceShakeReduction = 0.002f;
	public Rect bounds;

	private Vector3 followVelocity = Vector3.zero;
	private float sizeVelocity;
	private float currentFollowSmoothTime;
	private float initialSizeSmoothTime;
	private IList<ShakeData> shakes;
	private float aspectRatio;

	void Awake() {
		instance = this;
		cam = GetComponent<Camera>();
		SetAspectRatio();
		initialSizeSmoothTime = sizeSmoothTime;
		Reset();
	}

	void LateUpdate() {
		if(!overrideActive) {
			// Speed as a 0 to 1 fraction of the player's maximum; for example, with min 0.15, max
			// 0.5 and half speed, the target smooth time is 0.325 and the target size with default
			// zooms is 22.5.
			float playerVelocityValue = Mathf.Clamp01(Player.instance.r2D.velocity.magnitude / Player.instance.maxSpeed);
			var followSmoothTime = followMinSmoothTime + (followMaxSmoothTime - followMinSmoothTime) * playerVelocityValue;
			currentFollowSmoothTime = Mathf.Max(0, Mathf.Lerp(currentFollowSmoothTime, followSmoothTime, Time.deltaTime * followChangeSpeed));
			position = Vector3.SmoothDamp(position, new Vector3(Player.instance.transform.position.x, Player.instance.transform.position.y, position.z), ref followVelocity, currentFollowSmoothTime);
			var targetOrthoSize = minZoom + (maxZoom - minZoom) * playerVelocityValue;
			SetOrthoSize(Mathf.SmoothDamp(GetOrthoSize(), targetOrthoSize, ref sizeVelocity, sizeSmoothTime));
		}
		FitIntoBounds();

		// Walks backwards so RemoveAt does not skip the element after each removed entry; expired
		// shakes are dropped before sampling.
		for(int i = shakes.Count - 1; i >= 0; i--) {
			if(shakes[i].timer < 0) {
				shakes.RemoveAt(i);
			}
		}

		if(!overrideActive && shakes.Count > 0) {
			var shake = 0f;
			foreach(var s in shakes) {
				// Smooth shakes fade linearly with remaining time, and a positioned shake loses
				// 0.002 per unit of distance from the player by default, so intensity 3 at 500
				// units away drops to 2. Only the strongest shake counts, timeScale zero silences
				// it, and timers count down only here, so they pause during an override.
				var intensity = s.smooth ? s.timer / s.duration * s.intensity : s.intensity;
				if(s.position.HasValue) {
					intensity = Mathf.Max(0, intensity - Vector2.Distance(Player.instance.transform.position.To2D(), s.position.Value.To2D()) * distanceShakeReduction);
				}
				s.timer -= Time.deltaTime;
				shake = Mathf.Max(shake, intensity);
			}
			shake *= Time.timeScale;
			transform.position = position + new Vector3(Random.Range(-shake, shake), Random.Range(-shake, shake), 0);
		} else {
			transform.position = position;
		}
	}

	public float GetOrthoSize() {
		// Sizes are scaled by aspect over 1.3333334, so for an aspect of exactly that value the
		// size equals orthographicSize; wider screens get a smaller orthographic size for the same
		// size.
		return cam.orthographicSize * aspectRatio;
	}

	public void SetOrthoSize(float size) {
		cam.orthographicSize = size / aspectRatio;
	}

	public Vector3 FitPosition(Vector3 position) {
		var cameraWidth = cam.orthographicSize * cam.aspect;
		var cameraHeight = cam.orthographicSize;

		if(position.x - cameraWidth < bounds.xMin) {
			position = new Vector3(bounds.xMin + cameraWidth, position.y, position.z);
		} else if(position.x + cameraWidth > bounds.xMax) {
			position = new Vector3(bounds.xMax - cameraWidth, position.y, position.z);
		}

		if(position.y - cameraHeight < bounds.yMin) {
			position = new Vector3(position.x, bounds.yMin + cameraHeight, position.z);
		} else if(position.y + cameraHeight > bounds.yMax) {
			position = new Vector3(position.x, bounds.yMax - cameraHeight, position.z);
		}

		return position;
	}

	public void UpdateOverride(bool active, float? newFollowSmoothTime = null) {
		this.overrideActive = active;
		sizeVelocity = 0;
		followVelocity = Vector3.zero;
		if(newFollowSmoothTime != null) {
			currentFollowSmoothTime = newFollowSmoothTime.Value;
		}
	}

	public bool IsVisible(Transform tr) {
		return VIEWPORT_RECT.Contains(cam.WorldToViewportPoint(tr.position));
	}

	public void Shake(float duration, float intensity, bool smooth = true, Vector3? pos = null) {
		shakes.Add(new ShakeData(Mathf.Min(MAX_SHAKE_INTENSITY, intensity), duration, smooth, pos.HasValue ? (Vector2?)(Vector2)pos.Value : null));
	}

	public void Reset() {
		enabled = true;
		cam.enabled = true;
		sizeVelocity = 0;
		followVelocity = Vector3.zero;
		overrideActive = false;
		position = transform.position;
		shakes = new List<ShakeData>();
		SetOrthoSize(minZoom);
		sizeSmoothTime = initialSizeSmoothTime;
		currentFollowSmoothTime = followMinSmoothTime;
		StopAllCoroutines();
	}

	void SetAspectRatio() {
		aspectRatio = cam.aspect / 1.3333334f;
	}

	void FitIntoBounds() {
		// Shrinks the view until it fits inside bounds both vertically and horizontally, then
		// clamps the position, because FitPosition alone cannot help when the view is larger than
		// bounds.
		float maxHeight = Mathf.Min(cam.orthographicSize, bounds.height * 0.5f);
		float maxWidth = Mathf.Min(cam.orthographicSize, bounds.width * 0.5f / cam.aspect);
		cam.orthographicSize = Mathf.Min(maxHeight, maxWidth);
		position = FitPosition(position);
	}

	public class ShakeData {
		public float intensity;
		public float duration;
		public bool smooth;
		public Vector3? position;
		public float timer;

		public ShakeData(float intensity, float duration, bool smooth, Vector2? position = null) {
			this.intensity = intensity;
			this.duration = duration;
			this.smooth = smooth;
			this.position = position.HasValue ? (Vector3?)(Vector3)position.Value : null;
			timer = duration;
		}
	}
}
