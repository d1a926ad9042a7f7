using UnityEngine;

/// <summary>
/// Keeps the particle systems of its object off until EnableParticles turns them on, e.g. the
/// missile's exhaust, which starts when the missile is revealed.
/// </summary>
public class ParticleSystemDisabler : MonoBehaviour
{
    // Serialized, so a copy of a revealed missile (the quicksave) keeps its exhaust on.
    [SerializeField]
    private bool particlesEnabled;

    void OnEnable()
    {
        // Runs on every activation, since activating an object starts its particle systems again.
        if (particlesEnabled) { return; }

        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
        {
            particles.Stop();
        }
    }

    public void EnableParticles()
    {
        particlesEnabled = true;

        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>())
        {
            particles.Play();
        }
    }
}
