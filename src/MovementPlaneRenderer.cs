using UnityEngine;

/// <summary>
/// Draws the movement plane as a grid of GL lines around Focus after the camera renders, while the
/// camera controller on the same object has VisualizeMovementPlane on.
/// </summary>
public class MovementPlaneRenderer : MonoBehaviour
{
    #region Private Fields
    /// <summary>
    /// Lines on each side of the centre line, in both directions.
    /// </summary>
    private const int HalfLineCount = 20;

    private Color gridColor = new Color(1f, 1f, 1f, 0.2f);
    private Material lineMaterial;
    #endregion

    #region Private Methods
    private static void DrawLine(Vector3 from, Vector3 to)
    {
        GL.Vertex3(from.x, from.y, from.z);
        GL.Vertex3(to.x, to.y, to.z);
    }
    #endregion

    #region Engine Functions
    private void OnPostRender()
    {
        CameraController cameraController = GetComponent<CameraController>();
        if (cameraController == null || !cameraController.VisualizeMovementPlane)
        {
            return;
        }

        if (!lineMaterial)
        {
            lineMaterial = new Material(Shader.Find("Unlit/ColorOnly"));
            lineMaterial.SetColor("_Color", gridColor);
        }

        // The spacing is the power of ten at or just above a tenth of the radius, so the grid
        // keeps about the same density at any zoom.
        float spacing = Mathf.Pow(10.0f, Mathf.Ceil(Mathf.Log10(cameraController.GetRadius()))) / 10.0f;
        Vector3 across = Vector3.right;
        Vector3 along = Vector3.forward;
        if (cameraController.Settings.MovementPlaneMode == CameraControllerSettings.MovementPlaneType.Dynamic)
        {
            across = transform.right;
            along = transform.up;
        }

        // The centre is Focus snapped to the grid, so the lines stay put while Focus moves.
        Vector3 centre = cameraController.Focus;
        centre -= across * (Vector3.Dot(centre, across) % spacing) + along * (Vector3.Dot(centre, along) % spacing);
        float extent = HalfLineCount * spacing;

        lineMaterial.SetPass(0);
        GL.PushMatrix();
        GL.Begin(GL.LINES);
        for (int i = -HalfLineCount; i <= HalfLineCount; i++)
        {
            DrawLine(centre + across * (i * spacing) - along * extent, centre + across * (i * spacing) + along * extent);
            DrawLine(centre + along * (i * spacing) - across * extent, centre + along * (i * spacing) + across * extent);
        }
        GL.End();
        GL.PopMatrix();
    }
    #endregion
}
