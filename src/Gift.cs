/*
 * Drives a gift Animator: Bounce activates the object if needed and fires the bounce trigger, and
 * Stop toggles the object off and on.
 */
using UnityEngine;
using UnityEngine.UI;

public class Gift : MonoBehaviour {

    private Animator animator;

	void Awake () {
        animator = GetComponent<Animator>();
	}

    public void Bounce() {
        if(!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
        animator.SetTrigger("bounce");
    }

	public void Stop () {
        // With default Animator settings, disabling resets its state, cancelling a running bounce.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
	}
}
