using UnityEngine;

/// <summary>
/// Swallows the bodies that touch the black hole, and puts its lens effect on the main camera.
/// </summary>
public class BlackHoleBehaviour : MonoBehaviour
{
    public GameSceneController SceneController;

    void Start()
    {
        // The HUD's preview copy has no SceneController, so it gets no lens.
        if (SceneController == null) { return; }

        // The lens stays on the camera until ClearUniverse removes it.
        GravitationalLens lens = SceneController.MainCamera.gameObject.AddComponent<GravitationalLens>();
        lens.BlackHole = transform;
        lens.LensMaterial = new Material(SceneController.BlackHoleShader);
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!CollisionHandler.AllowCollisions) { return; }

        // Other black holes and wormholes have AllowCollisionsObject off, so they are not
        // swallowed.
        CollisionHandler otherHandler = collider.gameObject.GetComponent<CollisionHandler>();
        if (otherHandler == null || !otherHandler.AllowCollisionsObject)
        {
            return;
        }

        SceneController.AudioController.PlaySuckSound();
        Destroy(otherHandler.gameObject);
    }
}
