/*
 * Swaps camera controls when the movement toggle changes. When on, two-finger touch drag and right
 * mouse drag pan, middle drag rotates, and touch rotation is off. When off, two-finger drag and
 * right drag rotate and panning is disabled. So the same gestures switch between panning and
 * rotating.
 */
using UnityEngine;

public class MovementToggleBehaviour : MonoBehaviour 
{
	public GameSceneController SceneController;
	public TwoImageToggle MovementToggle;

	public void Toggle()
	{
		if (MovementToggle.IsOn())
		{
			SceneController.InputController.cameraController.Settings.TouchRotationMode = CameraControllerSettings.TouchRotationType.Disabled;
			SceneController.InputController.cameraController.Settings.TouchPanMode = CameraControllerSettings.TouchPanType.TwoFingerDrag;

			SceneController.InputController.cameraController.Settings.MousePanMode = CameraControllerSettings.MousePanType.RightButtonDrag;
			SceneController.InputController.cameraController.Settings.MouseRotationMode = CameraControllerSettings.MouseRotateType.MiddleButtonDrag;
		}
		else
		{
			SceneController.InputController.cameraController.Settings.TouchRotationMode = CameraControllerSettings.TouchRotationType.TwoFingerDrag;
			SceneController.InputController.cameraController.Settings.TouchPanMode = CameraControllerSettings.TouchPanType.Disabled;

			SceneController.InputController.cameraController.Settings.MouseRotationMode = CameraControllerSettings.MouseRotateType.RightButtonDrag;
			SceneController.InputController.cameraController.Settings.MousePanMode = CameraControllerSettings.MousePanType.Disabled;
		}
	}
}
