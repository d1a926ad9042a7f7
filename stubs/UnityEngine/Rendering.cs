// A stand-in for the Unity engine: camera, screen and rendering. Nothing is drawn; the renderer
// parts keep their settings only.
using System;
using BigGustave;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
    // Unity is left-handed: the camera looks along its +z, with +y up and +x right.
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture is null ? Screen.width : targetTexture.width;
        public int pixelHeight => targetTexture is null ? Screen.height : targetTexture.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var g in Host.objects)
                    if (g.tag == "MainCamera" && g.live && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        /// <summary>
        /// Draws nothing, unlike Unity, which renders the camera's view into its target texture or
        /// the screen.
        /// </summary>
        public void Render() { }

        // Half the height of the view at a distance along the forward axis.
        float HalfHeight(float depth) => orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        // x and y from 0 to 1 across the view, z the distance along the camera's forward.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight(l.z), w = h * aspect;
            return new Vector3(l.x / (2 * w) + 0.5f, l.y / (2 * h) + 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        // Starts on the near plane.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = HalfHeight(1), w = h * aspect;
            var d = new Vector3((2 * position.x / pixelWidth - 1) * w, (2 * position.y / pixelHeight - 1) * h, 1);
            var r = transform.rotation;
            if (orthographic) return new Ray(transform.position + r * new Vector3(d.x, d.y, nearClipPlane), r * Vector3.forward);
            return new Ray(transform.position + r * (d * nearClipPlane), r * d);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 800;
        public static int height { get; private set; } = 600;
        /// <summary>
        /// The new size takes effect at once and fullscreen is ignored; in Unity the switch happens
        /// only after the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class QualitySettings
    {
        static int level;
        /// <summary>
        /// Only the index is stored, with no range check, and no quality settings change.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = index;
        public static int GetQualityLevel() => level;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1;
    }

    public static class GL
    {
        /// <summary>
        /// Every GL call below has an empty body and draws nothing, unlike Unity's immediate-mode
        /// drawing.
        /// </summary>
        public const int LINES = 1;
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void MultMatrix(Matrix4x4 m) { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader with the given name; Unity returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) => this.shader = shader;
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; }
        public bool SetPass(int pass) => true;
        public void SetVector(string name, Vector4 value) { }
    }

    public class Renderer : Behaviour
    {
        public Material material { get; set; }
        public bool receiveShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5;
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public bool autodestruct { get; set; }
    }

    public class Light : Behaviour { }

    public class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1;
        public float startSpeed { get; set; } = 5;
        public bool isPlaying { get; private set; } = true;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    // Pixels are RGBA bytes, row 0 at the bottom as in Unity.
    public class Texture2D : Texture
    {
        byte[] pixels;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) => Resize(width, height);
        void Resize(int w, int h) { width = w; height = h; pixels = new byte[w * h * 4]; }

        // Nothing is rendered: the image stays blank.
        public void ReadPixels(Rect source, int destX, int destY) { }

        public byte[] EncodeToPNG()
        {
            var png = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4;
                    png.SetPixel(new Pixel(pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3], false), x, height - 1 - y);
                }
            return png.Save();
        }

        // Takes the size of the image read.
        public bool LoadImage(byte[] data)
        {
            Png png;
            try { png = Png.Open(data); }
            catch (Exception) { return false; }
            Resize(png.Width, png.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = png.GetPixel(x, height - 1 - y);
                    int i = (y * width + x) * 4;
                    pixels[i] = p.R; pixels[i + 1] = p.G; pixels[i + 2] = p.B; pixels[i + 3] = p.A;
                }
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored and only the texture is kept, while Unity uses both to
        /// cut and place the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }
}
