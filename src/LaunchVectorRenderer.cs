using UnityEngine;

/// <summary>
/// Draws the pending body's launch arrow and orbit preview with GL after the camera renders.
/// </summary>
public class LaunchVectorRenderer : MonoBehaviour
{
	public GameSceneInputController InputController;

	private Material lineMaterial;
	private Material orbitMaterial;
	private Color validColor = new Color (1f, 1f, 1f, 0.8f);
	private Color invalidColor = new Color (1f, 0f, 0f, 0.8f);
	private Color orbitColor = new Color (0.30196078f, 0.6509804f, 1f, 0.8f);

	void CreateLineMaterial ()
	{
		// Materials are created lazily on first draw and reused on later frames.
		if (!lineMaterial) 
		{
			lineMaterial = new Material (Shader.Find ("Unlit/ColorOnly"));
			lineMaterial.SetColor ("_Color", validColor);
		}
		if (!orbitMaterial)
		{
			orbitMaterial = new Material (Shader.Find ("Unlit/ColorOnly"));
			orbitMaterial.SetColor ("_Color", validColor);
		}
	}
	
	void OnPostRender()
	{
		// Nothing is drawn unless a body is being placed.
		if (InputController.NextBody == null)
			return;
		CreateLineMaterial ();
		if (InputController.OrbitCenter != null)
			DrawCircularOrbit ();
		DrawLaunchVector ();
	}

	private void DrawLaunchVector ()
	{
		// A zero vector means no drag yet, so no arrow is drawn.
		if (InputController.LaunchVector == Vector3.zero)
			return;
		if (InputController.InvalidLaunch)
		{
			lineMaterial.SetColor ("_Color", invalidColor);
		}
		else
		{
			lineMaterial.SetColor ("_Color", validColor);
		}
		lineMaterial.SetPass(0);
		GL.PushMatrix();
		GL.Begin(GL.LINES);
		GL.Vertex3(InputController.NextBody.transform.position.x, InputController.NextBody.transform.position.y, InputController.NextBody.transform.position.z);
		// The shaft runs opposite the launch vector, from the body to position minus LaunchVector.
		GL.Vertex3(InputController.NextBody.transform.position.x - InputController.LaunchVector.x, InputController.NextBody.transform.position.y - InputController.LaunchVector.y, InputController.NextBody.transform.position.z - InputController.LaunchVector.z);

		// The cross with the camera forward gives a sideways direction in screen space for the
		// arrowhead barbs.
		Vector3 left = Vector3.Cross (Camera.main.transform.forward, InputController.LaunchVector);
		Vector3 other = -left;
		// Barb ends sit at 80% along the shaft, offset by 0.2 of the sideways vector; both barbs
		// meet at the shaft midpoint.
		left = (left * 0.2f) + InputController.NextBody.transform.position - InputController.LaunchVector * 0.8f;
		other = (other * 0.2f) + InputController.NextBody.transform.position - InputController.LaunchVector * 0.8f;

		GL.Vertex3(left.x, left.y, left.z);
		GL.Vertex3(InputController.NextBody.transform.position.x - InputController.LaunchVector.x / 2f, InputController.NextBody.transform.position.y - InputController.LaunchVector.y / 2f, InputController.NextBody.transform.position.z - InputController.LaunchVector.z / 2f);
		GL.Vertex3(other.x, other.y, other.z);
		GL.Vertex3(InputController.NextBody.transform.position.x - InputController.LaunchVector.x / 2f, InputController.NextBody.transform.position.y - InputController.LaunchVector.y / 2f, InputController.NextBody.transform.position.z - InputController.LaunchVector.z / 2f);
		GL.End();
		GL.PopMatrix();
	}

	private void DrawCircularOrbit ()
	{
		if (InputController.NextBody == null || InputController.OrbitCenter == null)
			return;
		
		orbitMaterial.SetColor ("_Color", orbitColor);
		orbitMaterial.SetPass(0);
		GL.PushMatrix();

		// The difference in position between the new object and the OrbitCenter
		Vector3 sideVector = InputController.OrbitCenter.transform.position - InputController.NextBody.transform.position;

		// The normal of the plane on which the new object will orbit
		Vector3 movementPlaneNormal = Vector3.Cross (InputController.cameraController.DynamicMovementPlaneNormal, sideVector.normalized);

		// Using the cross product to specify an orthogonal normal
		movementPlaneNormal = Vector3.Cross (movementPlaneNormal, sideVector);
		// Normalized so the rotation below depends only on direction.
		movementPlaneNormal = movementPlaneNormal.normalized;

		Matrix4x4 matrix = new Matrix4x4();
		// Set up the matrix to rotate in any direction
		matrix.SetTRS(InputController.OrbitCenter.transform.position, Quaternion.FromToRotation(Vector3.up,movementPlaneNormal), Vector3.one);
		GL.MultMatrix(matrix);

		// The radius equals the current distance to the orbit center, so the circle passes through
		// the new body.
		float radius = sideVector.magnitude;
		// This is the key part: Making a circle 
		GL.Begin(GL.LINES); //We need to use Lines, otherwise the pixel wouldn't be connected
		// About 629 steps of 0.01 radians; with GL.LINES consecutive points are paired, so every
		// other gap is left undrawn.
		for(float i=0; i < 2*Mathf.PI; i+=0.01f) //Going 360 degree in 0.01 steps
			//This is the math formular to make a circle using sinus and cosine 
		{
			Vector3 vertex = new Vector3(Mathf.Cos(i) * radius, 0, Mathf.Sin(i) * radius);
			GL.Vertex3(vertex.x,vertex.y,vertex.z);
		}
		GL.End();
		GL.PopMatrix();
	}
}
