using UnityEngine;

/// <summary>
/// Turns its object about Axis at RevolutionsPerMinute, sped up or slowed down by TimeStep.
/// </summary>
public class SimpleSpin : MonoBehaviour
{
    // Set by the time slider, and held at 1 while the body-selection screen is open.
    public static float TimeStep = 1.0f;

    public float RevolutionsPerMinute;
    public Vector3 Axis = Vector3.up;

    void Update()
    {
        // One revolution is 360 degrees and one minute 60 seconds, so 10 RPM turns 60 degrees a
        // second.
        transform.Rotate(Axis, RevolutionsPerMinute * 360.0f / 60.0f * TimeStep * Time.deltaTime);
    }
}
