/*
 * Caches its Animator on Awake and fires the Complete or Current triggers on request.
 */
using UnityEngine;

public class WaveIndicator : MonoBehaviour
{
	Animator animator;

	void Awake ()
	{
		animator = GetComponent<Animator>();
	}

	public void Complete()
	{
		animator.SetTrigger("Complete");
	}

	public void Current()
	{
		animator.SetTrigger("Current");
	}
}
