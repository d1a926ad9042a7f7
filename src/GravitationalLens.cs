using UnityEngine;

/// <summary>
/// Lens effect of one black hole, on the main camera. Before each render it hands the black
/// hole's place on the screen to the lens material.
/// </summary>
public class GravitationalLens : MonoBehaviour
{
    public Transform BlackHole;
    public Material LensMaterial;

    void OnPreCull()
    {
        // A swallowed or destroyed black hole leaves its lens idle until the universe is cleared.
        if (BlackHole == null) { return; }

        // Viewport coordinates: (0,0) is the bottom left of the screen and (1,1) the top right.
        LensMaterial.SetVector("_Position", GetComponent<Camera>().WorldToViewportPoint(BlackHole.position));
    }
}
