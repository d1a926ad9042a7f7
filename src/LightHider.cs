/*
 * Switches the light off while this camera culls and renders, then restores its prior enabled
 * state.
 */
using UnityEngine;
 
public class LightHider : MonoBehaviour
{
    public Light LightToHide;
    private bool lightEnabledValue;
    void OnPreCull()
    {
        lightEnabledValue = LightToHide.enabled;
        LightToHide.enabled = false;
    }
    void OnPostRender()
    {
        LightToHide.enabled = lightEnabledValue;
    }
}
