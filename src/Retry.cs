/*
 * Holds a one-shot retry prompt: Display turns the object off and on again to restart its
 * animation, and OnEnd hides it.
 */
using UnityEngine;

public class Retry : MonoBehaviour
{
	public static Retry instance { get; private set; }

	public Animator animator { get; private set; }

	void Awake()
	{
		instance = this;
		animator = GetComponent<Animator>();

        // Hide after EventSystem awake
        gameObject.SetActive(false);
    }

	public void Display()
	{
		// Restart the animation
		gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	void OnEnd()
	{
		gameObject.SetActive(false);
	}
}
