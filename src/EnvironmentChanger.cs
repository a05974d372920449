/*
 * Blends the ambient sky color and the skybox _Exposure from their current values to this
 * component's targets. OnSectionStarted captures the starting values and enables the blend, then
 * FixedUpdate advances it.
 */
using UnityEngine;

public class EnvironmentChanger : MonoBehaviour
{
    public Color color;
    public float atmosphereThickness;

    private float duration = 5.0f;
    private float prevAtmosphereThickness;
    private Color prevColor;
    private float t = 0.0f;

    private bool isChangeColor = false;

    public void OnSectionStarted()
    {
        prevColor = RenderSettings.ambientSkyColor;
        prevAtmosphereThickness = RenderSettings.skybox.GetFloat("_Exposure");
        // An exposure of 5 or more is treated as a starting value of 0.
        if (prevAtmosphereThickness >= 5.0f)
        {
            prevAtmosphereThickness = 0.0f;
        }
        RenderSettings.ambientSkyColor = color;
        t = 0.0f;
        isChangeColor = true;
    }

    void FixedUpdate()
    {
        if (isChangeColor)
        {
            // With duration 5, t reaches 1 after five seconds. Lerp clamps t, so the last step
            // lands exactly on the targets.
            t += Time.deltaTime / duration;
            Color c = Color.Lerp(prevColor, color, t);
            float thickness = Mathf.Lerp(prevAtmosphereThickness, atmosphereThickness, t);
            RenderSettings.ambientSkyColor = c;
            RenderSettings.skybox.SetFloat("_Exposure", thickness);
            if (t >= 1.0f)
            {
                isChangeColor = false;
            }
        }
    }
}
