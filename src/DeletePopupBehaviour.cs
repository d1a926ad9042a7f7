/*
 * Holds the save path picked for deletion; DeleteFile asks the menu controller to delete it and
 * then clears the pending path.
 */
using UnityEngine;

public class DeletePopupBehaviour : MonoBehaviour
{
	public MainMenuSceneController SceneController;

	[HideInInspector]
	public string FileToDelete;

	public void DeleteFile()
	{
		SceneController.DeleteSavedGame (FileToDelete);
		SceneController.PopupController.DeletePopupBehaviour.FileToDelete = null;
	}
}
