/*
 * Central switch for the game scene's panels: Start hides them all and then shows the HUD. Each
 * Show method opens only its own panel, and only the settings panel hides the rest itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneUIController : MonoBehaviour
{
	public GameSceneController SceneController;
	public GameSceneHudUIController HudUIController;
	public GameSceneBodySelectionUIController BodySelectionUIController;
	public GameSceneSettingsUIController SettingsUIController;
	public GameSceneSaveUIController SaveUIController;
	public PopupController PopupController;
	public Camera UICamera;

	void Start()
	{
		HideAllUI();
		ShowHudUI();
	}

	public void HideAllUI()
	{
		HudUIController.HideUI();
		BodySelectionUIController.HideUI();
		SaveUIController.HideUI();
		SettingsUIController.HideUI();
	}

	public void ShowBodySelectionUI()
	{
		BodySelectionUIController.ShowUI();
	}

	public void ShowSettingsUI()
	{
		SettingsUIController.ShowUI();
	}

	public void ShowSaveGameUI()
	{
		SaveUIController.ShowUI();
	}

	public void ShowHudUI()
	{
		HudUIController.ShowUI();
	}


}
