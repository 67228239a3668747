/*
 * Pushes one alpha onto every Image below this object, inactive ones included, in edit mode too.
 * LateUpdate rewrites only when alpha changed, and Apply sets and pushes it at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GlobalAlpha : MonoBehaviour {

	IList<Image> images;

    [Range(0f,1f)]
	public float alpha = 1;
	/// <summary>
	/// -1 lies outside 0 to 1, so the first LateUpdate applies any alpha in that range.
	/// </summary>
	float appliedAlpha = -1;

	void Awake () {
		images = GetComponentsInChildren<Image>(true);
        LateUpdate();
	}

    public void Apply (float ratio) {
        alpha = ratio;
            LateUpdate();
    }
	
	void LateUpdate () {
		if(!Mathf.Approximately(appliedAlpha, alpha)) {
			appliedAlpha = alpha;
			foreach(Image image in images) {
				image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
			}
		}
	}
}
