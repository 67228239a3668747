/*
 * Singleton driver for an Animator's Start and End triggers. PowerFeedback, when active, is hidden
 * while the lines show and restored when they end, with an optional panel-open sound on End.
 */
using UnityEngine;

public class BlackLines : MonoBehaviour {

	public static BlackLines instance { get; private set; }

    private Animator animator;
	
	void Awake () {
        instance = this;
        animator = GetComponent<Animator>();
	}

    public void Begin() {
        animator.SetTrigger("Start");
        // PowerFeedback.instance must already exist, since its GameObject is read even when the
        // feedback is inactive.
        if(PowerFeedback.instance.gameObject.activeInHierarchy) {
            PowerFeedback.instance.HideUnderBlackLines();
        }
    }

    public void End(bool sound = false) {
        animator.SetTrigger("End");
        if(sound) {
            FMODUtils.Play(Sounds.uiPannelOpen);
        }
        if(PowerFeedback.instance.gameObject.activeInHierarchy) {
            PowerFeedback.instance.StopHidingUnderBlackLines();
        }
    }
}
