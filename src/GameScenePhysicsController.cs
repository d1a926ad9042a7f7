/*
 * Steps the simulation each frame by passing the Universe object and a time multiplier to
 * GravityHandler.Update, then reads the universe's centre of mass from the octree root. It also
 * holds scene-wide physics settings for time scale, the gravitational constant and collisions, and
 * provides operations over the Universe's children such as clearing them and finding wormholes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameScenePhysicsController : MonoBehaviour {
    public GameSceneController SceneController;

    public float TimeMultiplier;
    public GameObject Universe;

    public Vector3 UniverseCenter;

    public void SetTimeMultiplier(float timeMultiplier)
    {
        TimeMultiplier = timeMultiplier;
        
        // A multiplier of 1.5 shows "x1.5", and SimpleSpin rotation is scaled by the same factor.
        SceneController.UserInterfaceController.HudUIController.TimeSliderValueLabel.text = "x" + timeMultiplier.ToString("F1");
        SimpleSpin.TimeStep = timeMultiplier;
    }

    public void SetGravitationalConstantAdjustment(float value)
    {
        // An offset from OriginalG, so repeated calls replace the previous adjustment instead of
        // adding to it.
        GravityHandler.G = GravityHandler.OriginalG + value;
    }
    
    public void ClearUniverse()
    {
        // Children are collected first and then destroyed; the camera focus is reset and every
        // GravitationalLens on the main camera is removed.
        List<GameObject> children = new List<GameObject>();
        foreach(Transform child in Universe.transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child => Destroy(child));

        SceneController.InputController.cameraController.Focus = Vector3.zero;

        GravitationalLens[] lenses = SceneController.MainCamera.GetComponents<GravitationalLens>();
        foreach(GravitationalLens lens in lenses)
        {
            Destroy(lens);
        }
    }

    public WormholeBehaviour GetNearestWormhole(WormholeBehaviour wormhole)
    {
        WormholeBehaviour nearestWormhole = null;
        float distance = float.MaxValue;

        foreach(Transform child in Universe.transform)
        {
            WormholeBehaviour otherWormhole = child.gameObject.GetComponent<WormholeBehaviour>();
            // Skips the given wormhole; only wormholes with an enabled GravityHandler, meaning
            // launched ones, qualify, and null is returned if none do.
            if(otherWormhole == null || otherWormhole == wormhole)
            {
                continue;
            }

            Vector3 deltaPosition = child.gameObject.transform.position - wormhole.gameObject.transform.position;
            float childDistance = deltaPosition.magnitude;
            GravityHandler childGravity = child.gameObject.GetComponent<GravityHandler>();

            if(childDistance < distance && childGravity != null && childGravity.enabled)
            {
                nearestWormhole = otherWormhole;
                distance = childDistance;
            }
        }

        return nearestWormhole;
    }

    public void SetCollisionsEnabled(bool enabled)
    {
        CollisionHandler.AllowCollisions = enabled;
    }

	private void Start () {
	}

	private void Update () {
        GravityHandler.Update(TimeMultiplier, Universe);
        // Read from the octree root after this frame's GravityHandler.Update.
        UniverseCenter = GravityHandler.UniverseOctree.Root.CentreOfMass;
    }
}
