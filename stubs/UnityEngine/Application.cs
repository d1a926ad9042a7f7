// A stand-in for the Unity engine: application, level loading, player prefs, resources and the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    static class Anchor { }
}

namespace UnityEngine.Assertions
{
    static class Anchor { }
}

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer = 13, IPhonePlayer = 8, Android = 11, WP8Player = 20 }

    public static class Application
    {
        // PERSISTENT_DATA_PATH, else a folder in the user's home; made if missing.
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// Always LinuxPlayer in this stub, on any machine, unlike Unity, which reports the
        /// platform the game runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        // Loads at the end of the frame.
        public static void LoadLevel(int index) => Host.pendingLevel = index;
        // Loads at the end of the first frame that ends with allowSceneActivation true.
        public static AsyncOperation LoadLevelAsync(int index) { return Host.pendingOperation = new AsyncOperation { level = index }; }
        /// <summary>
        /// Only prints the link, unlike Unity, which opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);
        /// <summary>
        /// Only prints, and the program keeps running, unlike Unity's Quit, which closes the
        /// player.
        /// </summary>
        public static void Quit() => Console.WriteLine("quit");
    }

    public class AsyncOperation : YieldInstruction
    {
        internal int level;
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        /// <summary>
        /// Jumps from 0.9 straight to 1 when the load runs, unlike Unity, where progress climbs
        /// from 0 while the level loads and waits at 0.9 until activation is allowed.
        /// </summary>
        public float progress => isDone ? 1 : 0.9f;
    }

    // Kept in a file under persistentDataPath, written on every set and read when first needed.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> cache;
        static string File => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (cache != null) return cache;
                cache = new Dictionary<string, object>();
                if (!System.IO.File.Exists(File)) return cache;
                foreach (var line in System.IO.File.ReadAllLines(File))
                {
                    var p = line.Split('\t');
                    if (p.Length == 3) cache[p[0]] = p[1] == "int" ? (object)int.Parse(p[2], CultureInfo.InvariantCulture) : float.Parse(p[2], CultureInfo.InvariantCulture);
                }
                return cache;
            }
        }
        static void Set(string key, object value)
        {
            Prefs[key] = value;
            System.IO.File.WriteAllLines(File, cache.Select(kv => kv.Key + "\t" + (kv.Value is int ? "int" : "float") + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
    }

    public static class Resources
    {
        internal static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

        // Stand-in extra for the host: a GameObject asset becomes a prefab (Host.MakePrefab).
        public static void Register(string name, Object asset)
        {
            if (asset is GameObject g) Host.MakePrefab(g);
            if (asset.name == null) asset.name = name.Substring(name.LastIndexOf('/') + 1);
            assets.Add(new KeyValuePair<string, Object>(name, asset));
        }
        public static Object Load(string path, Type systemTypeInstance)
        {
            return assets.FirstOrDefault(a => a.Key == path && systemTypeInstance.IsInstanceOfType(a.Value) && a.Value).Value;
        }
        // The assets registered under the folder path.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return assets.Where(a => a.Key.StartsWith(path.TrimEnd('/') + "/") && systemTypeInstance.IsInstanceOfType(a.Value) && a.Value).Select(a => a.Value).ToArray();
        }
    }

    public sealed class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}
