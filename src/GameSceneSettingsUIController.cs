/*
 * Runs the in-game settings screen. ShowUI pauses the game, hides every panel, and swaps the main
 * camera and the Universe object for the UI camera and settings canvas. HideUI does nothing unless
 * the settings canvas object is active. Start syncs the ambient-light slider and the draw-paths
 * setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneSettingsUIController : MonoBehaviour
{
	public GameSceneUIController UIController;
	public Canvas SettingsCanvas;
	public Animator SettingsAnimator;
	public Slider MusicVolumeSlider;
	public Slider SfxVolumeSlider;
	public Slider AmbientLightSlider;
	public Toggle DrawPathsToggle;
	public Toggle DrawStatsToggle;

	void Start()
	{
		AmbientLightSlider.value = RenderSettings.ambientIntensity;

		UIController.SceneController.SetDrawPaths (DrawPathsToggle.isOn);

	}

	public void HideUI()
	{
		if (!SettingsCanvas.gameObject.activeSelf)
			return;

		UIController.UICamera.gameObject.SetActive (false);
		UIController.UICamera.enabled = false;
		SettingsCanvas.enabled = false;

		if (SettingsAnimator == null) return;
		SettingsAnimator.SetBool("isVisible", false);
		SettingsAnimator.Play("Hide");
	}

	public void ShowUI()
	{
		UIController.SceneController.SetPaused(true);
		// This must come before the UI camera is switched on, because HideAllUI calls this class's
		// HideUI, which turns that camera off while the settings canvas object is active.
		UIController.HideAllUI ();
		UIController.UICamera.gameObject.SetActive (true);
		UIController.UICamera.enabled = true;
		SettingsCanvas.enabled = true;
		UIController.SceneController.MainCamera.enabled = false;
		UIController.SceneController.MainCamera.gameObject.SetActive (false);
		UIController.SceneController.PhysicsController.Universe.SetActive (false);
		if (SettingsAnimator == null) return;
		SettingsAnimator.SetBool("isVisible", true);
		SettingsAnimator.Play("Show");
	}
}
