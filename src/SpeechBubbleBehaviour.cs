/*
 * Shows or hides the bubble by setting the animator's isVisible flag and playing the matching Show
 * or Hide state; without an animator both calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SpeechBubbleBehaviour : MonoBehaviour {
  public TutorialController Tutorial;
  public Animator SpeechBubbleAnimator;

  public void Show() {
    if (SpeechBubbleAnimator) {
      SpeechBubbleAnimator.SetBool("isVisible", true);
      SpeechBubbleAnimator.Play("Show");
    }
  }

  public void Hide() {
    if (SpeechBubbleAnimator) {
      SpeechBubbleAnimator.SetBool("isVisible", false);
      SpeechBubbleAnimator.Play("Hide");
    }
  }
}
