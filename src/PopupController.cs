/*
 * Drives the game scene's confirmation popups with the same show-dim and delayed-hide cycle as the
 * menu popup. Show stops any pending hide coroutine, activates the container, plays Show and dims
 * the background. Hide plays Hide, removes the dimmer, and deactivates the container after the
 * current animator state's length. Each dialog method calls Show, switches popups off, then turns
 * its own on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopupController : MonoBehaviour
{
	public DimmerBehaviour Dimmer;
	public Animator PopupAnimator;
	public GameObject PopupContainer;

	public GameObject backToMenuPopup;
	public GameObject clearUniversePopup;
	public GameObject websitePopup;
	public GameObject overwritePopup;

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
		// The container stays active until this delay ends so the hide animation can play; a Show
		// call in the meantime cancels it.
		StartCoroutine(DeactivateCanvasAfterTime(PopupAnimator.GetCurrentAnimatorStateInfo (0).length));
	}

	IEnumerator DeactivateCanvasAfterTime(float seconds)
	{
		yield return new WaitForSeconds (seconds);
		PopupContainer.SetActive (false);
	}

	void DisableAllPopups()
	{
		// This clears the back-to-menu, clear-universe and website dialogs so a new one does not
		// open on top of them.
		backToMenuPopup.SetActive (false);
		clearUniversePopup.SetActive (false);
		websitePopup.SetActive (false);
	}


	public void ShowConfirmBackToMenuDialog()
	{
		Show ();
		DisableAllPopups ();
		// Turned on after DisableAllPopups so it is not switched off again.
		backToMenuPopup.SetActive (true);
	}

	public void HideConfirmBackToMenuDialog()
	{
		Hide ();
		// The dialog goes off at once while the container and dimmer animate out.
		backToMenuPopup.SetActive (false);
	}

	public void ShowConfirmClearUniverseDialog()
	{
		Show ();
		DisableAllPopups ();
		clearUniversePopup.SetActive (true);
	}

	public void HideConfirmClearUniverseDialog()
	{
		Hide ();
		clearUniversePopup.SetActive (false);
	}

	public void ShowConfirmVisitWebsiteDialog()
	{
		Show ();
		DisableAllPopups ();
		websitePopup.SetActive (true);
	}

	public void HideConfirmVisitWebsiteDialog()
	{
		Hide ();
		websitePopup.SetActive (false);
	}

	public void ShowConfirmOverwriteDialog()
	{
		Show ();
		DisableAllPopups ();
		overwritePopup.SetActive (true);
	}

	public void HideConfirmOverwriteDialog()
	{
		Hide ();
		overwritePopup.SetActive (false);
	}

}
