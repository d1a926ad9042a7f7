using UnityEngine;

/// <summary>
/// Inspector settings of the camera controller: which devices and gestures may move the camera,
/// and how the movement plane is chosen. The defaults are the movement toggle's pan state with
/// everything enabled.
/// </summary>
[System.Serializable]
public class CameraControllerSettings
{
    public enum MovementPlaneType
    {
        Static,
        Dynamic
    }

    public enum TouchRotationType
    {
        Disabled,
        TwoFingerDrag
    }

    public enum TouchPanType
    {
        Disabled,
        TwoFingerDrag
    }

    public enum MousePanType
    {
        Disabled,
        RightButtonDrag
    }

    public enum MouseRotateType
    {
        MiddleButtonDrag,
        RightButtonDrag
    }

    #region Public Fields
    public bool TouchEnabled = true;
    public bool MouseEnabled = true;
    public bool KeyboardEnabled = true;
    public bool PanEnabled = true;
    public bool ZoomEnabled = true;
    public bool RotationEnabled = true;
    /// <summary>
    /// Static keeps the plane level, as the 2D game keeps bodies on y = 0. Dynamic turns it to face
    /// the camera, for the 3D expert mode.
    /// </summary>
    public MovementPlaneType MovementPlaneMode = MovementPlaneType.Static;
    public TouchRotationType TouchRotationMode = TouchRotationType.Disabled;
    public TouchPanType TouchPanMode = TouchPanType.TwoFingerDrag;
    public MousePanType MousePanMode = MousePanType.RightButtonDrag;
    public MouseRotateType MouseRotationMode = MouseRotateType.MiddleButtonDrag;
    #endregion
}

/// <summary>
/// Keeps the camera on a sphere around Focus, looking at it. Theta turns about the vertical, phi
/// is the elevation (pi/2 looks straight down) and radius is the distance. Pans, rotations and
/// zooms come from its own touch, mouse and keyboard input or from the On* calls, and it can
/// follow a body.
/// </summary>
public class CameraController : MonoBehaviour
{
    #region Public Fields
    public Camera CameraToControl;
    public CameraControllerSettings Settings = new CameraControllerSettings();
    /// <summary>
    /// The point the camera turns around and looks at. The movement plane passes through it.
    /// </summary>
    public Vector3 Focus;
    public GameObject FollowedGameObject;
    /// <summary>
    /// Stands at Focus with its forward along the plane normal, so its up lies in the plane.
    /// </summary>
    public GameObject MovementPlaneGameObject;
    public bool VisualizeMovementPlane;
    #endregion

    #region Public Properties
    /// <summary>
    /// The world's up in Static mode. In Dynamic mode the plane faces the camera.
    /// </summary>
    public Vector3 DynamicMovementPlaneNormal
    {
        get
        {
            if (Settings.MovementPlaneMode == CameraControllerSettings.MovementPlaneType.Dynamic)
            {
                return -CameraToControl.transform.forward;
            }

            return Vector3.up;
        }
    }
    #endregion

    #region Private Fields
    /// <summary>
    /// Phi stops at the poles, so the camera never passes over the top and turns upside down.
    /// </summary>
    private const float MaxPhi = Mathf.PI / 2.0f;
    private const float MinRadius = 2.0f;
    private const float MaxRadius = 500.0f;
    /// <summary>
    /// Radians turned by a drag across the whole screen height.
    /// </summary>
    private const float RotationSpeed = Mathf.PI;
    /// <summary>
    /// Zoom per pixel of pinch growth, as a fraction of the radius, the same as the tutorial's.
    /// </summary>
    private const float PinchZoomSpeed = 0.01f;
    /// <summary>
    /// Zoom per scroll step, as a fraction of the radius.
    /// </summary>
    private const float ScrollZoomSpeed = 0.1f;
    /// <summary>
    /// Screen heights panned per second while an arrow key is held.
    /// </summary>
    private const float KeyPanSpeed = 0.5f;
    /// <summary>
    /// Below this horizontal distance, as a fraction of the radius, the camera counts as straight
    /// above Focus, where theta cannot be read from its position.
    /// </summary>
    private const float PoleTolerance = 0.001f;

    private float theta;
    private float phi;
    private float radius;
    // A gesture goes on while its On* call came in the frame before. LateUpdate moves the
    // flags of this frame into the was* flags.
    private bool panning;
    private bool wasPanning;
    private bool rotating;
    private bool wasRotating;
    private Vector2 lastPanPosition;
    private Vector2 lastRotatePosition;
    private float lastPinchDistance;
    private Vector3 lastFollowedPosition;
    #endregion

    #region Public Methods
    /// <summary>
    /// Reads theta, phi and radius from where the camera stands and Focus. Callers that move the
    /// camera or Focus directly call it afterwards. Straight above Focus theta is kept.
    /// </summary>
    public void CalculateInitialThetaPhiRadius()
    {
        Vector3 offset = CameraToControl.transform.position - Focus;
        float horizontal = new Vector2(offset.x, offset.z).magnitude;
        if (horizontal > offset.magnitude * PoleTolerance)
        {
            theta = Mathf.Atan2(offset.x, -offset.z);
        }

        phi = Mathf.Clamp(Mathf.Atan2(offset.y, horizontal), -MaxPhi, MaxPhi);
        radius = Mathf.Clamp(offset.magnitude, MinRadius, MaxRadius);
    }

    public float GetPhi()
    {
        return phi;
    }

    public float GetRadius()
    {
        return radius;
    }

    public void RotateThetaTo(float theta)
    {
        if (Settings.RotationEnabled)
        {
            this.theta = theta;
        }
    }

    public void RotatePhiTo(float phi)
    {
        if (Settings.RotationEnabled)
        {
            this.phi = Mathf.Clamp(phi, -MaxPhi, MaxPhi);
        }
    }

    /// <summary>
    /// One step of a pan: Focus moves so that the plane point under the previous screen point
    /// comes under this one.
    /// </summary>
    public void OnPan(Vector2 screenPosition)
    {
        if (!Settings.PanEnabled)
        {
            return;
        }

        if (wasPanning)
        {
            MoveFocus(lastPanPosition, screenPosition);
        }

        lastPanPosition = screenPosition;
        panning = true;
    }

    /// <summary>
    /// One step of a rotation. Dragging right takes the camera left around Focus and dragging up
    /// lowers it, so the world turns with the drag.
    /// </summary>
    public void OnRotate(Vector2 screenPosition)
    {
        if (!Settings.RotationEnabled)
        {
            return;
        }

        if (wasRotating)
        {
            Vector2 delta = (screenPosition - lastRotatePosition) * RotationSpeed / Screen.height;
            theta -= delta.x;
            phi = Mathf.Clamp(phi - delta.y, -MaxPhi, MaxPhi);
        }

        lastRotatePosition = screenPosition;
        rotating = true;
    }

    /// <summary>
    /// A positive amount brings the camera nearer by that distance.
    /// </summary>
    public void OnZoom(float amount)
    {
        if (Settings.ZoomEnabled)
        {
            radius = Mathf.Clamp(radius - amount, MinRadius, MaxRadius);
        }
    }

    /// <summary>
    /// Where the ray through the screen point meets the movement plane through Focus.
    /// </summary>
    public Vector3 GetWorldCoordinates(Vector2 screenPosition)
    {
        Ray ray = CameraToControl.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0));
        Vector3 normal = DynamicMovementPlaneNormal;
        float denominator = Vector3.Dot(ray.direction, normal);
        // A ray along the plane never meets it; its origin stands in.
        if (denominator == 0)
        {
            return ray.origin;
        }

        return ray.origin + ray.direction * (Vector3.Dot(Focus - ray.origin, normal) / denominator);
    }

    /// <summary>
    /// Centres the body at once. After that Focus moves with it until it is unfollowed or
    /// destroyed.
    /// </summary>
    public void FollowGameObject(GameObject target)
    {
        FollowedGameObject = target;
        Focus = target.transform.position;
        lastFollowedPosition = Focus;
    }

    public void UnfollowGameObject()
    {
        FollowedGameObject = null;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Moves Focus by the plane distance between the points under the two screen positions.
    /// </summary>
    private void MoveFocus(Vector2 from, Vector2 to)
    {
        Focus += GetWorldCoordinates(from) - GetWorldCoordinates(to);
    }

    /// <summary>
    /// Two fingers drag to pan or rotate, as the touch modes say, and pinch to zoom.
    /// </summary>
    private void UpdateTouch()
    {
        if (Input.touchCount != 2)
        {
            lastPinchDistance = 0;
            return;
        }

        Vector2 first = Input.GetTouch(0).position;
        Vector2 second = Input.GetTouch(1).position;
        Vector2 middle = (first + second) / 2.0f;
        if (Settings.TouchPanMode == CameraControllerSettings.TouchPanType.TwoFingerDrag)
        {
            OnPan(middle);
        }

        if (Settings.TouchRotationMode == CameraControllerSettings.TouchRotationType.TwoFingerDrag)
        {
            OnRotate(middle);
        }

        float distance = (first - second).magnitude;
        // Zero means the pinch has just begun, so there is no growth yet.
        if (lastPinchDistance != 0)
        {
            OnZoom((distance - lastPinchDistance) * radius * PinchZoomSpeed);
        }

        lastPinchDistance = distance;
    }

    private void UpdateMouse()
    {
        if (Settings.MousePanMode == CameraControllerSettings.MousePanType.RightButtonDrag && Input.GetMouseButton(1))
        {
            OnPan(Input.mousePosition);
        }

        // The middle button rotates in both modes; rotate mode adds the right one.
        bool rotationButton = Input.GetMouseButton(2) || (Settings.MouseRotationMode == CameraControllerSettings.MouseRotateType.RightButtonDrag && Input.GetMouseButton(1));
        if (rotationButton)
        {
            OnRotate(Input.mousePosition);
        }

        if (Input.mouseScrollDelta.y != 0)
        {
            OnZoom(Input.mouseScrollDelta.y * radius * ScrollZoomSpeed);
        }
    }

    /// <summary>
    /// The arrow keys pan the view the way they point, as if the screen centre were dragged the
    /// other way.
    /// </summary>
    private void UpdateKeyboard()
    {
        Vector2 direction = Vector2.zero;
        if (Input.GetKey(KeyCode.RightArrow))
        {
            direction.x += 1;
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            direction.x -= 1;
        }

        if (Input.GetKey(KeyCode.UpArrow))
        {
            direction.y += 1;
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            direction.y -= 1;
        }

        if (direction == Vector2.zero || !Settings.PanEnabled)
        {
            return;
        }

        Vector2 centre = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f);
        MoveFocus(centre + direction * KeyPanSpeed * Screen.height * Time.deltaTime, centre);
    }
    #endregion

    #region Engine Functions
    private void Start()
    {
        CalculateInitialThetaPhiRadius();
    }

    private void Update()
    {
        if (Settings.TouchEnabled)
        {
            UpdateTouch();
        }

        if (Settings.MouseEnabled)
        {
            UpdateMouse();
        }

        if (Settings.KeyboardEnabled)
        {
            UpdateKeyboard();
        }
    }

    /// <summary>
    /// Places the camera from theta, phi and radius after every Update has moved Focus, and the
    /// movement plane object with it.
    /// </summary>
    private void LateUpdate()
    {
        // A destroyed body compares equal to null, which ends the follow.
        if (FollowedGameObject != null)
        {
            Focus += FollowedGameObject.transform.position - lastFollowedPosition;
            lastFollowedPosition = FollowedGameObject.transform.position;
        }

        float horizontal = radius * Mathf.Cos(phi);
        Vector3 offset = new Vector3(horizontal * Mathf.Sin(theta), radius * Mathf.Sin(phi), -horizontal * Mathf.Cos(theta));
        // The up is the way phi rises on the sphere. It stays defined straight above Focus, where
        // it points the way theta faces.
        Vector3 up = new Vector3(-Mathf.Sin(phi) * Mathf.Sin(theta), Mathf.Cos(phi), Mathf.Sin(phi) * Mathf.Cos(theta));
        CameraToControl.transform.position = Focus + offset;
        CameraToControl.transform.LookAt(Focus, up);

        Vector3 normal = DynamicMovementPlaneNormal;
        MovementPlaneGameObject.transform.position = Focus;
        MovementPlaneGameObject.transform.LookAt(Focus + normal, Vector3.Cross(CameraToControl.transform.right, normal));

        wasPanning = panning;
        panning = false;
        wasRotating = rotating;
        rotating = false;
    }
    #endregion
}
