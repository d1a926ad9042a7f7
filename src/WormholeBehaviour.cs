using UnityEngine;

/// <summary>
/// Sends a body that enters this wormhole to the nearest other launched wormhole, keeping its
/// velocity.
/// </summary>
public class WormholeBehaviour : MonoBehaviour
{
    // A body that warped less than this many seconds ago is not warped again, so arriving inside
    // the other wormhole doesn't send it straight back. Kept short, as a new body starts at 0.
    public const float WarpCooldown = 0.1f;

    public GameSceneController SceneController;

    void OnTriggerEnter(Collider collider)
    {
        // Only a launched wormhole, with its gravity on, warps bodies.
        GravityHandler gravity = GetComponent<GravityHandler>();
        if (gravity == null || !gravity.enabled) { return; }

        CollisionHandler otherHandler = collider.gameObject.GetComponent<CollisionHandler>();
        if (otherHandler == null || !otherHandler.AllowCollisionsObject || otherHandler.TimeSinceWarp < WarpCooldown)
        {
            return;
        }

        // With no other launched wormhole the body passes through.
        WormholeBehaviour exit = SceneController.PhysicsController.GetNearestWormhole(this);
        if (exit == null) { return; }

        otherHandler.transform.position = exit.transform.position;
        otherHandler.TimeSinceWarp = 0;
    }
}
