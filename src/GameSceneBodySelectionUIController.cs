/*
 * Switches the game scene into and out of a body selection screen that has its own camera, light
 * and canvas. ShowUI pauses the simulation, hides the other UI, turns off the main camera and the
 * universe, and stores the spin time step before setting it to 1. HideUI puts back the stored time
 * step and turns the selection camera, light and canvas off.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneBodySelectionUIController : MonoBehaviour 
{
    #region Public Fields
    public GameSceneUIController UIController;
    public Light BodySelectionLight;
    public Canvas BodySelectionCanvas;
    public Animator BodySelectionAnimator;
    public IntSelector MassSelector;
    public IntSelector RPMSelector;
    public Toggle IsFixedToggle;
    public InputField MassSelectorInput;
    public InputField RPMSelectorInput;
    public GameObject MassSelectorDisabler;
    #endregion

    #region Private Fields
    /// <summary>
    /// Holds the spin time step while the selection screen is shown. It is 1 until ShowUI first
    /// runs.
    /// </summary>
    private float savedTimeMultiplier = 1.0f;
    #endregion

    #region Engine Functions
    private void Start () 
    {
    }
    void Update () 
    {
	}
    #endregion

    #region Public Methods
    public void HideUI()
    {
        // Returns when the canvas object is inactive, leaving the time step and the cameras as
        // they are.
        if (!BodySelectionCanvas.gameObject.activeSelf)
            return;
        SimpleSpin.TimeStep = savedTimeMultiplier;
        UIController.UICamera.gameObject.SetActive(false);
        UIController.UICamera.enabled = false;
        BodySelectionLight.enabled = false;
        BodySelectionCanvas.enabled = false;
        // The animator is optional. Without it the screen just switches on or off, with no Show or
        // Hide animation.
        if (BodySelectionAnimator == null)
            return;
        BodySelectionAnimator.SetBool("isVisible", false);
        BodySelectionAnimator.Play("Hide");
    }

    public void ShowUI()
    {      
        UIController.SceneController.SetPaused(true);
        UIController.HideAllUI();
        UIController.UICamera.gameObject.SetActive(true);
        UIController.UICamera.enabled = true;
        BodySelectionLight.enabled = true;
        BodySelectionCanvas.enabled = true;
        UIController.SceneController.MainCamera.enabled = false;
        UIController.SceneController.MainCamera.gameObject.SetActive(false);
        UIController.SceneController.PhysicsController.Universe.SetActive(false);
        savedTimeMultiplier = SimpleSpin.TimeStep;
        SimpleSpin.TimeStep = 1.0f;
        if (BodySelectionAnimator == null)
            return;
        BodySelectionAnimator.SetBool("isVisible", true);
        BodySelectionAnimator.Play("Show");
    }
    #endregion
}
