/*
 * Swaps the attached Image to the Android sprite when running on Android.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialButton : MonoBehaviour 
{
	// Set in editor
	public Sprite androidSprite;

	void Awake () 
	{
		if (Application.platform == RuntimePlatform.Android) GetComponent<Image>().sprite = androidSprite;
	}
}
