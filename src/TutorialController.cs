/*
 * Runs a scripted, step-by-step in-game tutorial driven by a single step counter. Forward, Back
 * and SetStep change the counter and call RenderStep, whose switch applies that step's speech, UI
 * visibility, universe reset and timers. Update runs every frame alongside it: it advances on taps
 * when progression is allowed, enables only the game and camera input the current step needs, and
 * feeds animated finger positions to the camera controller during demo steps. It also advances
 * hands-on steps once the player completes the gesture, selection, launch or destruction. Timed
 * coroutines remember the step they started in and act only if that step is still current.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The steps form one linear sequence with three branches (intro, camera, universe building), each
/// of which ends by jumping back to the menu at step 2.
/// </summary>
public class TutorialController : MonoBehaviour {
    public GameSceneController SceneController;
    public Camera TutorialCamera;
    public Camera AlienCamera;
    public TutorialRaycastBlockerBehaviour RaycastBlocker;
    public SpeechBubbleBehaviour SpeechBubbleBehaviour;
    public GameObject AlienHelper;
    public Animator AlienHelperAnimator;
    public Text AlienSpeechContent;
    public GameObject AlienSpeechBubble;
    /// <summary>
    /// Delay between typed characters, also used to time bubble hiding and auto-advance; for "Now
    /// you give it a try!" (22 characters) typing takes 22 * 0.025 = 0.55 s.
    /// </summary>
    public const float TimeBetweenCharacters = 0.025f;
    /// <summary>
    /// Message currently being typed; each SayText coroutine compares its own message to this and
    /// stops once a different message has replaced it.
    /// </summary>
    private string currentText;
    /// <summary>
    /// Index into RenderStep's switch, kept within 0..LastStep because RenderStep resets any value
    /// outside that range to 0.
    /// </summary>
    private int currentStep;
    public GameObject TutorialSelectionButtons;
    public Animator FingersAnimator;
    public GameObject Finger0;
    public GameObject Finger1;
    public GameObject RotationPanButton;
    public GameObject BodySelectionButton;
    public GameObject AcceptButton;
    public GameObject Finger;
    public GameObject PressedFinger;
    public Animator FingerAnimator;
    public GravityHandler Sun;
    public TwoImageToggle ToolToggle;
    public GameObject ClearUniverseButton;

    public Transform UniverseBackup;
    public const string AlienName = "Nacho";
    /// <summary>
    /// When true, any tap or left-click release advances a step; steps that wait for a specific
    /// action or a timer set it false.
    /// </summary>
    bool allowProgression = true;
    /// <summary>
    /// Steps that Update also tests are named here, while RenderStep uses bare numbers for the
    /// rest, so renumbering steps means keeping these constants and the literal cases in line.
    /// </summary>
    public const int ComputerPanStep = 9;
    public const int PlayerPanStep = 11;
    public const int ComputerZoomStep = 14;
    public const int PlayerZoomStep = 16;
    public const int ComputerRotateStep = 21;
    public const int PlayerRotateStep = 23;
    public const int SelectBodyStep = 31;
    public const int LaunchPlanetStep = 40;
    public const int ComputerLaunchOrbitStep = 43;
    public const int LaunchPlanetOrbitStep = 46;
    public const int SunDestroyedStep = 50;
    public const int LastStep = 56;
    /// <summary>
    /// Blocks tap-to-advance and gameplay input until the end of the next Update, which clears it,
    /// so a release in that frame is not counted twice.
    /// </summary>
    bool buttonJustClicked;
    /// <summary>
    /// Screen distance between the two demo fingers in the previous frame; 0 means no earlier
    /// sample exists yet.
    /// </summary>
    float lastDeltaMag;
    /// <summary>
    /// Time spent in the current hands-on attempt; it is reset by the player steps and must pass
    /// one second before a gesture or launch completes the step.
    /// </summary>
    float actionTime;
    /// <summary>
    /// Seeded with the starting prefab name so Update only notices an actual change of selection.
    /// </summary>
    string lastSelectedPrefabName;
    /// <summary>
    /// Sum of absolute scroll-wheel movement during the player zoom step.
    /// </summary>
    float accumulatedMouseScrollDelta;
    /// <summary>
    /// The flag is set before SetStep(0) so that a release in the very first frame cannot skip the
    /// greeting.
    /// </summary>
    void Start() {
        buttonJustClicked = true;
        lastSelectedPrefabName = "Star - Orange";
        SetStep(0);
        AlienHelperAnimator.Play("Flip");
    }
    void Update() {
        // Keeps a touch from also producing mouse events, so the tap test below counts each touch
        // release only once.
        Input.simulateMouseWithTouches = false;

        if(allowProgression) {
            // A left-button release or the end of a lone touch counts as a tap.
            if(Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
                if(!buttonJustClicked) {
                    Forward();
                }
                }
            }

        // The static gameplay input switch is on only in the launch and sun-destroying steps, and
        // even then stays off during a frame flagged by buttonJustClicked.
        if(currentStep == LaunchPlanetStep || currentStep == LaunchPlanetOrbitStep || currentStep == SunDestroyedStep) {
            if(!buttonJustClicked) {
                GameSceneInputController.Enabled = true;
            } else {
                GameSceneInputController.Enabled = false;
            }
        } else {
            GameSceneInputController.Enabled = false;
        }

        // In demo steps the animated fingers' screen position is passed to the camera controller
        // as if it were player input, so the camera moves in time with the animation.
        if(FingersAnimator.gameObject.activeSelf) {
            if(currentStep == ComputerPanStep) {
                Vector2 pos = TutorialCamera.WorldToScreenPoint(FingersAnimator.gameObject.transform.position);
                SceneController.InputController.cameraController.OnPan(pos);
            }
            if(currentStep == ComputerRotateStep) {
                Vector2 pos = TutorialCamera.WorldToScreenPoint(FingersAnimator.gameObject.transform.position);
                SceneController.InputController.cameraController.OnRotate(pos);
            } else if(currentStep == ComputerZoomStep) {
                // Zoom amount = change in on-screen finger distance * camera radius * 0.01;
                // fingers moving from 200 px to 210 px apart at radius 100 give 10 * 100 * 0.01 =
                // 10, so the zoom scales with the current distance.
                float delta = ((Vector2)TutorialCamera.WorldToScreenPoint(Finger0.transform.position) - (Vector2)TutorialCamera.WorldToScreenPoint(Finger1.transform.position)).magnitude;
                // The first sampled frame only records the distance, so the camera does not jump
                // by the full finger gap.
                if(lastDeltaMag != 0) {
                    float magnitude = (delta - lastDeltaMag) * SceneController.InputController.cameraController.GetRadius() * 0.01f;
                    SceneController.InputController.cameraController.OnZoom(magnitude);
                }
                lastDeltaMag = delta;
            }
        } else {
            // Cleared while the fingers are hidden so the next zoom demo starts without a stale
            // sample.
            lastDeltaMag = 0;
        }

        // Device input reaches the camera only in the three player-try steps; in the demo steps
        // just the mode flags below are on, so only the fake fingers move it.
        if(currentStep == PlayerPanStep || currentStep == PlayerZoomStep || currentStep == PlayerRotateStep) {
            SceneController.InputController.cameraController.Settings.TouchEnabled = true;
            SceneController.InputController.cameraController.Settings.MouseEnabled = true;
            SceneController.InputController.cameraController.Settings.KeyboardEnabled = true;
        } else {
            SceneController.InputController.cameraController.Settings.TouchEnabled = false;
            SceneController.InputController.cameraController.Settings.MouseEnabled = false;
            SceneController.InputController.cameraController.Settings.KeyboardEnabled = false;
        }

        // Each camera mode is enabled only in its own demo and player steps, so a gesture cannot
        // pan during the zoom step, for example.
        if(currentStep == PlayerPanStep || currentStep == ComputerPanStep) {
            SceneController.InputController.cameraController.Settings.PanEnabled = true;
        } else {
            SceneController.InputController.cameraController.Settings.PanEnabled = false;
        }

        if(currentStep == PlayerZoomStep || currentStep == ComputerZoomStep) {
            SceneController.InputController.cameraController.Settings.ZoomEnabled = true;
        } else {
            SceneController.InputController.cameraController.Settings.ZoomEnabled = false;
        }

        if(currentStep == PlayerRotateStep || currentStep == ComputerRotateStep) {
            SceneController.InputController.cameraController.Settings.RotationEnabled = true;
        } else {
            SceneController.InputController.cameraController.Settings.RotationEnabled = false;
        }

        // A two-finger gesture completes a player step when the first touch ends after more than
        // one second of accumulated two-finger time.
        if(Input.touchCount == 2) {
            if(currentStep == PlayerPanStep) {
                if(Input.GetTouch(0).phase == TouchPhase.Ended && actionTime > 1) {
                    Forward();
                }
            }
            if(currentStep == PlayerZoomStep) {
                if(Input.GetTouch(0).phase == TouchPhase.Ended && actionTime > 1) {
                    Forward();
                }
            }
            if(currentStep == PlayerRotateStep) {
                if(Input.GetTouch(0).phase == TouchPhase.Ended && actionTime > 1) {
                    Forward();
                }
            }
            actionTime += Time.deltaTime;
        } else if (Input.GetMouseButton(1)
                || Input.GetMouseButtonUp(1)
                || Input.GetMouseButton(2)
                || Input.GetMouseButtonUp(2)) {
            if(currentStep == PlayerPanStep && (Input.GetMouseButtonUp(1)) && actionTime > 1) {
                Forward();
            }
            if(currentStep == PlayerRotateStep) {
                if(Input.GetMouseButtonUp(2) || Input.GetMouseButtonUp(1)) {
                    if(actionTime > 1) {
                        Forward();
                    }
                }
            }
            actionTime += Time.deltaTime;
        }
        // Wheel movement in either direction counts toward zooming; once the absolute total passes
        // 50 the step ends.
        if(currentStep == PlayerZoomStep) {
            accumulatedMouseScrollDelta += Mathf.Abs(Input.mouseScrollDelta.y);
            if(accumulatedMouseScrollDelta > 50) {
                Forward();
            }
        }

        // A change in the selected prefab completes the object-selection step. The stored name is
        // updated on every step, so it fires once per change, and the asteroid brush's own changes
        // of prefab do not end a hands-on step.
        if(lastSelectedPrefabName != SceneController.InputController.NextBodyPrefabName) {
            lastSelectedPrefabName = SceneController.InputController.NextBodyPrefabName;
            if(currentStep == SelectBodyStep) {
                Forward();
            }
        }
        // A destroyed Unity object compares equal to null, so this fires once the sun created by
        // ResetUniverse has been destroyed; this step has no timeout.
        if(currentStep == SunDestroyedStep && Sun == null) {
            Forward();
        }
        if(currentStep == LaunchPlanetStep || currentStep == LaunchPlanetOrbitStep) {
            // The launch steps finish once the universe holds more than four children and at least
            // one second has accumulated since the step began.
            if(SceneController.PhysicsController.Universe.transform.childCount > 4 && actionTime > 1) {
                Forward();
            }
            actionTime += Time.deltaTime;
        }
        // Cleared last so a flag raised during this frame's checks lasts until the end of this
        // frame only.
        buttonJustClicked = false;
    }

    /// <summary>
    /// Incrementing past LastStep cannot happen in practice, because LastStep itself jumps to 2,
    /// and RenderStep would reset any out-of-range value to 0.
    /// </summary>
    public void Forward() {
        currentStep++;
        SpeechBubbleBehaviour.Hide();
        SceneController.AudioController.AlienSpeech.Pause();
        RenderStep();
    }

    /// <summary>
    /// Back from step 0 yields -1, which RenderStep turns back into 0.
    /// </summary>
    public void Back() {
        currentStep--;
        SpeechBubbleBehaviour.Hide();
        RenderStep();
    }

    /// <summary>
    /// Used by the branch-ending steps to return to the menu; RenderStep runs again inside the
    /// calling case, and that case then just breaks.
    /// </summary>
    public void SetStep(int step) {
        currentStep = step;
        RenderStep();
    }

    /// <summary>
    /// The alien voice starts at a random point in its clip and plays for 0.035 s per character, so
    /// a 34-character line plays for 1.19 s while its text types out in 0.85 s.
    /// </summary>
    public void SayMessage(string message) {
        SpeechBubbleBehaviour.Show();
        SceneController.AudioController.AlienSpeech.Pause();
        SceneController.AudioController.AlienSpeech.time = Random.Range(0, SceneController.AudioController.AlienSpeech.clip.length);
        SceneController.AudioController.PlayAlienSpeech(message.Length * 0.035f);
        StartCoroutine(SayText(message));
    }

    /// <summary>
    /// Plays a random alien animation, then types the message one character per
    /// TimeBetweenCharacters, stopping early if a newer message replaced it.
    /// </summary>
    IEnumerator SayText(string message) {
        string[] anims = new string[] { "Happy", "Roll", "Jump", "Stretch", "Flip"};
        AlienHelperAnimator.Play(anims[Random.Range(0, anims.Length)]);
        currentText = message;
        AlienSpeechContent.text = string.Empty;
        for(int i = 0; i < currentText.Length; ++i) {
            yield return new WaitForSeconds(TimeBetweenCharacters);
            if(message != currentText) {
                yield break;
            }
            AlienSpeechContent.text += currentText[i];
        }
        // Five seconds after typing ends the tap hint is typed, but not in steps with progression
        // off, since a tap would do nothing there.
        yield return new WaitForSeconds(5);
        string continueMessage = "\n\n (Tap to continue)";
        for(int i = 0; i < continueMessage.Length; ++i) {
            yield return new WaitForSeconds(TimeBetweenCharacters);
            if(!allowProgression || message != currentText) {
                yield break;
            }
            AlienSpeechContent.text += continueMessage[i];
        }
    }
    /// <summary>
    /// Records the starting step so a late timer never hides a bubble that belongs to a later step.
    /// </summary>
    IEnumerator HideSpeechBubbleAfterTime(float seconds) {
        int step = currentStep;
        yield return new WaitForSeconds(seconds);
        if(step == currentStep) {
            SpeechBubbleBehaviour.Hide();
        }
    }
    /// <summary>
    /// Auto-advance used by demo and try steps; if the player already advanced, or a timeout from
    /// an earlier step fires late, the step check makes it do nothing.
    /// </summary>
    IEnumerator ForwardAfterTime(float seconds) {
        int step = currentStep;
        yield return new WaitForSeconds(seconds);
        if(step == currentStep) {
            Forward();
        }
    }

    /// <summary>
    /// Replaces the universe with fresh copies of the backup bodies and takes the first copy's
    /// GravityHandler as Sun, which the orbit launch and sun-destroyed check rely on. Destroy takes
    /// effect at the end of the frame, so old and new children coexist until then.
    /// </summary>
    public void ResetUniverse() {
        foreach(Transform child in SceneController.PhysicsController.Universe.transform) {
            Destroy(child.gameObject);
        }
        bool first = true;
        foreach(Transform child in UniverseBackup) {
            GameObject instance = Instantiate(child.gameObject);
            instance.transform.SetParent(SceneController.PhysicsController.Universe.transform);
            if(first) {
                Sun = instance.transform.GetComponent<GravityHandler>();
                first = false;
            }
        }
        // The camera's position and focus are set before CalculateInitialThetaPhiRadius so the
        // controller's values are derived from the new placement.
        SceneController.InputController.cameraController.CameraToControl.transform.position = new Vector3(0, 40, -90);
        SceneController.InputController.cameraController.Focus = Vector3.zero;
        SceneController.InputController.cameraController.CalculateInitialThetaPhiRadius();
    }
    /// <summary>
    /// Turns the animated finger's screen position into world coordinates through the camera
    /// controller, then prepares the next body there and makes it visible.
    /// </summary>
    public void FingerPress() {
        SceneController.InputController.PrepareNextBody(SceneController.InputController.cameraController.GetWorldCoordinates(TutorialCamera.WorldToScreenPoint(Finger.transform.position)));
        SceneController.InputController.RevealNextBody();
    }
    public void FingerRelease() {
        // Slingshot velocity: the vector from the finger's current world point back to the body,
        // so dragging away launches the opposite way, scaled by BodyVelocityMultiplier.
        Vector3 initialVelocity = SceneController.InputController.NextBody.transform.position - SceneController.InputController.cameraController.GetWorldCoordinates(TutorialCamera.WorldToScreenPoint(Finger.transform.position));
        initialVelocity *= GameSceneInputController.BodyVelocityMultiplier;
        // In the orbit demo the drag is ignored and a circular-orbit velocity around the sun
        // replaces it.
        if(currentStep == ComputerLaunchOrbitStep) {
            Vector3 objectToBeOrbited = SceneController.InputController.NextBody.transform.position - Sun.transform.position;
            // A zero distance would divide by zero, so in that case the drag velocity is kept.
            if(objectToBeOrbited.magnitude != 0) {
                // Circular orbit speed is sqrt(G(M + m) / r); with G(M + m) = 400 and r = 100 this
                // gives sqrt(4) = 2.
                float speed = GravityHandler.G * (Sun.Mass + SceneController.InputController.NextBodyMass) / objectToBeOrbited.magnitude;
                speed = Mathf.Sqrt(speed);
                // The cross product with the movement plane's normal is perpendicular to the
                // radius and lies in that plane, giving the direction of travel around the sun.
                Vector3 orbitDirection = Vector3.Cross(SceneController.InputController.cameraController.DynamicMovementPlaneNormal, objectToBeOrbited).normalized;
                initialVelocity = orbitDirection * speed;
                // Adding the sun's velocity makes the orbit relative to a moving sun.
                initialVelocity += Sun.Velocity;
            }
        }
        SceneController.InputController.LaunchNextBody(initialVelocity);
    }

    /// <summary>
    /// Applies only what a step changes; most state (progression, blocker, cameras, HUD) carries
    /// over from earlier cases, so steps must be entered in sequence or from the menu.
    /// </summary>
    void RenderStep() {
        if(currentStep < 0 || currentStep > LastStep) {
            currentStep = 0;
        }
        switch(currentStep) {

            case 0:
                // The universe and both toggles are reset so that a replay starts from the same
                // scene.
                buttonJustClicked = true;
                ResetUniverse();
                SceneController.UserInterfaceController.HudUIController.MovementToggle.SetIsOn(true);
                RotationPanButton.GetComponent<TwoImageToggle>().SetIsOn(true);
                allowProgression = true;
                TutorialSelectionButtons.SetActive(false);
                SayMessage("Hello. My name is Nacho the Alien.");
                break;
            case 1:
                SayMessage("I am here to teach you how to use Gravity Sim 3D!");
                break;
            case 2:
                // With progression off, a tap elsewhere does not leave the menu; only the
                // selection buttons shown here move on.
                allowProgression = false;
                TutorialSelectionButtons.SetActive(true);
                SceneController.UserInterfaceController.HudUIController.MovementToggle.SetIsOn(true);
                // The camera goes back to pan mode with the toggle, as a tap on it would set it.
                SceneController.UserInterfaceController.HudUIController.MovementToggle.GetComponent<MovementToggleBehaviour>().Toggle();
                SceneController.InputController.SetTool(Tool.CREATE);
                ResetUniverse();
                SayMessage("What would you like to learn?");
                break;
            case 3:
                TutorialSelectionButtons.SetActive(false);
                allowProgression = true;
                buttonJustClicked = true;
                SayMessage("Gravity Sim 3D is an awesome sandbox game using real world physics (most of the time).");
                break;
            case 4:
                SayMessage("You can create a beautiful universe where everything is in perfect harmony,");
                break;
            case 5:
                SayMessage("or you can create utterly ridiculous scenarios and see how they play out.");
                break;
            case 6:
                SayMessage("All this using realistic physics. \nThe universe is your oyster.");
                break;
            case 7:
                // End of the intro branch; back to the menu.
                SetStep(2);
                break;
            case 8:
                ResetUniverse();

                TutorialSelectionButtons.SetActive(false);
                allowProgression = true;
                buttonJustClicked = true;
                string panSpeech = "The camera can be moved around by dragging 2 fingers on the screen";
                // On mobile platforms the sentence ends with a period; elsewhere it goes on with
                // the mouse hint.
                if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player) {
                    panSpeech += ".";
                } else {
                    panSpeech += ", or by dragging with the right button pressed if you have a mouse.";
                }
                SayMessage(panSpeech);
                break;
            case ComputerPanStep:
                // Pan demo: the blocker is lowered, the fingers animate while Update drives the
                // camera, and the step moves on after 4.5 s.
                allowProgression = false;
                RaycastBlocker.Hide();
                FingersAnimator.gameObject.SetActive(true);
                FingersAnimator.Play("Pan");
                StartCoroutine(ForwardAfterTime(4.5f));
                break;
            case 10:
                RaycastBlocker.Show();

                allowProgression = true;
                FingersAnimator.gameObject.SetActive(false);
                string panTrySpeech = "Now you give it a try!";
                SayMessage(panTrySpeech);
                // Timers are tied to the typing time: 0.55 s + 2 = 2.55 s to hide the bubble, and
                // 0.2 s later the step advances so the bubble is gone first.
                StartCoroutine(HideSpeechBubbleAfterTime(panTrySpeech.Length * TimeBetweenCharacters + 2));
                StartCoroutine(ForwardAfterTime(panTrySpeech.Length * TimeBetweenCharacters + 2.2f));
                break;
            case PlayerPanStep:
                // The player step ends on a completed gesture, seen by Update, or after 10 s.
                actionTime = 0;
                RaycastBlocker.Hide();
                allowProgression = false;
                StartCoroutine(ForwardAfterTime(10.0f));
                break;
            case 12:
                buttonJustClicked = true;
                RaycastBlocker.Show();
                allowProgression = true;
                SayMessage("Nice one! now you know how to move around the universe!");
                break;
            case 13:
                ResetUniverse();

                string zoomSpeech = "Next we need to learn how to zoom. To zoom, pinch two fingers together like this";
                if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player) {
                    zoomSpeech += ".";
                } else {
                    zoomSpeech += ", or scroll if you have a mouse.";
                }
                SayMessage(zoomSpeech);
                break;
            case ComputerZoomStep:
                allowProgression = false;
                RaycastBlocker.Hide();
                FingersAnimator.gameObject.SetActive(true);
                FingersAnimator.Play("Zoom");
                StartCoroutine(ForwardAfterTime(4.5f));
                break;
            case 15:
                RaycastBlocker.Show();

                allowProgression = true;
                FingersAnimator.gameObject.SetActive(false);
                string zoomTrySpeech = "Now you give it a try!";
                SayMessage(zoomTrySpeech);
                StartCoroutine(HideSpeechBubbleAfterTime(zoomTrySpeech.Length * TimeBetweenCharacters + 4));
                StartCoroutine(ForwardAfterTime(zoomTrySpeech.Length * TimeBetweenCharacters + 4.2f));
                break;
            case PlayerZoomStep:
                actionTime = 0;
                // The wheel total is reset as well, since only this step accumulates it.
                accumulatedMouseScrollDelta = 0;
                RaycastBlocker.Hide();
                allowProgression = false;
                StartCoroutine(ForwardAfterTime(10.0f));
                break;
            case 17:
                buttonJustClicked = true;
                RaycastBlocker.Show();
                allowProgression = true;
                SayMessage("Super! You're a natural! The last thing is how to rotate the camera.");
                break;
            case 18:
                // Progression stays off until clicking the revealed rotation toggle moves the
                // tutorial on.
                allowProgression = false;

                string toggleSpeech = "This toggle switches between moving and rotating the camera. Try giving it a click.";
                SayMessage(toggleSpeech);
                RotationPanButton.SetActive(true);
                break;
            case 19:
                RotationPanButton.SetActive(false);
                // The movement toggle is forced off, which is rotate mode, whatever the player
                // clicked.
                SceneController.UserInterfaceController.HudUIController.MovementToggle.SetIsOn(false);
                allowProgression = true;
                buttonJustClicked = true;
                SayMessage("As you can see, the icon on the button has changed! This means you are now in rotate mode.");
                break;
            case 20:
                ResetUniverse();

                string rotateSpeech = "The camera can be rotated in the same way as it can be moved.";
                if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.WP8Player) {
                    rotateSpeech += " If you have a mouse, you can also drag with the middle or right button pressed.";
                }
                SayMessage(rotateSpeech);
                break;
            case ComputerRotateStep:
                allowProgression = false;
                RaycastBlocker.Hide();
                FingersAnimator.gameObject.SetActive(true);
                FingersAnimator.Play("Pan");
                StartCoroutine(ForwardAfterTime(4.5f));
                break;
            case 22:
                RaycastBlocker.Show();

                allowProgression = true;
                FingersAnimator.gameObject.SetActive(false);
                string rotateTrySpeech = "Now you give it a try!";
                SayMessage(rotateTrySpeech);
                StartCoroutine(HideSpeechBubbleAfterTime(rotateTrySpeech.Length * TimeBetweenCharacters + 2));
                StartCoroutine(ForwardAfterTime(rotateTrySpeech.Length * TimeBetweenCharacters + 2.2f));
                break;
            case PlayerRotateStep:
                actionTime = 0;
                RaycastBlocker.Hide();
                allowProgression = false;
                StartCoroutine(ForwardAfterTime(10.0f));
                break;
            case 24:
                buttonJustClicked = true;
                RaycastBlocker.Show();
                allowProgression = true;
                SayMessage("Brilliant! You learn fast! Thats all you need to know about camera movement.");
                break;
            case 25:
                // End of the camera branch; back to the menu.
                SetStep(2);
                break;
            case 26:
                ResetUniverse();

                TutorialSelectionButtons.SetActive(false);
                buttonJustClicked = true;
                allowProgression = true;
                SayMessage("Populating a universe is easy in Gravity Sim 3D! \nThe first step is to select an object.");
                break;
            case 27:
                // Waits for the body selection button to be clicked; taps elsewhere are ignored.
                allowProgression = false;
                SayMessage("To select an object, tap this button.");
                BodySelectionButton.SetActive(true);
                break;
            case 28:
                buttonJustClicked = true;
                allowProgression = true;
                BodySelectionButton.SetActive(false);
                SayMessage("As you can see, the screen behind me has changed.");
                break;
            case 29:
                SayMessage("You can select an object by tapping on one of them. \nA circle will appear around the selected object.");
                break;
            case 30:
                SayMessage("Go on then, select an object.");
                break;
            case SelectBodyStep:
                // The blocker object and alien camera are turned off so the selection screen takes
                // input; Update moves on when the selected prefab name changes.
                RaycastBlocker.Hide();
                RaycastBlocker.gameObject.SetActive(false);
                AlienCamera.enabled = false;
                allowProgression = false;
                break;
            case 32:
                AlienCamera.enabled = true;
                RaycastBlocker.gameObject.SetActive(true);
                RaycastBlocker.Show();
                allowProgression = true;
                SayMessage("Not what I would have selected but each to their own.");
                break;
            case 33:
                allowProgression = false;
                SayMessage("Once you have selected an object, tap the accept button to go back to the universe.");
                AcceptButton.SetActive(true);
                break;
            case 34:
                AcceptButton.SetActive(false);
                allowProgression = true;
                buttonJustClicked = true;
                SayMessage("Great! Now for the fun part.");
                break;
            case 35:
                SayMessage("You can place your object by tapping on the screen.");
                break;
            case 36:
                SayMessage("You can also launch it by dragging on the screen like this.");
                break;
            case 37:
                // Launch demo: the finger animation runs for 3.9 s, then step 38 leaves 3 s to
                // watch the launched body.
                allowProgression = false;
                AlienCamera.enabled = false;
                RaycastBlocker.Hide();
                Finger.SetActive(true);
                FingerAnimator.Play("Launch");
                StartCoroutine(ForwardAfterTime(3.9f));
                break;
            case 38:
                Finger.SetActive(false);
                StartCoroutine(ForwardAfterTime(3.0f));
                break;
            case 39:
                RaycastBlocker.Show();

                AlienCamera.enabled = true;
                allowProgression = true;
                string launchTrySpeech = "Give it a few goes!";
                SayMessage(launchTrySpeech);
                // "Give it a few goes!" has 19 characters: 0.475 s + 3 = 3.475 s to hide, 3.675 s
                // to advance.
                StartCoroutine(HideSpeechBubbleAfterTime(launchTrySpeech.Length * TimeBetweenCharacters + 3));
                StartCoroutine(ForwardAfterTime(launchTrySpeech.Length * TimeBetweenCharacters + 3.2f));
                break;
            case LaunchPlanetStep:
                // Free-launch attempt on a fresh universe with the HUD and alien hidden; it ends
                // after 10 s or when Update sees enough bodies.
                actionTime = 0;

                ResetUniverse();
                allowProgression = false;
                RaycastBlocker.Hide();
                RaycastBlocker.gameObject.SetActive(false);
                SceneController.UserInterfaceController.HudUIController.HideUI();
                AlienCamera.enabled = false;
                StartCoroutine(ForwardAfterTime(10.0f));
                break;
            case 41:
                buttonJustClicked = true;
                AlienCamera.enabled = true;
                RaycastBlocker.gameObject.SetActive(true);
                RaycastBlocker.Show();
                SceneController.UserInterfaceController.ShowHudUI();
                allowProgression = true;
                SayMessage("Super! As you can see, it can be hard to get objects into a stable orbit.");
                break;
            case 42:
                ResetUniverse();

                SayMessage("However, you can place things perfectly by dragging over the object you want to orbit like this.");
                break;
            // The release velocity in this step comes from FingerRelease's orbit branch rather
            // than the drag.
            case ComputerLaunchOrbitStep:
                allowProgression = false;
                AlienCamera.enabled = false;
                RaycastBlocker.Hide();
                Finger.SetActive(true);
                FingerAnimator.Play("Launch Orbit");
                StartCoroutine(ForwardAfterTime(3.9f));
                break;
            case 44:
                Finger.SetActive(false);
                StartCoroutine(ForwardAfterTime(3.0f));
                break;
            case 45:
                RaycastBlocker.Show();
                AlienCamera.enabled = true;
                allowProgression = true;
                string orbitTrySpeech = "Give it a few goes!";
                SayMessage(orbitTrySpeech);
                StartCoroutine(HideSpeechBubbleAfterTime(orbitTrySpeech.Length * TimeBetweenCharacters + 3));
                StartCoroutine(ForwardAfterTime(orbitTrySpeech.Length * TimeBetweenCharacters + 3.2f));
                break;
            case LaunchPlanetOrbitStep:
                actionTime = 0;

                ResetUniverse();
                allowProgression = false;
                RaycastBlocker.Hide();
                RaycastBlocker.gameObject.SetActive(false);
                // Only the HUD canvas object is hidden here, and step 47 shows it again.
                SceneController.UserInterfaceController.HudUIController.HudCanvas.gameObject.SetActive(false);
                AlienCamera.enabled = false;
                StartCoroutine(ForwardAfterTime(10.0f));
                break;
            case 47:
                buttonJustClicked = true;
                AlienCamera.enabled = true;
                RaycastBlocker.gameObject.SetActive(true);
                RaycastBlocker.Show();
                SceneController.UserInterfaceController.HudUIController.HudCanvas.gameObject.SetActive(true);
                // Progression stays off from step 46, so only the tool toggle moves on from here.
                ToolToggle.gameObject.SetActive(true);
                SayMessage("Awesome! You can switch to destroy mode by clicking this toggle. Give it a click.");
                break;
            case 48:
                allowProgression = true;
                buttonJustClicked = true;
                ToolToggle.gameObject.SetActive(false);
                SayMessage("Notice how the icon has changed to a stick of dynamite?");
                break;
            case 49:
                SayMessage("This means that whatever you click on now will be destroyed! " +
                    "\nTry clicking on the sun to destroy it.");
                break;
            case SunDestroyedStep:
                // The sun is recreated by ResetUniverse, and this step ends only when Update sees
                // it destroyed.
                buttonJustClicked = true;
                ResetUniverse();

                allowProgression = false;
                RaycastBlocker.Hide();
                RaycastBlocker.gameObject.SetActive(false);
                SceneController.UserInterfaceController.HudUIController.HideUI();
                AlienCamera.enabled = false;
                break;
            case 51:
                AlienCamera.enabled = true;
                allowProgression = true;
                RaycastBlocker.gameObject.SetActive(true);
                RaycastBlocker.Show();
                SceneController.UserInterfaceController.ShowHudUI();
                SayMessage("That was pretty sweet! One last thing to tell you.");
                break;
            case 52:
                // Progression stays off through the clear sequence; the shown buttons move it on
                // until step 54 restores tap-to-advance.
                allowProgression = false;
                SayMessage("If you decide you want to start again, you can simply clear the universe by first clicking here.");
                BodySelectionButton.SetActive(true);
                break;
            case 53:
                BodySelectionButton.SetActive(false);
                SayMessage("Then click the clear universe button.");
                ClearUniverseButton.SetActive(true);
                break;
            case 54:
                allowProgression = true;
                buttonJustClicked = true;
                ClearUniverseButton.SetActive(false);
                SayMessage("Voilà! The universe is now a blank canvas again!");
                break;
            case 55:
                ClearUniverseButton.SetActive(false);
                SayMessage("Thats the basics of universe construction.");
                break;
            case LastStep:
                // End of the universe branch; back to the menu.
                SetStep(2);
                break;
        }
    }
}
