using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD of the game scene, shown over the running universe; every other panel returns to it, so
/// showing it unpauses the simulation and turns the main camera and universe back on.
/// </summary>
public class GameSceneHudUIController : MonoBehaviour
{
	public GameSceneUIController UIController;
	public Canvas HudCanvas;
	public Animator HudAnimator;
	public Image FollowOverlayImage;
	public Image FollowEnabledImage;
	public TwoImageToggle ToolToggle;
	public TwoImageToggle MovementToggle;
	public Text TimeSliderValueLabel;
	public CanvasGroup SavedGameConfirmation;
	public Transform NextBodyVisualizerParent;

	private GameObject nextBodyVisualizer;

	public void HideUI()
	{
		// Hides only the HUD itself: the tutorial hides it while the universe keeps running.
		if (!HudCanvas.gameObject.activeSelf)
			return;

		HudCanvas.enabled = false;

		if (HudAnimator == null) return;
		HudAnimator.SetBool("isVisible", false);
		HudAnimator.Play("Hide");
	}

	public void ShowUI()
	{
		// Undoes what the other panels' ShowUI did: pause, main camera off and universe off.
		UIController.HideAllUI ();
		HudCanvas.enabled = true;
		UIController.SceneController.SetPaused(false);
		UIController.SceneController.MainCamera.enabled = true;
		UIController.SceneController.MainCamera.gameObject.SetActive (true);
		UIController.SceneController.PhysicsController.Universe.SetActive (true);
		if (HudAnimator == null) return;
		HudAnimator.SetBool("isVisible", true);
		HudAnimator.Play("Show");
	}

	public void SetNextBodyVisualizer(GameObject template)
	{
		if (nextBodyVisualizer != null)
			Destroy (nextBodyVisualizer);

		nextBodyVisualizer = Instantiate (template);
		nextBodyVisualizer.transform.SetParent (NextBodyVisualizerParent);
		nextBodyVisualizer.transform.localPosition = Vector3.zero;

		// The preview is only shown: with its colliders off it neither catches taps nor collides.
		foreach (Collider collider in nextBodyVisualizer.GetComponentsInChildren<Collider>())
			collider.enabled = false;
	}
}
