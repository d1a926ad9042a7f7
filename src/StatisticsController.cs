/*
 * Shows a live stats overlay. Start saves each label's text as a prefix, and Update appends
 * current values every frame: frame rate, body count, time multiplier, ambient light and gravity
 * algorithm.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticsController : MonoBehaviour
{
	public GameSceneController SceneController;

	public Text FramesPerSecond;
	public Text ObjectCount;
	public Text TimeMultiplier;
	public Text AmbientLightIntensity;
	public Text GravityAlgorithmText;

	private string fpsString;
	private string objectCountString;
	private string timeMultiplierString;
	private string ambientLightIntensityString;
	private string gravityAlgorithmString;

	void Start ()
	{
		// Read before Update first overwrites the labels, so the prefixes hold only the
		// design-time text.
		fpsString = FramesPerSecond.text; 
		objectCountString = ObjectCount.text; 
		timeMultiplierString = TimeMultiplier.text;
		ambientLightIntensityString = AmbientLightIntensity.text;
		gravityAlgorithmString = GravityAlgorithmText.text;
	}

	void Update ()
	{
		if (!this.enabled || !gameObject.activeSelf)
			return;
		
		// Frame rate is 1 over the last frame time, truncated: 0.016 seconds gives 62.5, shown as
		// 62.
		FramesPerSecond.text = fpsString + (int)(1f/Time.deltaTime);
		// This counts the Universe object's direct children.
		ObjectCount.text = objectCountString + SceneController.PhysicsController.Universe.transform.childCount;
		TimeMultiplier.text = timeMultiplierString + SceneController.PhysicsController.TimeMultiplier;
		AmbientLightIntensity.text = ambientLightIntensityString + RenderSettings.ambientIntensity;
		GravityAlgorithmText.text = gravityAlgorithmString + (GravityHandler.BruteForce ? "Brute Force" : "Barnes-Hut");
	}
}
