// A stand-in for the Unity engine: objects, game objects, components, scripts and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal readonly int id = ++count;
        internal bool destroyed;
        static int count;

        public virtual string name { get; set; }

        // A destroyed object equals null, as in Unity.
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => id;

        // Takes effect at the end of the frame; OnDestroy is called then.
        public static void Destroy(Object o) { if (!Dead(o)) Host.destroyQueue.Add(o); }
        // Clones the whole hierarchy of a game object or component (see Host.Clone).
        public static T Instantiate<T>(T original) where T : Object { return Host.Clone(original); }
    }

    // The transform of a game object is a plain Transform; AddComponent<RectTransform>() (or
    // new GameObject(name, typeof(RectTransform))) swaps it for a RectTransform that keeps the
    // position and the place in the hierarchy, so GetComponent<RectTransform>() finds it.
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, prefab;
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag being set
        /// is not defined in its tag list.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Host.objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.p is null || transform.p.gameObject.activeInHierarchy);
        // In the scene and active: what receives messages.
        internal bool live => !prefab && !destroyed && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Host.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Host.Refresh(this);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m) Host.scripts.Add(m);
        }

        Transform ReplaceTransform(Type type)
        {
            if (transform.GetType() == type) return transform;
            var old = transform;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.TakeOver(old);
            t.gameObject = this;
            components[0] = transform = t;
            old.destroyed = true;
            return t;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }
        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (var c in transform.children) c.gameObject.Collect(list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.p)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(typeof(T));
                if (c is not null) return (T)(object)c;
            }
            return default;
        }

        // Calls the named method on every script of the object; the value is passed as is.
        public void SendMessage(string methodName, object value = null)
        {
            // When no script has the method, nothing happens here; Unity's SendMessage by default
            // logs an error that the message has no receiver.
            foreach (var m in GetComponents<MonoBehaviour>())
            {
                var mi = value == null ? null : Host.FindMethod(m.GetType(), methodName, value.GetType());
                if (mi != null) Host.Invoke(m, mi, methodName, new[] { value });
                else if ((mi = Host.FindMethod(m.GetType(), methodName, null)) != null) Host.Invoke(m, mi, methodName, null);
            }
        }

        // Active scene objects only.
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.live && g.name == name);
    }

    public class Component : Object
    {
        // Script state kept by the host (not copied by Instantiate).
        internal bool awoken, started, onEnabled;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour) Host.Refresh(gameObject);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine);
        // Calls the named method; its result runs as a coroutine if it is one.
        public Coroutine StartCoroutine(string methodName)
        {
            var mi = Host.FindMethod(GetType(), methodName, null);
            // A missing method throws here, whereas Unity logs an error that the coroutine
            // couldn't be started and does not throw.
            if (mi == null) throw new MissingMethodException(GetType().Name, methodName);
            return Host.Invoke(this, mi, methodName, null) is IEnumerator e ? StartCoroutine(e) : null;
        }
        public void StopAllCoroutines() => Host.StopCoroutines(this);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal double wakeTime;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
}
