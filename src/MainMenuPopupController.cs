/*
 * Drives the main menu's modal popup. Show cancels any pending hide, activates the container,
 * plays the show animation and dims the background. Hide plays the hide animation and deactivates
 * the container after a delay. Dialog methods call Show, switch the popups off, and turn on the
 * one wanted.
 */
using UnityEngine;
using System.Collections;

public class MainMenuPopupController : MonoBehaviour
{
	public DimmerBehaviour Dimmer;
	public Animator PopupAnimator;
	public GameObject PopupContainer;

	public GameObject DeletePopup;
	public GameObject SettingsPopup;

	public DeletePopupBehaviour DeletePopupBehaviour;

	void Start ()
	{
		PopupContainer.SetActive (false);
	}

	public void Show()
	{
		// A hide still waiting to turn the container off would hide this popup.
		StopAllCoroutines ();
		PopupContainer.SetActive (true);
		PopupAnimator.SetBool ("isVisible", true);
		PopupAnimator.Play ("Show");
		Dimmer.Show ();
	}

	public void Hide()
	{
		PopupAnimator.SetBool ("isVisible", false);
		PopupAnimator.Play ("Hide");
		Dimmer.Hide ();
		// The delay is the length of the state the animator reports as current when Hide is
		// called.
		StartCoroutine(DeactivateCanvasAfterTime(PopupAnimator.GetCurrentAnimatorStateInfo (0).length));
	}

	IEnumerator DeactivateCanvasAfterTime(float seconds)
	{
		yield return new WaitForSeconds (seconds);
		PopupContainer.SetActive (false);
	}

	void DisableAllPopups()
	{
		DeletePopup.SetActive (false);
	}


	public void ShowConfirmDeleteDialog(string file)
	{
		Show ();
		DisableAllPopups ();
		// Stores the chosen path on the delete popup so its confirm button deletes that file.
		this.DeletePopupBehaviour.FileToDelete = file;
		DeletePopup.SetActive (true);
	}

	public void HideConfirmDeleteDialog()
	{
		Hide ();
		// The dialog itself goes off at once while the container animates out.
		DeletePopup.SetActive (false);
	}

	public void ShowSettingsPopup()
	{
		Show ();
		DisableAllPopups ();
		SettingsPopup.SetActive (true);
	}

	public void HideSettingsPopup()
	{
		Hide ();
		SettingsPopup.SetActive (false);
	}
		

}
