// A stand-in for the Unity engine: the host side (levels, the frame loop, script messages,
// coroutines, Instantiate and Destroy) that the start and the tests drive. Not part of Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Prefabs: build the object inactive (or inside a level builder) and pass it to MakePrefab or
    // Resources.Register, so that its scripts get no Awake or OnEnable; a prefab may be set
    // active again afterwards, and Instantiate gives an active clone.
    public static class Host
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int frame;
        internal static int? pendingLevel;
        internal static AsyncOperation pendingOperation;
        static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        static bool building;

        // Levels
        public static void RegisterLevel(int index, Action build) => levels[index] = build;
        public static int LoadedLevel { get; private set; }

        // Destroys the scene, runs the builder, then Awake and OnEnable on the new active objects.
        public static void LoadLevel(int index)
        {
            if (!levels.TryGetValue(index, out var build)) throw new ArgumentException("no level " + index);
            foreach (var g in SceneRoots()) DestroyNow(g);
            destroyQueue.Clear();
            coroutines.Clear();
            pendingLevel = null;
            pendingOperation = null;
            Physics.touching.Clear();
            Cleanup();
            building = true;
            try { build(); }
            finally { building = false; }
            LoadedLevel = index;
            foreach (var g in SceneRoots()) Refresh(g);
        }

        // Frames
        public static void RunFrame()
        {
            // What the start destroyed between frames (UI events) goes first, as at the end of
            // the last frame.
            DestroyQueued();
            frame++;
            Input.NextFrame();
            foreach (var m in scripts.ToArray())
            {
                if (Runs(m) && !m.started)
                {
                    m.started = true;
                    if (Call(m, "Start") is IEnumerator e) StartCoroutine(m, e);
                }
            }
            // FixedUpdate runs exactly once per frame here, just before Update, unlike Unity,
            // which runs it zero or more times a frame, once for each fixed time step that has
            // passed.
            Send("FixedUpdate");
            Physics.CheckTriggers();
            Send("Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && frame >= c.resumeFrame && Time.time >= c.wakeTime - 1E-4) Step(c);
            coroutines.RemoveAll(c => c.done);
            Send("LateUpdate");
            foreach (var g in objects.ToArray())
            {
                var camera = g.GetComponent<Camera>();
                if (camera is null || !camera.enabled || !g.live) continue;
                // Only the camera messages are sent, and the host renders nothing between
                // OnPreCull and OnPostRender, unlike Unity, which draws the camera's view in
                // between.
                foreach (var m in g.GetComponents<MonoBehaviour>()) if (Runs(m)) Call(m, "OnPreCull");
                foreach (var m in g.GetComponents<MonoBehaviour>()) if (Runs(m)) Call(m, "OnPostRender");
            }
            DestroyQueued();
            var operation = pendingOperation;
            if (operation != null && operation.allowSceneActivation)
            {
                LoadLevel(operation.level);
                operation.isDone = true;
            }
            else if (pendingLevel.HasValue) LoadLevel(pendingLevel.Value);
        }
        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

        // Input, as the player or a test feeds it; it takes effect from the next frame.
        public static Vector3 MousePosition { get; set; }
        internal static readonly bool[] mouseHeld = new bool[3];
        internal static readonly HashSet<int> mousePressed = new HashSet<int>(), mouseReleased = new HashSet<int>();
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        internal static float scroll;
        internal static Vector2[] touches = new Vector2[0];

        public static void PressMouse(int button) { if (!mouseHeld[button]) { mouseHeld[button] = true; mousePressed.Add(button); } }
        public static void ReleaseMouse(int button) { if (mouseHeld[button]) { mouseHeld[button] = false; mouseReleased.Add(button); } }
        public static void Scroll(float delta) => scroll += delta;
        public static void PressKey(KeyCode key) => keysHeld.Add(key);
        public static void ReleaseKey(KeyCode key) => keysHeld.Remove(key);
        public static void SetTouches(params Vector2[] positions) => touches = positions ?? new Vector2[0];
        public static bool PointerOverUI { get; set; }

        // Scene
        public static List<GameObject> SceneRoots() => objects.Where(g => !g.prefab && !g.destroyed && g.transform.p is null).ToList();

        public static GameObject MakePrefab(GameObject gameObject)
        {
            if (gameObject.transform.p is not null)
            {
                gameObject.transform.p.children.Remove(gameObject.transform);
                gameObject.transform.p = null;
            }
            foreach (var t in gameObject.GetComponentsInChildren<Transform>(true)) t.gameObject.prefab = true;
            StopDeadCoroutines();
            return gameObject;
        }

        public static void Reset()
        {
            foreach (var g in objects)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            objects.Clear(); scripts.Clear(); coroutines.Clear(); destroyQueue.Clear();
            Array.Clear(mouseHeld); mousePressed.Clear(); mouseReleased.Clear();
            keysHeld.Clear();
            scroll = 0; touches = new Vector2[0]; MousePosition = Vector3.zero; PointerOverUI = false;
            Input.Clear();
            frame = 0;
            Screen.SetResolution(800, 600, false);
            QualitySettings.SetQualityLevel(0);
            RenderSettings.ambientIntensity = 1;
            pendingLevel = null; pendingOperation = null; building = false;
            Physics.touching.Clear();
            Resources.assets.Clear();
            PlayerPrefs.cache = null;
        }

        // Awake (once) and OnEnable/OnDisable for the scripts of an object and its children whose
        // state changed, as Unity does when objects become active or inactive.
        internal static void Refresh(GameObject g)
        {
            if (building || g.prefab || g.destroyed) return;
            Activate(g);
            StopDeadCoroutines();
        }
        static void Activate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (c is not MonoBehaviour m || m.destroyed) continue;
                if (g.live && !m.awoken) { m.awoken = true; Call(m, "Awake"); }
                bool on = g.live && m.enabled && !m.destroyed;
                if (on && !m.onEnabled) { m.onEnabled = true; Call(m, "OnEnable"); }
                else if (!on && m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
            }
            foreach (var t in g.transform.children.ToArray()) Activate(t.gameObject);
        }

        static bool Runs(MonoBehaviour m) => !m.destroyed && m.enabled && m.gameObject.live;
        static void Send(string message)
        {
            foreach (var m in scripts.ToArray()) if (m.started && Runs(m)) Call(m, message);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (var t in g.transform.children.ToArray()) DestroyNow(t.gameObject);
                foreach (var c in g.components.ToArray()) if (c is not Transform) DestroyNow(c);
                g.transform.p?.children.Remove(g.transform);
                g.transform.destroyed = g.destroyed = true;
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                if (c is MonoBehaviour m)
                {
                    if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable"); }
                    if (m.awoken) Call(m, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }
        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                var queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in queue) DestroyNow(o);
            }
            Cleanup();
        }
        static void Cleanup()
        {
            objects.RemoveAll(g => g.destroyed);
            scripts.RemoveAll(m => m.destroyed);
            StopDeadCoroutines();
        }

        // Messages: instance methods of any access with the given parameter, cached per type.
        static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, Type parameter)
        {
            var key = (type, name, parameter);
            if (!methods.TryGetValue(key, out var mi))
            {
                var types = parameter == null ? Type.EmptyTypes : new[] { parameter };
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null && mi == null; t = t.BaseType) mi = t.GetMethod(name, flags, null, types, null);
                methods[key] = mi;
            }
            return mi;
        }
        internal static object Call(MonoBehaviour m, string name, object argument = null, Type parameter = null)
        {
            var mi = FindMethod(m.GetType(), name, parameter);
            return mi == null ? null : Invoke(m, mi, name, parameter == null ? null : new[] { argument });
        }
        internal static object Invoke(MonoBehaviour m, MethodInfo mi, string name, object[] arguments)
        {
            try { return mi.Invoke(m, arguments); }
            catch (TargetInvocationException e) { Report(m, name, e.InnerException); return null; }
        }
        static void Report(MonoBehaviour m, string name, Exception e)
        {
            // Prints only the script, method and message, unlike Unity, which logs the exception
            // with its stack trace; in both, the rest of the frame goes on.
            Console.WriteLine("exception in " + m.GetType().Name + "." + name + ": " + e.Message);
        }

        // Coroutines: yield null resumes in the next frame, WaitForSeconds after that much game time.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.live)
            {
                Debug.Log("coroutine not started: " + owner.gameObject.name + " is inactive");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                var n = c.routine.GetType().Name;
                Report(c.owner, n.StartsWith("<") ? n.Substring(1, n.IndexOf('>') - 1) : n, e);
                more = false;
            }
            if (!more) { c.done = true; return; }
            c.resumeFrame = frame + 1;
            c.wakeTime = c.routine.Current is WaitForSeconds w ? Time.time + (double)w.seconds : 0;
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == owner) c.done = true;
        }
        static void StopDeadCoroutines()
        {
            foreach (var c in coroutines) if (c.owner.destroyed || !c.owner.gameObject.live) c.done = true;
        }

        // Instantiate: a new object for every object of the hierarchy and a new instance of every
        // component, with the public and [SerializeField] fields of scripts (all fields of the
        // stand-in's own components) copied; references into the hierarchy point at the clones.
        internal static T Clone<T>(T original) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            // Only a GameObject or a component can be cloned in this stub, and any other Object,
            // such as a Material, throws NotSupportedException, unlike Unity's Instantiate, which
            // copies those assets too.
            if (source is null) throw new NotSupportedException("Instantiate of " + original?.GetType().Name);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(source, map);
            foreach (var pair in map) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            Refresh(root);
            return (T)map[original];
        }
        static GameObject CloneTree(GameObject g, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(g.name) { tag = g.tag, active = g.active };
            if (g.transform is RectTransform) clone.AddComponent<RectTransform>();
            map[g] = clone;
            map[g.transform] = clone.transform;
            foreach (var c in g.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(n);
                map[c] = n;
            }
            foreach (var t in g.transform.children)
            {
                var child = CloneTree(t.gameObject, map).transform;
                child.p = clone.transform;
                clone.transform.children.Add(child);
            }
            return clone;
        }
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            var type = source.GetType();
            if (!fields.TryGetValue(type, out var list))
            {
                var found = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                {
                    bool own = t.Assembly == typeof(Host).Assembly;
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (own || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                            found.Add(f);
                }
                fields[type] = list = found.ToArray();
            }
            foreach (var f in list) if (TryCopy(f.GetValue(source), map, out var v)) f.SetValue(target, v);
        }
        // Copies a field value as Unity's serialization would; false for what it does not keep.
        static bool TryCopy(object v, Dictionary<Object, Object> map, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
            if (v is Events.UnityEventBase e) { result = e.Clone(x => x is Object ox && map.TryGetValue(ox, out var mx) ? mx : x); return true; }
            var type = v.GetType();
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) if (TryCopy(a.GetValue(i), map, out var x)) n.SetValue(x, i);
                result = n;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (var x in (IList)v) n.Add(TryCopy(x, map, out var y) ? y : null);
                result = n;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                result = Activator.CreateInstance(type, true);
                CopyFields(v, result, map);
                return true;
            }
            return false;
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 seconds every frame, unlike Unity, where deltaTime is the measured,
        /// time-scaled length of the last frame.
        /// </summary>
        public static float deltaTime => Host.FrameTime;
        /// <summary>
        /// The same fixed value, unlike Unity, which gives the real length of the last frame here.
        /// </summary>
        public static float unscaledDeltaTime => Host.FrameTime;
        /// <summary>
        /// Game time is the number of frames run times 0.02, so 50 frames make 1 second. It goes
        /// back to 0 on Reset, and nothing scales it, unlike Unity's timeScale.
        /// </summary>
        public static float time => (float)(Host.frame * (double)Host.FrameTime);
    }
}
