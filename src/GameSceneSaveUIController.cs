/*
 * Saves the running game under a name typed by the player, and shows or hides the save screen. A
 * save press writes the file directly, or opens an overwrite confirmation when a file with that
 * name already exists. SaveGame serialises the Universe and main camera into a SaveFile, writes it
 * and shows a confirmation that is hidden two seconds later. ShowUI pauses play and swaps the
 * scene view for the UI camera and canvas; HideUI turns that camera and canvas off again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;

public class GameSceneSaveUIController : MonoBehaviour {
    public GameSceneUIController UIController;

    public Canvas SaveGameCanvas;
    public Animator SaveGameCanvasAnimator;

    public InputField SaveGameName;

    public void OnSaveGamePress()
    {
        // The name "orbit" gives SavedGamesPath + "orbit.gs3d"; an existing file leads to the
        // overwrite dialog instead of a write.
        string filePath = SaveFile.SavedGamesPath + SaveGameName.text + ".gs3d";
        if (File.Exists(filePath))
        {
            UIController.PopupController.ShowConfirmOverwriteDialog();
        } else {
            SaveGame();
            UIController.ShowHudUI();
        }
    }

    public void SaveGame()
    {
        string filePath = SaveFile.SavedGamesPath + SaveGameName.text + ".gs3d";
        SaveFile saveFile = new SaveFile(SaveGameName.text, UIController.SceneController.PhysicsController.Universe, UIController.SceneController.MainCamera);
        SaveLoadController.SaveToFile(filePath, saveFile.Serialize());

        UIController.HudUIController.SavedGameConfirmation.gameObject.SetActive(true);
        UIController.HudUIController.SavedGameConfirmation.alpha = 1;
        // The coroutine runs on the scene controller rather than on this component.
        UIController.SceneController.StartCoroutine(FadeOutSaveGameConfirmationAfterTime(2));
    }

    private IEnumerator FadeOutSaveGameConfirmationAfterTime(float time)
    {
        yield return new WaitForSeconds(time);
        UIController.HudUIController.SavedGameConfirmation.gameObject.SetActive(false);
    }

    public void HideUI()
    {
        // Does nothing if the canvas object is inactive; the animator is optional, and without it
        // only the camera and canvas are turned off.
        if (!SaveGameCanvas.gameObject.activeSelf)
        {
            return;
        }

        UIController.UICamera.gameObject.SetActive(false);
        UIController.UICamera.enabled = false;
        SaveGameCanvas.enabled = false;

        if (SaveGameCanvasAnimator == null)
        {
            return;
        }

        SaveGameCanvasAnimator.SetBool("isVisible", false);
        SaveGameCanvasAnimator.Play("Hide");
    }

    public void ShowUI()
    {
        UIController.SceneController.SetPaused(true);
        UIController.HideAllUI();
        UIController.UICamera.gameObject.SetActive(true);
        UIController.UICamera.enabled = true;
        SaveGameCanvas.enabled = true;
        // The main camera and the Universe object are switched off while the save screen is
        // showing.
        UIController.SceneController.MainCamera.enabled = false;
        UIController.SceneController.MainCamera.gameObject.SetActive(false);
        UIController.SceneController.PhysicsController.Universe.SetActive(false);
        if (SaveGameCanvasAnimator == null)
        {
            return;
        }

        SaveGameCanvasAnimator.SetBool("isVisible", true);
        SaveGameCanvasAnimator.Play("Show");
    }
}
