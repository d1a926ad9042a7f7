/*
 * Switches between two images with a short alpha cross-fade, tracking an on/off state and
 * notifying listeners when it changes. SetIsOnWithoutInvokingListeners enables both images and
 * starts the fade; Update then disables the faded-out one once FadeDuration has passed, timed in
 * unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TwoImageToggle : MonoBehaviour {
    private const float FadeDuration = 0.1f;

    public Image onImage, offImage;
    public bool isOn;
    public OnToggle onToggle;

    private float fadeTimeSinceStart;

    // Use this for initialization
    void Start() {
        // The initial state is shown at once, without a fade.
        if(isOn) {
            offImage.enabled = false;
        }
        else {
            onImage.enabled = false;
        }
    }

    // Update is called once per frame
    void Update() {
        // Both images stay enabled during the fade so the outgoing one can be seen fading.
        if (isOn) {
            if(fadeTimeSinceStart > FadeDuration) {
                offImage.enabled = false;
            }
        }
        else {
            if(fadeTimeSinceStart > FadeDuration) {
                onImage.enabled = false;
            }
        }
        fadeTimeSinceStart += Time.unscaledDeltaTime;
    }

    public void SetIsOn(bool isOn) {
        if(isOn == this.isOn) {
            return;
        }
        // Listeners run before the state changes, so IsOn still returns the old value inside them.
        onToggle.Invoke(isOn);
        SetIsOnWithoutInvokingListeners(isOn);
    }
    public void SetIsOnWithoutInvokingListeners(bool isOn) {
        this.isOn = isOn;
        fadeTimeSinceStart = 0;
        if (isOn) {
            onImage.enabled = true;
            offImage.enabled = true;
            // The last argument ignores time scale, matching the unscaled timer in Update.
            onImage.CrossFadeAlpha(1, FadeDuration, true);
            offImage.CrossFadeAlpha(0, FadeDuration, true);
        }
        else {
            onImage.enabled = true;
            offImage.enabled = true;
            onImage.CrossFadeAlpha(0, FadeDuration, true);
            offImage.CrossFadeAlpha(1, FadeDuration, true);
        }
    }
    public bool IsOn() {
        return isOn;
    }
    public void Toggle() {
        SetIsOn(!isOn);
    }
}
[System.Serializable]
public class OnToggle : UnityEvent<bool> {
}
