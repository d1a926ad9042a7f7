using UnityEngine;

// https://en.wikipedia.org/wiki/Barnes%E2%80%93Hut_simulation

public class GravityHandler : MonoBehaviour
{
    public const float SpeedCap = 5000.0f;
    public const float OriginalG = 0.04386491f;

    public static bool BruteForce = false;
    public static bool Paused = false;
    public static GravityOctree UniverseOctree;
    public static float GravitationalAccuracy = 0.5f;

    public string PrefabName;
    public float Mass;
    public Vector3 Velocity;

    public bool FixedPosition;
    public bool ProducesGravity = true, AffectedByGravity = true;

    private static float TimeStep = 1.0f;
    private static GameObject Universe;
    public static float G = OriginalG;

    /// <summary>
    /// The octree is rebuilt at depth 20 from current positions on every call. With fewer than 10
    /// bodies or a root side under 100, direct summation is used instead.
    /// </summary>
    public static void Update(float timeStep, GameObject universe)
    {
        TimeStep = timeStep;
        Universe = universe;
        UniverseOctree = new GravityOctree(universe, 20);

        if (Universe.transform.childCount < 10 || UniverseOctree.Root.GetRegion().SideLength < 100.0f)
        {
            BruteForce = true;
        }
        else
        {
            BruteForce = false;
        }
    }

    /// <summary>
    /// This returns an acceleration: the receiver's own mass never enters the sum.
    /// </summary>
    public static Vector3 ResolveForces(GravityHandler gravityHandler)
    {
        if (!BruteForce)
        {
            return RecursivelyResolveForces(UniverseOctree.Root, gravityHandler);
        }

        Vector3 gravity = Vector3.zero;

        foreach (Transform child in Universe.transform)
        {
            var handler = child.gameObject.GetComponent<GravityHandler>();
            if (handler == null || !handler.ProducesGravity || handler == gravityHandler)
            {
                // This is us, so get out
                continue;
            }

            gravity += CalculateGravitationalForce(gravityHandler, handler.Mass, handler.transform.position);
        }

        return gravity;
    }

    private static Vector3 RecursivelyResolveForces(GravityOctreeNode node, GravityHandler handler)
    {
        // Reached leaf node, do one to one force calculations
        if (node.GetChildren() != null && node.GetChildren().Count > 0)
        {
            Vector3 forces = Vector3.zero;
            foreach (var child in node.GetChildren())
            {
                // This is us, so skip it
                if (!child.ProducesGravity || handler == child)
                {
                    continue;
                }

                forces += CalculateGravitationalForce(handler, child.Mass, child.transform.position);
            }

            return forces;
        }

        // Test if the node is far away enough for a far region force calculation
        float sizeToDistanceRatio = node.GetRegion().SideLength / (node.GetRegion().Center - handler.transform.position).magnitude;
        // The root is never approximated.
        if (node != UniverseOctree.Root && sizeToDistanceRatio < GravitationalAccuracy)
        {
            // Divide by zero should be caught because the object will always at least be in the root region
            // The external calculation can be done to the total mass object
            return CalculateGravitationalForce(handler, node.TotalMass, node.CentreOfMass);
        }

        GravityOctreeNode[] childrenNode = node.GetChildrenNodes();
        if (childrenNode != null)
        {
            Vector3 forces = Vector3.zero;
            // Does not have children within bounds, recurse with child nodes
            foreach (var child in childrenNode)
            {
                forces += RecursivelyResolveForces(child, handler);
            }

            return forces;
        }

        // Not sure if this will ever be reached, unless there is an octant with no gravity objects in it?
        return Vector3.zero;
    }

    private static Vector3 CalculateGravitationalForce(GravityHandler handler, float mass, Vector3 centreOfMass)
    {
        if (mass == 0 || !handler.AffectedByGravity)
        {
            return Vector3.zero;
        }

        // Example: mass 100 at distance 2 gives 100 * 0.04386491 / 4 ≈ 1.097.
        float numerator = mass * G;
        float denominator = (handler.transform.position - centreOfMass).sqrMagnitude;

        // Avoid netting too high numbers
        if (denominator >= 1.0f)
        {
            return (centreOfMass - handler.transform.position).normalized * (numerator / denominator);
        }

        return Vector3.zero;
    }

    void FixedUpdate()
    {
        // GravityHandler disabled, paused, or object is fixed
        if (!enabled || FixedPosition || Paused)
        {
            return;
        }

        // Calculate gravity
        if (AffectedByGravity)
        {
            Vector3 gravity = ResolveForces(this);
            // TimeStep scales simulation speed on top of frame time.
            Velocity += gravity * TimeStep * Time.deltaTime;
        }

        // Cap velocity and update position
        if (Velocity.magnitude > SpeedCap)
        {
            // Cap maximum speed
            Velocity = Velocity.normalized * SpeedCap;
        }

        Vector3 targetDistance = Velocity * TimeStep;
        if (!float.IsNaN(targetDistance.x) && !float.IsNaN(targetDistance.y) && !float.IsNaN(targetDistance.z))
        {
            // Lerp clamps t to 0..1, so for normal frame times this moves the body by Velocity *
            // TimeStep * deltaTime. The NaN check keeps a bad velocity from corrupting the
            // position.
            transform.position = Vector3.Lerp(transform.position, transform.position + targetDistance, Time.deltaTime);
        }

        // Keep in 2D if needed
        if (!GameSceneController.True3D)
        {
            // Flattening runs after the move, so bodies stay on the y = 0 plane even when gravity
            // pulls them off it.
            transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        }
    }
}
