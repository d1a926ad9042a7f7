/*
 * When two objects that both carry this component touch, the one with the larger absolute mass
 * absorbs the other: it takes the mass-weighted velocity and the combined mass, and the smaller
 * one explodes. Explode disables the loser's collider, trail and gravity, hides its children,
 * scales the particle effect to the object's size, plays the sound, and destroys the object five
 * seconds later through a coroutine run on SceneController. The static AllowCollisions turns this
 * off for every instance; AllowCollisionsObject turns it off for one.
 */
using UnityEngine;

public class CollisionHandler : MonoBehaviour
{
    public GameSceneController SceneController;
    public GravityHandler Gravity;
    
    public GameObject Explosion;
    public AudioSource ExplosionSound;

    public bool AllowCollisionsObject = true;
    public static bool AllowCollisions = true;

    /// <summary>
    /// Grows by frame time each Update; this class only adds to it.
    /// </summary>
    public float TimeSinceWarp;

    /// <summary>
    /// Set once Explode has run, so later calls return early and the particle sizes are scaled only
    /// once.
    /// </summary>
    private bool exploded = false;

    // Update is called once per frame
    void Update()
    {
        TimeSinceWarp += Time.deltaTime;
    }

    void OnTriggerEnter(Collider collider)
    {
        if (!AllowCollisions || !AllowCollisionsObject) { return; }

        // Object exists within the Collider.
        CollisionHandler otherHandler = collider.gameObject.GetComponent<CollisionHandler>();

        if (otherHandler == null || !otherHandler.AllowCollisionsObject)
        {
            return;
        }

        // If the masses are equal, pick one and add a slight amount
        if (Gravity.Mass == otherHandler.Gravity.Mass)
        {
            // Unity calls OnTriggerEnter on both objects. After this tie-break one mass is
            // strictly larger, so only the heavier side passes the check below. With equal speeds,
            // the other object gets the extra 0.1.
            if (Gravity.Velocity.magnitude > otherHandler.Gravity.Velocity.magnitude)
            {
                Gravity.Mass += 0.1f;
            }
            else
            {
                otherHandler.Gravity.Mass += 0.1f;
            }
		}

        if (Mathf.Abs(Gravity.Mass) > Mathf.Abs(otherHandler.Gravity.Mass))
        {
            // Momentum-conserving merge: masses 3 and 1 moving at (2,0,0) and (-2,0,0) give (6 -
            // 2) / 4 = (1,0,0).
            Gravity.Velocity = (otherHandler.Gravity.Velocity * otherHandler.Gravity.Mass + Gravity.Velocity * Gravity.Mass) / (Gravity.Mass + otherHandler.Gravity.Mass);
            Gravity.Mass += otherHandler.Gravity.Mass;

            otherHandler.Explode();
            otherHandler.Gravity.ProducesGravity = false;
            otherHandler.Gravity.FixedPosition = true;
        }
    }

    public void Explode()
    {
        if (exploded) { return; }

        // Hide the main object and mark exploded
        Collider collider = gameObject.GetComponent<Collider>();
        if (collider == null)
        {
            collider = gameObject.GetComponentInChildren<Collider>();
        }

        if (collider != null)
        {
            collider.enabled = false;
        }

        TrailRenderer trail = gameObject.GetComponent<TrailRenderer>();
        if (trail == null)
        {
            trail = gameObject.GetComponentInChildren<TrailRenderer>();
        }

        if (trail != null)
        {
            trail.enabled = false;
        }
		
        GravityHandler gravity = gameObject.GetComponent<GravityHandler>();
        if (gravity == null)
        {
            gravity = gameObject.GetComponentInChildren<GravityHandler>();
        }

        if (gravity != null)
        {
            gravity.ProducesGravity = false;
            gravity.FixedPosition = true;
        }

        // Explosion Size Factor
        var planetExplosionFactor = gameObject.transform.localScale.x + gameObject.transform.localScale.y + gameObject.transform.localScale.z;
        // Sum of the scale axes over 30: scale (10,10,10) gives 1, leaving the effect unchanged;
        // (3,3,3) gives 0.3, raised to 1/3 below.
        planetExplosionFactor = planetExplosionFactor / 30;

        // If it's too small, the clip gets too high-pitched
        if (planetExplosionFactor < 1.0f / 3.0f)
        {
            planetExplosionFactor = 1.0f / 3.0f;
        }

        // Turn off all the children (e.g. orbit lines)
        foreach (Transform child in gameObject.transform)
        {
            // If Explosion is one of these children, it is reactivated just below, so this loop
            // must come first.
            child.gameObject.SetActive(false);
        }

        // Activate the explosion
        if (Explosion != null)
        {
            Explosion.SetActive(true);

            // Start modifying the explosion
            foreach (Transform explosionPart in Explosion.transform)
            {
                var particles = explosionPart.gameObject.GetComponent<ParticleSystem>();
                if (particles == null) { continue; }

                // Create larger explosions for larger planets
                particles.startSize *= planetExplosionFactor;
                particles.startSpeed *= planetExplosionFactor;
            }
        }

        // Play the sound
        if (ExplosionSound != null)
        {
            ExplosionSound.transform.position = transform.position;
            ExplosionSound.Play();
        }

        // Destroy the object after some time
        exploded = true;
        // The wait runs on SceneController, not on this object; the check in the coroutine uses
        // Unity's overloaded null to skip Destroy if this component is already gone.
        SceneController.StartCoroutine(DestroyAfterSeconds(5.0f));
    }

    private System.Collections.IEnumerator DestroyAfterSeconds(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (this != null)
        {
            Destroy(gameObject);
        }
    }
}
