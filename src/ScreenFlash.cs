/*
 * Flash re-enables the object, turning it off first if it is active so the flash restarts.
 */
using UnityEngine;

public class ScreenFlash : MonoBehaviour
{
	public static ScreenFlash instance { get; private set; }

	void Awake()
	{
		instance = this;

        End();
    }

	public void Flash()
	{
		if (gameObject.activeInHierarchy) gameObject.SetActive(false);

		gameObject.SetActive(true);
	}

	void End()
	{
		gameObject.SetActive(false);
	}
}
