/*
 * Shows a clamped 0-to-1 progress value by moving the foreground's right anchor.
 */
using UnityEngine;


public class ProgressBar : MonoBehaviour {
    public RectTransform foreground;
    private float progress;

	// Use this for initialization
	void Start () {
        SetProgress(0);
	}
	
    public void SetProgress(float value) {
        progress = value;
        if (progress > 1) {
            progress = 1;
        }
        else if (progress < 0) {
            progress = 0;
        }
        // With the left anchor at 0, a progress of 0.25 fills a quarter of the parent.
        foreground.anchorMax = new Vector3(progress, foreground.anchorMax.y);
    }
    public float GetProgress() {
        return progress;
    }
}
