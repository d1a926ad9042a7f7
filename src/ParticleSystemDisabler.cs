using UnityEngine;

/// <summary>
/// Keeps the particle systems of its object off until EnableParticles turns them on, e.g. the
/// missile's exhaust, which starts when the missile is revealed.
/// </summary>
public class ParticleSystemDisabler : MonoBehaviour
{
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
