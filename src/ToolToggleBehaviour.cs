/*
 * Maps the tool toggle to the input controller: on selects the create tool, off selects destroy.
 */
using UnityEngine;

public class ToolToggleBehaviour : MonoBehaviour
{
	public GameSceneController SceneController;
	public TwoImageToggle toggle;

	public void ToggleTool()
	{
		if (toggle.IsOn()) 
		{
			SceneController.InputController.SetTool(Tool.CREATE);
		} else 
		{
			SceneController.InputController.SetTool(Tool.DESTROY);
		}
	}
}
