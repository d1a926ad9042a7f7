using UnityEngine;

/// <summary>
/// Carried by every asteroid prefab; the asteroid brush hands it the scene controller.
/// </summary>
public class AsteroidBehaviour : MonoBehaviour
{
    public GameSceneController SceneController;
}
