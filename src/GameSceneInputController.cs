/*
 * Each frame, unless Enabled is false, Update reduces one touch or the left mouse button to a
 * screen point and a touch phase. A held follow button takes that input first; otherwise it goes
 * to the create or destroy tool. The create path builds a hidden, inert body with PrepareNextBody,
 * shows it with RevealNextBody and sets it moving with LaunchNextBody, which hands it to the
 * Universe object; ClearNextBody discards a body that was never launched. The destroy path grows a
 * blast radius while the press is held and explodes bodies inside it on release. OnFollowPress and
 * OnFollowRelease pick a body for the camera to track, and fields such as NextBody, LaunchVector
 * and timeSincePress carry one gesture across frames.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;

public class GameSceneInputController : MonoBehaviour {

    /// <summary>
    /// Static switch that Update checks first; while it is false, no input is handled and no
    /// unlaunched body is cleared.
    /// </summary>
    public static bool Enabled = true;
    public const float BodyVelocityMultiplier = 1.0f;
    /// <summary>
    /// Upper bound for destroyRadiusMultiplier, so the blast radius is at most this fraction of the
    /// camera radius.
    /// </summary>
    private const float MaxDestroyRadiusMultiplier = 0.6f;
    /// <summary>
    /// Follow search radius as a fraction of the camera radius; MassToScale also uses it as the
    /// growth factor for bodies under mass 100.
    /// </summary>
    private const float FollowRadiusMultiplier = 0.3f;
    /// <summary>
    /// Added to destroyRadiusMultiplier on every processed destroy frame, so starting from 0 it
    /// reaches the 0.6 cap after 200 frames.
    /// </summary>
    private const float DestroyRadiusIncrementAmount = 0.003f;
    /// <summary>
    /// Seconds a press must last before the body is revealed, and also the spacing between
    /// asteroids sprayed during a drag.
    /// </summary>
    private const float LaunchDelay = 0.1f;

    public GameSceneController SceneController;
    public GameObject DestroyVisualizer;
    public GameObject FollowVisualizer;
    [HideInInspector]
    public CameraController cameraController;

    [HideInInspector]
    public GameObject NextBodyTemplate;

    /// <summary>
    /// Static, so the fixed and repulsive choices are shared by all instances instead of being held
    /// per component.
    /// </summary>
    [HideInInspector]
    public static bool NextBodyIsFixed;

    [HideInInspector]
    public static bool NextBodyIsRepulsive;

    [HideInInspector]
    public float NextBodyMass;

    [HideInInspector]
    public float NextBodyRPM;

    [HideInInspector]
    public GameObject NextBody;

    [HideInInspector]
    public string NextBodyPrefabName;

    [HideInInspector]
    public Vector3 LaunchVector;

    [HideInInspector]
    public bool InvalidLaunch;

    [HideInInspector]
    public GameObject OrbitCenter;

    /// <summary>
    /// Current tool; Update only acts on CREATE and DESTROY, and any other value ignores pointer
    /// input.
    /// </summary>
    private Tool tool;
    /// <summary>
    /// True between OnFollowPress and OnFollowRelease; while it is set, UpdateFollow takes the
    /// input and the destroy tool does nothing.
    /// </summary>
    private bool followPressed;
    /// <summary>
    /// Seconds since the press began, or since the last asteroid in spray mode.
    /// </summary>
    private float timeSincePress;
    /// <summary>
    /// Set on follow release so the destroy tool skips one frame and the release does not also
    /// destroy something.
    /// </summary>
    private bool disableDestroy;
    /// <summary>
    /// Fraction of the camera radius used as the destroy radius; reset to 0 when a destroy press
    /// begins.
    /// </summary>
    private float destroyRadiusMultiplier = 0.1f;
    /// <summary>
    /// Pointer position when the last asteroid was spawned; Vector3.zero marks that no position is
    /// stored yet.
    /// </summary>
    private Vector3 lastPosition;
    private string[] asteroidPrefabNames = new string[] { "Asteroid 1", "Asteroid 2", "Asteroid 3" };

    public void SetNextBodyTemplate(string prefabName)
    {
        // The name is stored before loading because PrepareNextBody copies it into
        // GravityHandler.PrefabName and branches on it.
        NextBodyPrefabName = prefabName;
        // Loads the prefab of that name from a Resources folder and passes it to the GameObject
        // overload.
        SetNextBodyTemplate(Resources.Load(prefabName, typeof(GameObject)) as GameObject);
    }

    public void SetNextBodyTemplate(GameObject template)
    {
        NextBodyTemplate = template;
        // The HUD preview is refreshed on every template change.
        SceneController.UserInterfaceController.HudUIController.SetNextBodyVisualizer(NextBodyTemplate);
    }

    public void SetNextBodyIsFixed(bool isFixed)
    {
        NextBodyIsFixed = isFixed;
    }

    public void SetNextBodyIsRepulsive(bool isRepulsive)
    {
        NextBodyIsRepulsive = isRepulsive;
    }

    public void SetNextBodyMass(int mass)
    {
        NextBodyMass = mass;
    }

    /// <summary>
    /// Accepts the text from the mass selector. Numbers are parsed, and the two special labels map
    /// to int.MaxValue and 0. Any other non-numeric text, or a number out of the int range, leaves
    /// the old mass unchanged.
    /// </summary>
    public void SetNextBodyMass(string mass)
    {
        try
        {
            NextBodyMass = int.Parse(mass);
        } catch (FormatException)
        {
            if(mass == "Ridiculous")
            {
                NextBodyMass = int.MaxValue;
            }
            if(mass == "?")
            {
                NextBodyMass = 0;
            }
        } catch (OverflowException)
        {
        }
    }

    public void SetNextBodyRPM(int rpm)
    {
        NextBodyRPM = rpm;
    }

    /// <summary>
    /// Accepts the text from the RPM selector. Numbers are parsed, and its label "?" maps to 0. Any
    /// other non-numeric or out-of-range text leaves the old RPM unchanged, as in the mass overload.
    /// </summary>
    public void SetNextBodyRPM(string rpm)
    {
        try
        {
            NextBodyRPM = int.Parse(rpm);
        } catch (FormatException)
        {
            if(rpm == "?")
            {
                NextBodyRPM = 0;
            }
        } catch (OverflowException)
        {
        }
    }

    public void SetTool(Tool tool)
    {
        this.tool = tool;

        // The HUD toggle is on only for the create tool; every other tool turns it off.
        bool toggleValue = tool == Tool.CREATE;
        SceneController.UserInterfaceController.HudUIController.ToolToggle.SetIsOn(toggleValue);
    }

    public static float MassToScale(float mass)
    {
        // Repulsive bodies carry a negative mass, so taking the absolute value gives them the same
        // size as attractive ones.
        mass = Mathf.Abs(mass);
        float scale;
        // int.MaxValue and 0 are what the "Ridiculous" and "?" mass labels produce, and both get
        // scale 50.
        if(mass == int.MaxValue)
        {
            scale = 50;
        } else if(mass == 0)
        {
            scale = 50;
        }
        else if(mass > 10000000)
        {
            // Above ten million, size grows by 20 per ten million and is capped at 200; for
            // example, 20,000,000 gives 80 + 40 = 120.
            scale = Mathf.Min(200.0f, 80 + 20f * mass / 10000000);
        }
        else if (mass >= 1000000)
        {
            // For example, 2,000,000 gives 30 + 50 × 0.2 = 40.
            scale = 30 + 50f * (mass / 10000000);
        }
        else if (mass >= 100000)
        {
            scale = 20 + 10f * (mass / 1000000);
        }
        else if (mass >= 10000)
        {
            scale = 10 + 10f * (mass / 100000);
        }
        else if (mass >= 1000)
        {
            // For example, 5,000 gives 3 + 3 × 0.5 = 4.5.
            scale = 3 + 3f * (mass / 10000);
        }
        else if (mass >= 100)
        {
            scale = 1 + 2f * (mass / 1000);
        }
        else
        {
            // For example, mass 50 gives 0.7 + 0.3 × 50/99 ≈ 0.85.
            scale = 0.7f + GameSceneInputController.FollowRadiusMultiplier * (mass / 99);
        }

        return scale;
    }

    /// <summary>
    /// Builds the next body at pos fully configured but inactive, with gravity off and colliders
    /// disabled, so it neither moves, collides nor blocks raycasts until LaunchNextBody;
    /// NextBodyTemplate must already be set.
    /// </summary>
    public void PrepareNextBody(Vector3 pos)
    {
        // Scale uses the mass before the repulsive sign flip; this makes no difference because
        // MassToScale takes the absolute value.
        float scale = GameSceneInputController.MassToScale(NextBodyMass);

        NextBody = Instantiate(NextBodyTemplate);
        GravityHandler gravity = NextBody.AddComponent<GravityHandler>();
        gravity.Mass = NextBodyMass;
        gravity.FixedPosition = NextBodyIsFixed;
        gravity.PrefabName = NextBodyPrefabName;
        gravity.AffectedByGravity = true;
        gravity.ProducesGravity = true;
        // Stays off until LaunchNextBody sets the velocity and enables it; GetNearestWormhole also
        // only counts wormholes whose handler is enabled.
        gravity.enabled = false;

        if (NextBodyPrefabName == "Asteroid 1" || NextBodyPrefabName == "Asteroid 2" || NextBodyPrefabName == "Asteroid 3")
        {
            // Asteroids are pulled by gravity but exert none.
            gravity.ProducesGravity = false;
        }
        
        if (NextBodyIsRepulsive)
        {
            // A repulsive body stores its mass as a negative number.
            gravity.Mass = -gravity.Mass;
        }

        // Only bodies that are not asteroids get a trail and an explosion.
        if (!(NextBodyPrefabName == "Asteroid 1" || NextBodyPrefabName == "Asteroid 2" || NextBodyPrefabName == "Asteroid 3"))
        {
            TrailRenderer trail = NextBody.AddComponent<TrailRenderer>();
            trail.startWidth = 0.2f;
            trail.endWidth = 0.1f;
            trail.autodestruct = false;
            trail.material = SceneController.GraphicsController.TrailMaterial;
            // Trail visibility follows the scene's draw-paths setting at the moment the body is
            // built.
            trail.enabled = SceneController.IsDrawPathsEnabled();
            trail.receiveShadows = false;
            trail.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            trail.time = 20.0f;

            MeshRenderer meshRenderer = NextBody.GetComponent<MeshRenderer>();
            if (meshRenderer == null)
            {
                meshRenderer = NextBody.GetComponentInChildren<MeshRenderer>();
            }

            if (meshRenderer != null)
            {
                // The trail takes the body's own mesh material when one exists, and its shader is
                // then switched to the additive particle shader.
                trail.material = meshRenderer.material;
            }

            trail.material.shader = Shader.Find("Mobile/Particles/Additive");
        }

        Rigidbody rigidbody = NextBody.AddComponent<Rigidbody>();
        // Kinematic, so the built-in physics engine applies no forces to it.
        rigidbody.isKinematic = true;
        rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;

        NextBody.transform.position = pos;
        NextBody.transform.localScale = Vector3.one * scale;

        // Colliders on the object and on a child are disabled so the unlaunched body cannot
        // collide and the orbit raycast in UpdateCreate passes through it.
        if (NextBody.GetComponent<Collider>())
        {
            NextBody.GetComponent<Collider>().enabled = false;
        }

        if (NextBody.GetComponentInChildren<Collider>())
        {
            NextBody.GetComponentInChildren<Collider>().enabled = false;
        }

        SimpleSpin spin = NextBody.AddComponent<SimpleSpin>();
        spin.RevolutionsPerMinute = NextBodyRPM;

        //Small bodies spin twice!
        if (Mathf.Abs(NextBodyMass) < 100 && NextBodyPrefabName != "Satellite 7")
        {
            // Adds a second spin about the x axis at the same RPM, for masses under 100 in either
            // sign, except Satellite 7.
            SimpleSpin spin2 = NextBody.AddComponent<SimpleSpin>();
            spin2.RevolutionsPerMinute = NextBodyRPM;
            spin2.Axis = Vector3.right;
        }

        CollisionHandler collision = NextBody.AddComponent<CollisionHandler>();
        // The collision handler receives the scene controller and this body's gravity handler.
        collision.SceneController = SceneController;
        collision.Gravity = gravity;

        if (!(NextBodyPrefabName == "Asteroid 1" || NextBodyPrefabName == "Asteroid 2" || NextBodyPrefabName == "Asteroid 3"))
        {
            // Each body that is not an asteroid gets its own explosion instance, parented at its
            // centre and kept inactive until needed.
            collision.Explosion = Instantiate(SceneController.GraphicsController.Explosion);
            collision.Explosion.transform.SetParent(NextBody.transform);
            collision.Explosion.transform.localPosition = Vector3.zero;
            collision.Explosion.SetActive(false);
            collision.ExplosionSound = SceneController.AudioController.Explosion;
        }

        if (NextBodyPrefabName == "Black Hole")
        {
            BlackHoleBehaviour blackHole = NextBody.GetComponent<BlackHoleBehaviour>();
            if (blackHole != null)
            {
                blackHole.SceneController = SceneController;
            }

            // Black holes, like wormholes below, turn off AllowCollisionsObject and pass the scene
            // controller to their behaviour component when that component exists.
            collision.AllowCollisionsObject = false;
        }

        if (NextBodyPrefabName == "Wormhole")
        {
            WormholeBehaviour wormholeBehaviour = NextBody.GetComponent<WormholeBehaviour>();
            if (wormholeBehaviour != null)
            {
                wormholeBehaviour.SceneController = SceneController;
            }

            collision.AllowCollisionsObject = false;
        }
        
        // Deactivated last, so every component is in place before RevealNextBody or LaunchNextBody
        // first shows the body.
        NextBody.SetActive(false);
    }

    public void RevealNextBody()
    {
        // Plays the pop sound and shows the prepared body without starting its motion.
        SceneController.AudioController.PlayPopSound();
        NextBody.SetActive(true);

        ParticleSystemDisabler[] particleSystemDisablers = NextBody.GetComponents<ParticleSystemDisabler>();
        if(particleSystemDisablers == null)
        {
            particleSystemDisablers = NextBody.GetComponentsInChildren<ParticleSystemDisabler>();
        }

        // For the Missile prefab, every SimpleSpin is set to 0 RPM and each ParticleSystemDisabler
        // found switches its particles on.
        if (particleSystemDisablers != null && NextBodyPrefabName == "Missile")
        {
            foreach (SimpleSpin spin in NextBody.GetComponents<SimpleSpin>())
            {
                spin.RevolutionsPerMinute = 0;
            }

            foreach(ParticleSystemDisabler disabler in particleSystemDisablers)
            {
                disabler.EnableParticles();
            }
        }
    }

    public void LaunchNextBody(Vector3 velocity)
    {
        // A short tap can end before RevealNextBody runs, so the body is activated here if needed.
        if (!NextBody.activeSelf)
        {
            NextBody.SetActive(true);
        }

        // A zero velocity, as from a tap without dragging, places the body without a sound.
        if(velocity != Vector3.zero)
        {
            SceneController.AudioController.PlayWhooshSound();
        }

        GravityHandler gravity = NextBody.GetComponent<GravityHandler>();
        gravity.Velocity = velocity;
        gravity.enabled = true;

        if (NextBody.GetComponent<Collider>())
        {
            NextBody.GetComponent<Collider>().enabled = true;
        }

        if (NextBody.GetComponentInChildren<Collider>())
        {
            NextBody.GetComponentInChildren<Collider>().enabled = true;
        }

        // Parenting under Universe puts the body in the set that is passed to
        // GravityHandler.Update each frame and that the destroy and follow searches scan.
        NextBody.transform.SetParent(SceneController.PhysicsController.Universe.transform);

        // Dropping the reference means a later ClearNextBody cannot destroy the launched body.
        NextBody = null;
        LaunchVector = Vector3.zero;
    }

    private void ClearNextBody()
    {
        // Destroys a body that was prepared but not launched, and resets the orbit target and
        // launch vector; Update calls this on every frame with no press.
        if (NextBody != null)
        {
            Destroy(NextBody);
        }

        OrbitCenter = null;
        LaunchVector = Vector3.zero;
    }

    public void UnfollowBody()
    {
        // Stops camera tracking and hides both follow indicators.
        cameraController.UnfollowGameObject();
        SceneController.UserInterfaceController.HudUIController.FollowEnabledImage.enabled = false;
        SceneController.UserInterfaceController.HudUIController.FollowOverlayImage.enabled = false;
    }

    /// <summary>
    /// Takes the camera controller from the main camera before any Start runs, because Start here
    /// and GameSceneController.Start already use it.
    /// </summary>
    private void Awake () {
        cameraController = SceneController.MainCamera.GetComponent<CameraController>();
    }

    private void Start () {
        // Starts with the Star - Orange template, then reads the initial mass, RPM and fixed state
        // from the body-selection controls.
        SetNextBodyTemplate("Star - Orange");
        SetNextBodyMass(SceneController.UserInterfaceController.BodySelectionUIController.MassSelector.GetValue());
        SetNextBodyRPM(SceneController.UserInterfaceController.BodySelectionUIController.RPMSelector.GetValue());
        SetNextBodyIsFixed(SceneController.UserInterfaceController.BodySelectionUIController.IsFixedToggle.isOn);
        // The scene's repulsive toggle starts off.
        SetNextBodyIsRepulsive(false);

        // In True3D mode the camera's movement plane is dynamic; otherwise it is static.
        if (GameSceneController.True3D)
        {
            cameraController.Settings.MovementPlaneMode = CameraControllerSettings.MovementPlaneType.Dynamic;
        }
        else
        {
            cameraController.Settings.MovementPlaneMode = CameraControllerSettings.MovementPlaneType.Static;
        }
    }

    private void Update () {

        if(!Enabled)
        {
            return;
        } 

        // Visualizers left on by an earlier tool or follow press are hidden.
        if (tool != Tool.DESTROY && DestroyVisualizer.activeSelf)
        {
            DestroyVisualizer.SetActive(false);
        }

        if(!followPressed && FollowVisualizer.activeSelf)
        {
            FollowVisualizer.SetActive(false);
        }

        // With no left-button activity and not exactly one touch, any unlaunched body is
        // discarded, so an interrupted gesture leaves nothing behind.
        if(!Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0) && Input.touchCount != 1)
        {
            ClearNextBody();
        }

        if (!cameraController.CameraToControl.enabled)
        {
            return;
        }

        // The follow indicators go off when nothing is followed or when the followed body produces
        // no gravity, such as an asteroid.
        if(cameraController.FollowedGameObject == null || (cameraController.FollowedGameObject.GetComponent<GravityHandler>() != null && !cameraController.FollowedGameObject.GetComponent<GravityHandler>().ProducesGravity))
        {
            SceneController.UserInterfaceController.HudUIController.FollowEnabledImage.enabled = false;
            SceneController.UserInterfaceController.HudUIController.FollowOverlayImage.enabled = false;
        }

        Vector2 screenCoordinates = Vector2.zero;
        // Stays -1 for the mouse, which is the pointer id EventSystem uses for the left mouse
        // button.
        int pointer = -1;
        if (Input.touchCount == 1)
        {
            screenCoordinates = Input.GetTouch(0).position;
            pointer = Input.GetTouch(0).fingerId;
        }
        else if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
        {
            screenCoordinates = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }

        //No screen coordinates to process.
        if (screenCoordinates == Vector2.zero)
        {
            return;
        }

        //Get touch phase
        TouchPhase phase = TouchPhase.Canceled;
        // A single touch supplies its own phase; the mouse is mapped to Began, Ended or Moved from
        // its button state.
        if (Input.touchCount == 1)
        {
            phase = Input.GetTouch(0).phase;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            phase = TouchPhase.Began;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            phase = TouchPhase.Ended;
        }
        else if (Input.GetMouseButton(0))
        {
            phase = TouchPhase.Moved;
        }

        //Handle follow stuff on top of other things
        if(UpdateFollow(screenCoordinates, pointer))
        {
            // While the follow button is held and the pointer is inside the viewport, the input
            // only moves the follow visualizer.
            return;
        }

        if(phase == TouchPhase.Stationary)
        {
            // A finger held still is treated as Moved, so the reveal timer and launch vector keep
            // updating during a hold.
            phase = TouchPhase.Moved;
        }
        
        if(phase == TouchPhase.Canceled)
        {
            // Canceled also covers any mouse state that none of the branches above matched.
            return;
        }

        if (tool == Tool.CREATE)
        {
            UpdateCreate(screenCoordinates, pointer, phase);
        }
        else if(tool == Tool.DESTROY)
        {
            UpdateDestroy(screenCoordinates, pointer, phase);
        }
    }

    /// <summary>
    /// Asteroid prefabs spray launched asteroids along a drag; every other prefab uses a slingshot
    /// of press, hold, drag and release.
    /// </summary>
    private void UpdateCreate(Vector2 screenCoordinates, int pointer, TouchPhase phase)
    {
        // A press over a UI element marks the launch invalid, and the body is then discarded on
        // release.
        InvalidLaunch = EventSystem.current.IsPointerOverGameObject(pointer);
        Vector3 worldCoordinates = cameraController.GetWorldCoordinates(screenCoordinates);

        // World points outside the camera view are ignored.
        if(!IsInViewport(worldCoordinates))
        {
            return;
        }

        if (NextBodyPrefabName == "Asteroid 1" || NextBodyPrefabName == "Asteroid 2" || NextBodyPrefabName == "Asteroid 3")
        {
            if(phase == TouchPhase.Began)
            {
                lastPosition = worldCoordinates;
                return;
            }
            
            if(phase == TouchPhase.Ended)
            {
                // Ending the drag resets lastPosition to the unset marker.
                lastPosition = Vector3.zero;
                return;
            }
            
            if (phase == TouchPhase.Moved && !InvalidLaunch)
            {
                // The first Moved frame without a stored position only records one.
                if (lastPosition == Vector3.zero)
                {
                    lastPosition = worldCoordinates;
                    return;
                }

                // For each LaunchDelay seconds of dragging, a random asteroid is created at the
                // pointer and launched at twice the pointer movement since the last one; a move of
                // 1.5 units gives a speed of 3.
                if (timeSincePress >= LaunchDelay)
                {
                    int randIndex = UnityEngine.Random.Range(0, asteroidPrefabNames.Length);
                    string asteroidPrefabName = asteroidPrefabNames[randIndex];

                    SetNextBodyTemplate(asteroidPrefabName);
                    PrepareNextBody(worldCoordinates);
                    // Asteroid prefabs are expected to carry an AsteroidBehaviour, which receives
                    // the scene controller.
                    NextBody.GetComponent<AsteroidBehaviour>().SceneController = SceneController;
                    RevealNextBody();

                    LaunchNextBody((worldCoordinates - lastPosition) * 2.0f);
                    
                    timeSincePress = 0;
                    lastPosition = worldCoordinates;
                }

                // The asteroid branch returns before the shared increment at the end, so time is
                // counted here once per frame.
                timeSincePress += Time.deltaTime;
            }

            return;
        } else {
            //Transition from stationary to pressed
            if (phase == TouchPhase.Began && !InvalidLaunch)
            {
                // Begins a fresh press by resetting the timer and preparing the hidden body at the
                // pointer.
                timeSincePress = 0;
                PrepareNextBody(worldCoordinates);
            }

            //Finished press
            if(phase == TouchPhase.Ended)
            {
                //Only reveal if it's a short tap, otherwise they have changed their minds
                if (timeSincePress < LaunchDelay && NextBody != null)
                {
                    // A longer press was already revealed by the Moved branch.
                    RevealNextBody();
                }
                
                if (NextBody != null)
                {
                    if (!InvalidLaunch)
                    {
                        // After a tap with no Moved frame, LaunchVector is still zero from the
                        // last launch or clear, so the body is placed at rest.
                        LaunchNextBody(LaunchVector);
                    }
                    else
                    {
                        // Released over UI, the prepared body is destroyed.
                        ClearNextBody();
                    }

                    OrbitCenter = null;
                }
            }

            //Fancy reveal animation / update
            if (phase == TouchPhase.Moved)
            {
                // A held press reveals the body once LaunchDelay has passed.
                if (timeSincePress >= LaunchDelay && NextBody != null && !NextBody.activeSelf)
                {
                    RevealNextBody();
                }

                if (NextBody != null)
                {
                    // Slingshot aim: the vector runs from the pointer back to the body, so
                    // dragging left launches right, and the speed equals the drag distance because
                    // the multiplier is 1.
                    LaunchVector = NextBody.transform.position - worldCoordinates;
                    LaunchVector *= BodyVelocityMultiplier;

                    //Make sure it's not NaN
                    if (float.IsNaN(LaunchVector.x) || float.IsNaN(LaunchVector.y) || float.IsNaN(LaunchVector.z))
                    {
                        LaunchVector = Vector3.zero;
                    }

                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    GravityHandler orbitCenterGravity = null;
                    // The unlaunched body's colliders are off, so the ray can only hit other
                    // objects; the one it hits becomes the candidate orbit centre.
                    if (Physics.Raycast(ray, out hit))
                    {
                        OrbitCenter = hit.collider.gameObject;
                        orbitCenterGravity = hit.collider.gameObject.GetComponent<GravityHandler>();
                    }

                    // Aiming at a body with gravity replaces the slingshot vector with a circular
                    // orbit speed, sqrt(G × (M + m) / r), taken perpendicular to the separation in
                    // the camera's movement plane and added to that body's own velocity. For
                    // example, G × (M + m) / r = 4 gives a speed of 2, and Abs keeps the root real
                    // when repulsive mass makes the sum negative.
                    if (orbitCenterGravity != null)
                    {
                        //Vis-viva equation
                        //a = -GM / (2 * E)
                        //Since orbit is so small it is likely just a circle
                        //a = radius

                        Vector3 delta = NextBody.transform.position - OrbitCenter.transform.position;
                        // A body sitting exactly on the centre gets no orbit, which avoids
                        // dividing by zero.
                        if (delta.magnitude != 0)
                        {
                            float velocityMagnitude = GravityHandler.G * (orbitCenterGravity.Mass + NextBodyMass) / delta.magnitude;
                            velocityMagnitude = Mathf.Sqrt(Mathf.Abs(velocityMagnitude));
                            Vector3 normal = Vector3.Cross(cameraController.DynamicMovementPlaneNormal, delta).normalized;
                            LaunchVector = normal * velocityMagnitude;
                            LaunchVector += orbitCenterGravity.Velocity;
                        }
                    }
                    else
                    {
                        OrbitCenter = null;
                    }

                    //Update next body visualizer. Less accurate when not from the center of mass.
                    GravityHandler nextBodyGravity = NextBody.GetComponent<GravityHandler>();
                    if (nextBodyGravity != null)
                    {
                        nextBodyGravity.Velocity = LaunchVector;
                    }
                }
            }
        }

        // Counts time for every phase outside the asteroid branch, including the frame that began
        // the press.
        timeSincePress += Time.deltaTime;
    }

    private void UpdateDestroy(Vector2 screenCoordinates, int pointer, TouchPhase phase)
    {
        // Hold to grow a blast ring, release to explode; a pointer over UI hides the ring and
        // skips the frame.
        bool shouldDestroy = !EventSystem.current.IsPointerOverGameObject(pointer);

        if (!shouldDestroy)
        {
            DestroyVisualizer.SetActive(false);
            return;
        }

        if(disableDestroy)
        {
            // One-frame skip after a follow release; see disableDestroy.
            disableDestroy = false;
            return;
        }

        // Turns the ring to lie in the camera's movement plane.
        DestroyVisualizer.transform.LookAt(DestroyVisualizer.transform.position + cameraController.MovementPlaneGameObject.transform.up, cameraController.DynamicMovementPlaneNormal);
        // Grows before the phase check, so on the Began frame it is incremented and then reset to
        // 0 below; after 100 further held frames it is 0.3.
        destroyRadiusMultiplier += DestroyRadiusIncrementAmount;
        if(destroyRadiusMultiplier > MaxDestroyRadiusMultiplier)
        {
            destroyRadiusMultiplier = MaxDestroyRadiusMultiplier;
        }

        if (phase != TouchPhase.Began && phase != TouchPhase.Moved && phase != TouchPhase.Ended)
        {
            return;
        }

        if (followPressed)
        {
            // A held follow button blocks destroying.
            return;
        }

        Vector3 worldCoordinates = cameraController.GetWorldCoordinates(screenCoordinates);

        if (!IsInViewport(worldCoordinates))
        {
            return;
        }

        if (phase == TouchPhase.Ended && shouldDestroy)
        {
            //Explode like regular
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {
                // The hit collider may sit on a child, so the handler is also looked up on the
                // parents; the blast is then centred on the hit body.
                CollisionHandler collision = hit.collider.gameObject.GetComponent<CollisionHandler>();
                if (collision == null)
                {
                    collision = hit.collider.gameObject.GetComponentInParent<CollisionHandler>();
                }

                if (collision != null && shouldDestroy)
                {
                    worldCoordinates = collision.gameObject.transform.position;
                    collision.Explode();
                }
            }

            // Each Universe child with a CollisionHandler explodes if its centre lies within
            // camera radius × multiplier plus half its scale magnitude; with a radius of 100 and a
            // multiplier of 0.3, that is 30 units plus the body's half-size.
            if (destroyRadiusMultiplier > 0)
            {
                foreach(Transform child in SceneController.PhysicsController.Universe.transform)
                {
                    CollisionHandler collision = child.gameObject.GetComponent<CollisionHandler>();

                    if(collision == null)
                    {
                        continue;
                    }

                    //Fancy destroy radius
                    Vector3 delta = worldCoordinates - child.position;
                    float distance = delta.magnitude;

                    float probableDestroyRadius = cameraController.GetRadius() * destroyRadiusMultiplier;
                    Vector3 currentCollisionScale = collision.gameObject.transform.localScale;
                    if (distance < probableDestroyRadius + currentCollisionScale.magnitude / 2)
                    {
                        collision.Explode();
                    }
                }
            }

            //Cleanup
            DestroyVisualizer.SetActive(false);
        }
        else if (phase == TouchPhase.Moved && shouldDestroy)
        {
           DestroyVisualizer.transform.position = worldCoordinates;
           // The ring scale is twice the blast radius, which makes it the diameter.
           DestroyVisualizer.transform.localScale = new Vector3(2, 2, 2) * cameraController.GetRadius() * destroyRadiusMultiplier;
        }
        else if (phase == TouchPhase.Began && shouldDestroy)
        {
            destroyRadiusMultiplier = 0;
            DestroyVisualizer.SetActive(true);
            DestroyVisualizer.transform.position = worldCoordinates;
            DestroyVisualizer.transform.localScale = new Vector3(2, 2, 2) * cameraController.GetRadius() * destroyRadiusMultiplier;
        }
    }

    public void OnFollowPress()
    {
        // From now until OnFollowRelease, UpdateFollow takes all pointer input.
        followPressed = true;
        FollowVisualizer.SetActive(true);
        FollowVisualizer.transform.LookAt(FollowVisualizer.transform.position + cameraController.MovementPlaneGameObject.transform.up, cameraController.DynamicMovementPlaneNormal);
    }

    public void OnFollowRelease()
    {
        // Picks a target in order: the body under the pointer, else the Universe child nearest the
        // visualizer within follow range, else nothing, in which case the camera unfollows.
        disableDestroy = true;
        followPressed = false;

        //Check raycast if exists -> use that
        //Check nearby if exists -> use that item closest to the center
        //Follow nothing -> Reset camera

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        //Raycast
        if (Physics.Raycast(ray, out hit))
        {
            cameraController.FollowGameObject(hit.collider.gameObject);
            SceneController.UserInterfaceController.HudUIController.FollowEnabledImage.enabled = true;
            SceneController.UserInterfaceController.HudUIController.FollowOverlayImage.enabled = true;

            FollowVisualizer.SetActive(false);
            return;
        }
        
        GameObject closestGameObject = null;

        //Iterate through universe objects
        foreach(Transform child in SceneController.PhysicsController.Universe.transform)
        {
            Vector3 delta = FollowVisualizer.transform.position - child.position;
            float distance = delta.magnitude;

            // Follow range is 0.3 × camera radius plus half the child's scale magnitude; among
            // several children in range, the one closest to the visualizer wins.
            float probableFollowRadius = cameraController.GetRadius() * GameSceneInputController.FollowRadiusMultiplier;
            Vector3 childScale = child.gameObject.transform.localScale;
            if (distance < probableFollowRadius + childScale.magnitude / 2)
            {
                if (closestGameObject == null)
                {
                    closestGameObject = child.gameObject;
                }
                else
                {
                    //Closer?
                    Vector3 closestDelta = closestGameObject.transform.position - FollowVisualizer.transform.position;
                    float closestDistance = closestDelta.magnitude;

                    if (distance < closestDistance)
                    {
                        closestGameObject = child.gameObject;
                    }
                }
            }
        }

        //Found something?
        if(closestGameObject != null)
        {
            cameraController.FollowGameObject(closestGameObject);
            SceneController.UserInterfaceController.HudUIController.FollowEnabledImage.enabled = true;
            SceneController.UserInterfaceController.HudUIController.FollowOverlayImage.enabled = true;
        }
        else
        {
            UnfollowBody();
        }

        FollowVisualizer.SetActive(false);
    }

    public bool UpdateFollow(Vector2 screenCoordinates, int pointer)
    {
        // Returns true, which consumes the input, only while follow is held and the pointer maps
        // inside the viewport; the visualizer then moves to the pointer with a diameter of 2 × 0.3
        // × camera radius.
        if (!followPressed)
        {
            return false;
        }

        Vector3 worldCoordinates = cameraController.GetWorldCoordinates(screenCoordinates);

        if (!IsInViewport(worldCoordinates))
        {
            return false;
        }

        FollowVisualizer.transform.position = worldCoordinates;
        FollowVisualizer.transform.localScale = new Vector3(2, 2, 2) * cameraController.GetRadius() * FollowRadiusMultiplier;
        FollowVisualizer.transform.LookAt(FollowVisualizer.transform.position + cameraController.MovementPlaneGameObject.transform.up, cameraController.DynamicMovementPlaneNormal);

        return true;

    }

    private bool IsInViewport(Vector3 position)
    {
        // Accepts a point whose viewport x and y lie in 0 to 1 and whose depth in world units from
        // the camera lies between the near and far clip planes.
        Vector3 viewportCoordinates = cameraController.CameraToControl.WorldToViewportPoint(position);

        return viewportCoordinates.x >= 0 && viewportCoordinates.x <= 1 && viewportCoordinates.y >= 0 && viewportCoordinates.y <= 1 && viewportCoordinates.z >= cameraController.CameraToControl.nearClipPlane && viewportCoordinates.z <= cameraController.CameraToControl.farClipPlane;
    }
}
