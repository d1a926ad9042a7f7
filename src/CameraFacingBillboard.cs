/*
 * Each LateUpdate turns this object toward a camera, the main camera if none is set, copying and
 * flipping an orthographic camera's rotation or looking at a perspective one.
 */
using UnityEngine;
 
public class CameraFacingBillboard : MonoBehaviour
{
    public Camera CameraToFace;
    public Vector3 RotationPlaneNormal = Vector3.zero;
 
    void LateUpdate()
    {
        if (CameraToFace == null)
        {
            CameraToFace = Camera.main;
        }
        if (CameraToFace == null) { return; }
 
        if (CameraToFace.orthographic)
        {
            transform.rotation = CameraToFace.transform.rotation;
            transform.Rotate(0, 180, 0, Space.Self);
        }
        else
        {
            Vector3 up = CameraToFace.transform.position;
            Vector3 faceDirection = CameraToFace.transform.up;
            if (RotationPlaneNormal != Vector3.zero)
            {
                // For a unit normal, the target is the camera offset projected onto the plane, so
                // the object turns only about the normal.
                up = transform.position - Vector3.Cross(RotationPlaneNormal, Vector3.Cross(RotationPlaneNormal, CameraToFace.transform.position - transform.position));
                faceDirection = RotationPlaneNormal;
            }
 
            transform.LookAt(up, faceDirection);
        }
    }
}
