/*
 * Saves and restores a game scene. The SaveFile constructor captures G, the camera pose and a PNG
 * screenshot written next to the save. It also keeps one GravitySimObject record for each universe
 * child that has both a GravityHandler and a CollisionHandler. Serialize and Deserialize convert a
 * SaveFile to and from bytes with BinaryFormatter, and SaveLoadController reads and writes those
 * bytes on disk. Populate rebuilds the scene by instantiating each prefab from Resources and
 * adding gravity, trail, rigidbody, spin and collision components by hand, with special cases for
 * asteroids, black holes and wormholes.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[System.Serializable]
public class SaveFile
{

    #region Public Properties
    /// <summary>
    /// Screenshot size in pixels. The render texture, the texture read into and the read rectangle
    /// all use it.
    /// </summary>
    public const int ScreenshotWidth = 220;
    public const int ScreenshotHeight = 150;

    /// <summary>
    /// Static, so BinaryFormatter leaves it out of the serialized save.
    /// </summary>
    public static string SavedGamesPath = Application.persistentDataPath + "/saves/";
    public string Name;
    public float CameraPositionX;
    public float CameraPositionY;
    public float CameraPositionZ;
    public float CameraForwardX;
    public float CameraForwardY;
    public float CameraForwardZ;
    public System.DateTime TimeCreated;
    public float G;
    public System.Collections.Generic.List<GravitySimObject> Objects;
    #endregion

    #region Constructors
    public SaveFile(string name, GameObject universe, Camera mainCamera)
    {
        Name = name;
        TimeCreated = System.DateTime.Now;
        G = GravityHandler.G;
        // The movement plane renderer is hidden for the screenshot, then set back to its earlier
        // state.
        var movementPlaneRenderer = mainCamera.GetComponent<MovementPlaneRenderer>();
        bool isMainCameraWireframeEnabled = false;
        if(movementPlaneRenderer != null)
        {
            isMainCameraWireframeEnabled = movementPlaneRenderer.enabled;
            movementPlaneRenderer.enabled = false;
        }
        // Renders the main camera once into an off-screen texture and reads the pixels back. The
        // camera's target is then cleared so it draws to the screen again.
        RenderTexture renderTexture = new RenderTexture (ScreenshotWidth, ScreenshotHeight, 24);
        mainCamera.targetTexture = renderTexture;
        Texture2D screenshotTexture = new Texture2D (ScreenshotWidth, ScreenshotHeight, TextureFormat.RGB24, false);
        // Activates the universe so the bodies are drawn into the screenshot. It stays active
        // afterwards.
        universe.SetActive (true);
        mainCamera.Render ();
        RenderTexture.active = renderTexture;
        screenshotTexture.ReadPixels (new Rect (0, 0, ScreenshotWidth, ScreenshotHeight), 0, 0);
        mainCamera.targetTexture = null;
        RenderTexture.active = null;
        UnityEngine.Object.Destroy (renderTexture);
        byte[] screenshot = screenshotTexture.EncodeToPNG ();
        UnityEngine.Object.Destroy (screenshotTexture);
        // Example: a save named Orbit writes "Orbit.gs3d - screenshot.png" in SavedGamesPath.
        var path = SavedGamesPath + name + ".gs3d - screenshot.png";
        File.WriteAllBytes (path, screenshot);
        if(movementPlaneRenderer != null)
        {
            movementPlaneRenderer.enabled = isMainCameraWireframeEnabled;
        }
        CameraPositionX = mainCamera.transform.position.x;
        CameraPositionY = mainCamera.transform.position.y;
        CameraPositionZ = mainCamera.transform.position.z;
        CameraForwardX = mainCamera.transform.forward.x;
        CameraForwardY = mainCamera.transform.forward.y;
        CameraForwardZ = mainCamera.transform.forward.z;
        Objects = new System.Collections.Generic.List<GravitySimObject> ();
        // Handlers may sit on the child or on a descendant. Children lacking either handler are
        // not saved, and a missing SimpleSpin is saved as an RPM of 0.
        foreach (Transform child in universe.transform)
        {
            var gravityHandler = child.gameObject.GetComponent<GravityHandler> ();
            if (gravityHandler == null)
            {
                gravityHandler = child.gameObject.GetComponentInChildren<GravityHandler>();
            }
            if (gravityHandler == null) 
                continue;
            var collisionHandler = child.gameObject.GetComponent<CollisionHandler> ();
            if (collisionHandler == null)
            {
                collisionHandler = child.gameObject.GetComponentInChildren<CollisionHandler>();
            }
            if (collisionHandler == null) 
                continue;
            var spin = child.gameObject.GetComponent<SimpleSpin> ();
            if(spin == null)
            {
                spin = child.gameObject.GetComponentInChildren<SimpleSpin>();
            }
            var rpm = 0.0f;
            if( spin != null)
            {
                rpm = spin.RevolutionsPerMinute;
            }
            GravitySimObject simObject= new GravitySimObject ();
            simObject.PrefabName = gravityHandler.PrefabName;
            simObject.Mass = gravityHandler.Mass;
            // Position is taken from the child itself, even when the handlers were found on a
            // descendant.
            simObject.PositionX = child.position.x;
            simObject.PositionY = child.position.y;
            simObject.PositionZ = child.position.z;
            simObject.VelocityX = gravityHandler.Velocity.x;
            simObject.VelocityY = gravityHandler.Velocity.y;
            simObject.VelocityZ = gravityHandler.Velocity.z;
            simObject.IsFixed = gravityHandler.FixedPosition;
            simObject.RPM = rpm;
            simObject.AffectedByGravity = gravityHandler.AffectedByGravity;
            simObject.ProducesGravity = gravityHandler.ProducesGravity;
            simObject.AllowCollisionsObject = collisionHandler.AllowCollisionsObject;
            Objects.Add (simObject);
        }
    }
    #endregion

    #region Public Methods
    public void Populate(GameSceneController sceneController, GameObject universe, CameraController cameraController)
    {        
        // Replaces the G that GameSceneController.Start set from GravityHandler.OriginalG.
        GravityHandler.G = G;
        cameraController.CameraToControl.transform.position = new Vector3 (CameraPositionX, CameraPositionY, CameraPositionZ);
        cameraController.CameraToControl.transform.forward = new Vector3 (CameraForwardX, CameraForwardY, CameraForwardZ);
        // After the saved position and direction are applied, the focus becomes the world point
        // under the screen centre. The camera's angles and radius are then worked out from that
        // state.
        cameraController.Focus = cameraController.GetWorldCoordinates(new Vector2(Screen.width / 2.0f, Screen.height / 2.0f));
        cameraController.CalculateInitialThetaPhiRadius ();
        foreach (var simObj in Objects)
        {
            // PrefabName is a Resources path, and Resources.Load returns null for a path it cannot
            // find.
            var body = Resources.Load(simObj.PrefabName, typeof(GameObject)) as GameObject;
            body = GameObject.Instantiate(body);
            body.transform.SetParent(universe.transform);
            // Scale is not stored in the save. It is recomputed from mass alone.
            var scale = GameSceneInputController.MassToScale (simObj.Mass);
            var gravityBehaviour = body.AddComponent<GravityHandler> ();
            gravityBehaviour.Mass = simObj.Mass;
            gravityBehaviour.FixedPosition = simObj.IsFixed;
            gravityBehaviour.Velocity = new Vector3 (simObj.VelocityX, simObj.VelocityY, simObj.VelocityZ);
            gravityBehaviour.PrefabName = simObj.PrefabName;
            gravityBehaviour.AffectedByGravity = simObj.AffectedByGravity;
            gravityBehaviour.ProducesGravity = simObj.ProducesGravity;
            gravityBehaviour.enabled = true;
            // Asteroids never produce gravity after loading, whatever the save holds, and they get
            // no trail and no explosion.
            if (simObj.PrefabName == "Asteroid 1" || simObj.PrefabName=="Asteroid 2" || simObj.PrefabName=="Asteroid 3")
            {
                gravityBehaviour.ProducesGravity = false;
            }
            if(simObj.PrefabName != "Asteroid 1" && simObj.PrefabName != "Asteroid 2" && simObj.PrefabName != "Asteroid 3" )
            {
                // A trail is enabled only if paths are currently drawn. Its material is the
                // scene's trail material, or the body's own mesh material when a MeshRenderer is
                // found, and its shader is then set to an additive particle shader.
                TrailRenderer trail = body.AddComponent<TrailRenderer>();
                trail.startWidth = 0.2f;
                trail.endWidth = 0.1f;
                trail.autodestruct = false;
                trail.material = sceneController.GraphicsController.TrailMaterial;
                trail.enabled = sceneController.IsDrawPathsEnabled();
                trail.receiveShadows = false;
                trail.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                // Fixed at 20 rather than GraphicsController.TrailLength, until SetDrawPaths next
                // sets the trail time.
                trail.time = 20f;
                var meshRenderer = body.GetComponent<MeshRenderer>();
                if (meshRenderer == null)
                {
                    meshRenderer = body.GetComponentInChildren<MeshRenderer>();
                }
                if(meshRenderer != null)
                {
                    trail.material = meshRenderer.material;
                }
                trail.material.shader = Shader.Find("Mobile/Particles/Additive");
            }
            var rigidBody = body.AddComponent<Rigidbody>();
            // A kinematic body is not moved by the physics engine; only the transform places it.
            rigidBody.isKinematic = true;
            rigidBody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            body.transform.position = new Vector3(simObj.PositionX, simObj.PositionY, simObj.PositionZ);
            body.transform.localScale = new Vector3(scale, scale, scale);

            var spin = body.AddComponent<SimpleSpin>();
            spin.RevolutionsPerMinute = simObj.RPM;
            // Bodies with absolute mass under 100, other than Satellite 7, get a second spin about
            // the X axis at the same RPM. Example: mass 50 gets both spins, while mass 150 or -150
            // gets only the first.
            if(Mathf.Abs(simObj.Mass) < 100.0f && simObj.PrefabName != "Satellite 7")
            {
                var spin2 = body.AddComponent<SimpleSpin>();
                spin2.RevolutionsPerMinute = simObj.RPM;
                spin2.Axis = Vector3.right;
            }

            // Each collision handler is linked to the scene and to the body's own gravity handler.
            var collisionHandler = body.AddComponent<CollisionHandler> ();
            collisionHandler.SceneController = sceneController;
            collisionHandler.Gravity = gravityBehaviour;
            collisionHandler.AllowCollisionsObject = simObj.AllowCollisionsObject;

            if (simObj.PrefabName != "Asteroid 1" && simObj.PrefabName != "Asteroid 2" && simObj.PrefabName != "Asteroid 3")
            {
                // Every non-asteroid body gets its own explosion instance, placed inactive at the
                // body's centre, along with the scene's explosion sound.
                collisionHandler.Explosion = GameObject.Instantiate(sceneController.GraphicsController.Explosion);
                collisionHandler.Explosion.transform.SetParent(body.transform);
                collisionHandler.Explosion.transform.localPosition = Vector3.zero;
                collisionHandler.Explosion.SetActive(false);
                collisionHandler.ExplosionSound = sceneController.AudioController.Explosion;
            }
            if (simObj.PrefabName == "Black Hole")
            {
                var blackHoleBehaviour = body.GetComponent<BlackHoleBehaviour>();
                if(blackHoleBehaviour != null)
                {
                    blackHoleBehaviour.SceneController = sceneController;
                }
                // Collisions are turned off on load whatever the saved flag says. The behaviour
                // gets the scene controller only when the prefab carries it; wormholes below
                // follow the same rule.
                collisionHandler.AllowCollisionsObject = false;
            }
            if (simObj.PrefabName == "Wormhole")
            {
                var wormholeBehaviour = body.GetComponent<WormholeBehaviour>();
                if (wormholeBehaviour != null)
                {
                    wormholeBehaviour.SceneController = sceneController;
                }
                collisionHandler.AllowCollisionsObject = false;
            }
        }
    }

    /// <summary>
    /// BinaryFormatter writes the whole object graph, including TimeCreated and the Objects list,
    /// whose element type is marked serializable.
    /// </summary>
    public byte[] Serialize()
    {
        var formatter = new BinaryFormatter();
        var memoryStream = new MemoryStream ();
        formatter.Serialize(memoryStream, this);
        memoryStream.Position = 0;
        return memoryStream.ToArray();
    }

    public static SaveFile Deserialize(byte[] serializedSaveFile)
    {
        var memoryStream = new MemoryStream (serializedSaveFile);
        var formatter = new BinaryFormatter();
        memoryStream.Position = 0;
        // Throws when the bytes are not a serialized SaveFile. A null array, which LoadFromFile
        // returns for a missing file, makes the MemoryStream constructor throw.
        return (SaveFile)formatter.Deserialize (memoryStream);
    }
    #endregion
}
    
[System.Serializable]
public class GravitySimObject
{
    #region Public Properties
    public string PrefabName;
    public float Mass;
    public float PositionX;
    public float PositionY;
    public float PositionZ;
    public float VelocityX;
    public float VelocityY;
    public float VelocityZ;
    public bool IsFixed;
    public float RPM;
    /// <summary>
    /// Defaults are true, and the SaveFile constructor overwrites all three from the body's
    /// handlers.
    /// </summary>
    public bool ProducesGravity = true;
    public bool AffectedByGravity = true;
    public bool AllowCollisionsObject = true;
    #endregion
}

public class SaveLoadController
{
    #region Public Fields
    /// <summary>
    /// Read by GameSceneController.Start. Null starts the scene without loading a save.
    /// </summary>
    public static string FileToLoad;
    #endregion
    #region Public Methods

    public static void SaveToFile(string fileName, byte[] data)
    {
        if (!File.Exists(fileName))
        {
            var fileStream = File.Create(fileName);
            fileStream.Close();
        }
        File.WriteAllBytes(fileName, data);
    }

    /// <summary>
    /// Returns null for a missing file instead of throwing.
    /// </summary>
    public static byte[] LoadFromFile(string fileName)
    {
        if(!File.Exists(fileName))
        {
            return null;
        }
        return File.ReadAllBytes(fileName);
    }

    #endregion

}
