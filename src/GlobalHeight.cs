/*
 * Sets the height of every child Image's RectTransform, inactive ones included, and keeps each
 * width. LateUpdate rewrites only when height changed, and Apply pushes immediately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GlobalHeight : MonoBehaviour {
    public float height;
    /// <summary>
    /// Defaults to 0, so a height of 0 is never applied on the first pass and the images keep their
    /// own heights.
    /// </summary>
    private float appliedHeight;

	IList<Image> images;

    void Awake () {
        images = GetComponentsInChildren<Image>(true);
        LateUpdate();
	}

    public void Apply (float height) {
        this.height = height;
        LateUpdate();
    }
	
	void LateUpdate () {
		if(!Mathf.Approximately(appliedHeight, height)) {
			appliedHeight = height;
			foreach(Image image in images) {
                image.rectTransform.sizeDelta = new Vector2(image.rectTransform.sizeDelta.x, height);
			}
		}
	}
}
