/*
 * Central hub of the game scene: holds the audio, graphics, physics, input and UI controllers and
 * acts through them for path trails, pause, quicksave and quickload, cycling the followed body,
 * and switching between perspective and a flat orthographic top view. On Start it resets gravity
 * and collisions, rebuilds any save named in SaveLoadController.FileToLoad, then applies stored
 * settings. Each frame it keeps orthographic camera sizes equal to the camera controller's radius
 * and moves the audio object to the main camera. Pause state is kept here and mirrored into the
 * static GravityHandler.Paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneController : MonoBehaviour
{
    #region Public Fields
    public GameSceneUIController UserInterfaceController;
    public GameSceneAudioController AudioController;
    public GameSceneGraphicsController GraphicsController;
    public GameScenePhysicsController PhysicsController;
    public GameSceneInputController InputController;
    public Camera MainCamera;
    public Camera BlackHoleCamera;
    public GameObject QuicksaveUniverse;
    public Shader BlackHoleShader;
    public GameObject Asteroid1;
    public GameObject Asteroid2;
    public GameObject Asteroid3;

    /// <summary>
    /// Static, so it keeps its value across scene loads. LoadSettings sets it from the ExpertMode
    /// preference, and SetTo3D uses it to choose the camera's movement plane mode.
    /// </summary>
    public static bool True3D = false;
    #endregion

    #region Private Fields
    private bool paused;
    private bool drawPathsEnabled;
    /// <summary>
    /// Camera tilt stored when switching to the flat view, so that returning to perspective
    /// restores it.
    /// </summary>
    private float lastCameraPhi;
    #endregion

    #region Public Methods
    public void SetDrawPaths(bool drawPaths)
    {
        foreach (Transform child in PhysicsController.Universe.transform)
        {
            var trail = child.gameObject.GetComponent<TrailRenderer>();
            if (trail == null)
                continue;
            // Children without a TrailRenderer are skipped. When paths are off, the time is set to
            // -1 and the renderer is disabled.
            trail.time = drawPaths ? GraphicsController.TrailLength : -1;
            trail.enabled = drawPaths;
        }
        drawPathsEnabled = drawPaths;
    }

    public bool IsDrawPathsEnabled()
    {
        return drawPathsEnabled;
    }
    
    public void SetPaused(bool paused)
    {
        this.paused = paused;
        GravityHandler.Paused = paused;
    }

    public bool IsPaused()
    {
        return paused;
    }

    public void BackToMenu()
    {
        Application.LoadLevel(0);
    }
    
    public void Quicksave()
    {
        // Any earlier copies are removed first, so QuicksaveUniverse only ever holds the latest
        // snapshot of the universe's children.
        foreach (Transform child in QuicksaveUniverse.transform)
        {
            Destroy(child.gameObject);
        }
        foreach (Transform child in PhysicsController.Universe.transform)
        {
            var copyObj = Instantiate(child.gameObject);
            copyObj.transform.SetParent(QuicksaveUniverse.transform);
        }
    }

    public void Quickload()
    {
        // When nothing has been saved, the current universe is left as it is.
        if (QuicksaveUniverse.transform.childCount == 0)
            return;
        foreach (Transform child in PhysicsController.Universe.transform)
        {
            Destroy(child.gameObject);
        }
        // Destroy waits for the end of the frame, so the old bodies are taken out now, or the
        // Quicksave below would copy them too.
        PhysicsController.Universe.transform.DetachChildren();
        // Moves the saved bodies themselves into the universe, which empties QuicksaveUniverse.
        // The Quicksave call then copies them again, so a later Quickload still has a snapshot to
        // restore.
        while (QuicksaveUniverse.transform.childCount > 0)
        {
            QuicksaveUniverse.transform.GetChild(0).SetParent(PhysicsController.Universe.transform);
        }
        Quicksave();
    }

    public void CycleObjects()
    {
        if (PhysicsController.Universe.transform.childCount == 0)
            return;
        // Walks the gravity-producing children in order and follows the one after the current
        // target. Example: A, B and C produce gravity and B is followed. The loop marks B, then
        // follows C. With nothing followed, A is chosen at once. With C followed, the loop ends
        // and the fallback below picks A.
        var followTarget = InputController.cameraController.FollowedGameObject;
        var foundTarget = false;
        GameObject firstTarget = null;
        foreach (Transform child in PhysicsController.Universe.transform)
        {
            var gravity = child.gameObject.GetComponent<GravityHandler>();
            if(gravity == null || !gravity.ProducesGravity)
            {
                continue;
            }
            if (firstTarget == null)
            {
                firstTarget = child.gameObject;
            }
            if (followTarget == null)
            {
                InputController.cameraController.FollowGameObject(child.gameObject);
                UserInterfaceController.HudUIController.FollowOverlayImage.enabled = true;
                UserInterfaceController.HudUIController.FollowEnabledImage.enabled = true;
                return;
            }
            if (followTarget != null && followTarget == child.gameObject && !foundTarget)
            {
                foundTarget = true;
            }
            else if (foundTarget)
            {
                InputController.cameraController.FollowGameObject(child.gameObject);
                UserInterfaceController.HudUIController.FollowOverlayImage.enabled = true;
                UserInterfaceController.HudUIController.FollowEnabledImage.enabled = true;
                return;
            }
        }
        // Wraps to the first body that produces gravity, so that Cycle never stops on an asteroid.
        InputController.cameraController.FollowGameObject(firstTarget != null ? firstTarget : PhysicsController.Universe.transform.GetChild(0).gameObject);
        UserInterfaceController.HudUIController.FollowOverlayImage.enabled = true;
        UserInterfaceController.HudUIController.FollowEnabledImage.enabled = true;
    }

    public void GoToZalraLinWebsite()
    {
        Application.OpenURL("http://www.studio.example");
    }

    public void SetTo3D(bool setTo3d)
    {
        if(setTo3d)
        {
            // Going back to perspective re-enables rotation and restores the tilt stored when the
            // flat view was entered.
            MainCamera.orthographic = false;
            BlackHoleCamera.orthographic = false;
            InputController.cameraController.Settings.RotationEnabled = true;
            InputController.cameraController.RotatePhiTo(lastCameraPhi);
            if (True3D)
            {
                InputController.cameraController.Settings.MovementPlaneMode = CameraControllerSettings.MovementPlaneType.Dynamic;
            }
            return;
        }
        // The flat view sizes both cameras to the current radius and turns the camera to theta 0
        // and phi π/2.
        lastCameraPhi = InputController.cameraController.GetPhi();
        MainCamera.orthographic = true;
        BlackHoleCamera.orthographic = true;
        MainCamera.orthographicSize = InputController.cameraController.GetRadius();
        BlackHoleCamera.orthographicSize = InputController.cameraController.GetRadius();
        // Rotation is switched on only around the two rotate calls and is left off afterwards,
        // holding the top view until SetTo3D(true).
        InputController.cameraController.Settings.RotationEnabled = true;
        InputController.cameraController.RotateThetaTo(0);
        InputController.cameraController.RotatePhiTo(Mathf.PI / 2.0f);
        InputController.cameraController.Settings.RotationEnabled = false;
        if (True3D)
        {
            InputController.cameraController.Settings.MovementPlaneMode = CameraControllerSettings.MovementPlaneType.Static;
        }
    }

    public void SaveSettings()
    {
        // The effect volume is read from the Explosion source, since SetSFXVolume gives every
        // effect source the same value.
        PlayerPrefs.SetFloat("MusicVolume", AudioController.Music.volume);
        PlayerPrefs.SetFloat("SfxVolume", AudioController.Explosion.volume);
    }

    public void LoadSettings()
    {
        // PlayerPrefs.GetFloat returns 0 for a key that was never stored, so missing volume keys
        // set both volumes to 0.
        AudioController.SetMusicVolume(PlayerPrefs.GetFloat("MusicVolume"));
        AudioController.SetSFXVolume(PlayerPrefs.GetFloat("SfxVolume"));
        // An ExpertMode value of 1 turns True3D on. Any other value, or a missing key, turns it
        // off.
        True3D = PlayerPrefs.GetInt("ExpertMode") == 1;
        QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("UniversalQualityLevel"));
        UserInterfaceController.SettingsUIController.MusicVolumeSlider.value = AudioController.Music.volume;
        UserInterfaceController.SettingsUIController.SfxVolumeSlider.value = AudioController.Select.volume;        
    }
    #endregion

    #region Engine Functions
    private void Start()
    {
        // Pause is cleared on every scene start because GravityHandler.Paused is static and can
        // still hold an earlier value.
        GameSceneInputController.Enabled = true;
        SetPaused(false);
        // G and collisions start as the settings screen shows them; a save sets its own G below.
        GravityHandler.G = GravityHandler.OriginalG;
        CollisionHandler.AllowCollisions = true;
        // The chosen save is rebuilt into the universe, and its name is shown in the save UI.
        if (SaveLoadController.FileToLoad != null)
        {
            var serializedSaveFile = SaveLoadController.LoadFromFile(SaveLoadController.FileToLoad);
            var saveFile = SaveFile.Deserialize(serializedSaveFile);
            saveFile.Populate(this, PhysicsController.Universe, InputController.cameraController);
            UserInterfaceController.SaveUIController.SaveGameName.text = saveFile.Name;
        }
        LoadSettings();
        
    }

    private void Update()
    {
        // The flat view's zoom follows the camera controller's radius through orthographicSize.
        if (MainCamera.orthographic)
        {
            MainCamera.orthographicSize = InputController.cameraController.GetRadius();
        }
        if(BlackHoleCamera.orthographic)
        {
            BlackHoleCamera.orthographicSize = InputController.cameraController.GetRadius();
        }
        AudioController.gameObject.transform.position = MainCamera.transform.position; 
    }
    #endregion
}
