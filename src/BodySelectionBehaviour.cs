/*
 * Turns a body-type button into a body picker. A click plays the select sound, switches input to
 * the create tool, and moves the highlighter onto this button. It then passes the prefab name to
 * the input controller and sets the shared mass selector to this size class's range. Last, it
 * copies the selector's value into the input controller's next-body mass.
 */
using UnityEngine;
using UnityEngine.UI;

public class BodySelectionBehaviour : MonoBehaviour 
{
	public GameSceneController SceneController;

	public GameObject SelectionHighlighter;

	public string PrefabName;

	public BodySizeClass SizeClass;

	void Start () 
	{
		// The click handler is wired in code at Start rather than in the Inspector.
		gameObject.GetComponent<Button>().onClick.AddListener(() => { OnClick(); });
	}

	void OnClick()
	{
		SceneController.AudioController.PlaySelectSound();

		SceneController.InputController.SetTool(Tool.CREATE);
		SelectionHighlighter.transform.position = gameObject.transform.position;
		SceneController.InputController.SetNextBodyTemplate(PrefabName);
		IntSelector massSelector = SceneController.UserInterfaceController.BodySelectionUIController.MassSelector;
		// Mass entry is switched back on first, since the black hole and wormhole cases below turn
		// it off again.
		SceneController.UserInterfaceController.BodySelectionUIController.MassSelectorInput.enabled = true;
		SceneController.UserInterfaceController.BodySelectionUIController.MassSelectorDisabler.SetActive (false);
		// Each range band keeps the current value only if it is above the band's minimum and at
		// most its maximum; otherwise it resets to the minimum. For example, a value of 5000
		// becomes 10000 for a gas giant, while 50000 is kept.
		switch (SizeClass)
		{
		case BodySizeClass.Star:
			massSelector.SetValues (1000000, 10000000, (massSelector.GetValue () > 1000000 && massSelector.GetValue () <= 10000000) ? massSelector.GetValue () : 1000000);
			break;
		case BodySizeClass.GasGiant:
			massSelector.SetValues (10000, 99999, (massSelector.GetValue () > 10000 && massSelector.GetValue () <= 99999) ? massSelector.GetValue () : 10000);
			break;
		case BodySizeClass.RockyPlanet:
			massSelector.SetValues (1000, 9999, (massSelector.GetValue () > 1000 && massSelector.GetValue () <= 9999) ? massSelector.GetValue () : 1000);
			break;
		case BodySizeClass.Moon:
			massSelector.SetValues (100, 999, (massSelector.GetValue () > 100 && massSelector.GetValue () <= 999) ? massSelector.GetValue () : 100);
			break;
		case BodySizeClass.Satellite:
			massSelector.SetValues (1, 99, (massSelector.GetValue () > 1 && massSelector.GetValue () <= 99) ? massSelector.GetValue () : 1);
			break;
		case BodySizeClass.BlackHole:
			SceneController.UserInterfaceController.BodySelectionUIController.MassSelectorDisabler.SetActive (true);
			SceneController.UserInterfaceController.BodySelectionUIController.MassSelectorInput.enabled = false;
			// Black holes get a fixed mass of int.MaxValue, with input locked.
			massSelector.SetValues (int.MaxValue, int.MaxValue, int.MaxValue);
			break;
		case BodySizeClass.WormHole:
			SceneController.UserInterfaceController.BodySelectionUIController.MassSelectorDisabler.SetActive (true);
			SceneController.UserInterfaceController.BodySelectionUIController.MassSelectorInput.enabled = false;
			massSelector.SetValues (0, 0, 0);
			break;
		}
		// The mass is read after SetValues, so it is the clamped value; an unlisted size class
		// leaves the selector as it was.
		SceneController.InputController.NextBodyMass = massSelector.GetValue ();
	}
}
