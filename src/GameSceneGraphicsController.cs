/*
 * Holds graphics settings for the game scene, among them the explosion prefab, trail material and
 * trail length that other controllers use. It also applies ambient light intensity and turns the
 * movement plane grid display on or off through the camera controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneGraphicsController : MonoBehaviour 
{
    #region Public Fields
    public GameSceneController SceneController;
    public bool ShowGrid;
    public GameObject Explosion;
    public Material TrailMaterial;
    public float TrailLength = 10;
    #endregion

    #region Public Methods
    public void SetAmbientLightIntensity(float intensity)
    {
        RenderSettings.ambientIntensity = intensity;
    }

    public void SetShowGrid(bool showGrid)
    {
        ShowGrid = showGrid;
        SceneController.InputController.cameraController.VisualizeMovementPlane = showGrid;
    }
    #endregion
}
