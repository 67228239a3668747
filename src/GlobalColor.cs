/*
 * Paints every Image below this object, inactive ones included, with one color, in edit mode too.
 * LateUpdate repaints only on change, and Apply sets and pushes it at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GlobalColor : MonoBehaviour {

	IList<Image> images;

	public Color color = Color.white;
	/// <summary>
	/// Starts as white, so with the default white color nothing is painted at first and the images
	/// keep their own colors.
	/// </summary>
	Color appliedColor = Color.white;

	void Awake () {
		images = GetComponentsInChildren<Image>(true);
        LateUpdate();
	}

    public void Apply (Color color) {
        this.color = color;
            LateUpdate();
    }
	
	void LateUpdate () {
		if(!appliedColor.Equals(color)) {
			appliedColor = color;
			foreach(Image image in images) {
				image.color = color;
			}
		}
	}
}
