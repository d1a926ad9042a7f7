/*
 * One card in the saved-game list, filled in by MainMenuSceneController.LoadGameInstance. Its load
 * button starts loading FileName, and its delete button opens the confirm dialog with that path.
 */
using UnityEngine;
using UnityEngine.UI;

public class SavedGameInstance : MonoBehaviour
{
	[HideInInspector]
	public string FileName;

	public MainMenuSceneController SceneController;

	public Text SaveNameText;
	public Text DateTimeText;
	public Text ObjectCountText;
	public Image ScreenshotImage;

	public void LoadGame()
	{
		SceneController.LoadGame (FileName);
		SceneController.AudioController.PlaySelectSound ();
	}

	public void DeleteGame()
	{
		SceneController.AudioController.PlaySelectSound ();
		SceneController.PopupController.ShowConfirmDeleteDialog (FileName);
	}
}
