/*
 * Moves and scales a background element against Camera2D in LateUpdate, after the camera has
 * moved. The distance factor blends between the element's original placement and a placement that
 * follows the camera.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Parallax : MonoBehaviour {

	private const float baseCameraSize = 55;
	private static readonly Vector2 baseCameraPosition = new Vector2(0, 0);

	[Range(-1, 1)]
	public float distance;

	private Vector2 basePosition;
	private Vector3 baseScale;

	private Vector2 cameraPosition { get { return Camera2D.instance.position.To2D(); } }
	private float cameraSize { get { return Camera2D.instance.cam.orthographicSize; } }

	private Vector2 position { get { return transform.position.To2D(); } set { transform.position = value.To3D(); } }
	private Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

	private void Awake() {
		basePosition = position;
		baseScale = scale;
	}

	/// <summary>
	/// The zoom factor is the orthographic size divided by 55, so size 110 gives 2. With distance 0
	/// the element keeps its Awake position and scale. With distance 1 it sits at the camera
	/// position plus its base offset times the zoom factor, and its scale is multiplied by that
	/// factor.
	/// </summary>
	private void LateUpdate() {
		float camera = cameraSize /baseCameraSize;
		Vector2 distanceBasedOnCameraPosition = cameraPosition - baseCameraPosition + (basePosition - baseCameraPosition) * camera;
		Vector3 distanceBasedOnCameraScale = baseScale * camera;

		position = basePosition + (distanceBasedOnCameraPosition - basePosition) * distance;

		scale = baseScale + (distanceBasedOnCameraScale - baseScale) * distance;
	}
}
