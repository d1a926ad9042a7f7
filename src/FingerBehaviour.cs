/*
 * Forwards press and release events to the assigned TutorialController's finger handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FingerBehaviour : MonoBehaviour {
  public TutorialController Controller;

  public void Press() {
    Controller.FingerPress();
  }

  public void Release() {
    Controller.FingerRelease();
  }
}
