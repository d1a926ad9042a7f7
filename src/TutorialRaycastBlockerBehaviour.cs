/*
 * Shows or hides the tutorial's blocking overlay by setting the animator's isVisible flag and
 * playing the matching state, and does nothing if no animator is assigned.
 */
using UnityEngine;

public class TutorialRaycastBlockerBehaviour : MonoBehaviour {
    public Animator BlockerAnimator;
    public TutorialController Tutorial;

    public void Show() {
        if(BlockerAnimator) {
            BlockerAnimator.SetBool("isVisible", true);
            BlockerAnimator.Play("Show");
        }
    }
    public void Hide() {
        if(BlockerAnimator) {
            BlockerAnimator.SetBool("isVisible", false);
            BlockerAnimator.Play("Hide");
        }
    }
}
