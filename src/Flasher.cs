using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Alternates the image alpha between 0 and 1, one fade per step, for NumberOfTimes steps.
/// </summary>
public class Flasher : MonoBehaviour {
	// Image to blink 
	public Image ImageToFlash;
	public int NumberOfTimes;
	// Fade duration
	public float DurationOfFade = 0.5f;
 
	void Start () {
		// Set image is not already set inside editor
		if (ImageToFlash == null)
			ImageToFlash = GetComponent<Image> ();
 
		// Call flash function
		StartCoroutine (Flash ());
	}

	void OnEnable() {
		// Start and OnEnable both start a flash, so the first activation can run two coroutines at
		// once.
		StartCoroutine (Flash());
	}

	public void FlashNTimes(int NumberOfTimes) {
		this.NumberOfTimes = NumberOfTimes;
		StartCoroutine (Flash ());
	}
 
	IEnumerator Flash()
	{
		int i = 0;
		while (i < NumberOfTimes)
		{
			if (ImageToFlash != null)
			{
				// Fade image alpha to 0 or 1
				ImageToFlash.CrossFadeAlpha (i % 2 == 0 ? 0 : 1, DurationOfFade, true);
			}
			else
				break;
 
			yield return new WaitForSeconds (DurationOfFade);
			i++;
		}
	}
}
