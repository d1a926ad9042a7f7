// A stand-in for the Unity engine: sphere colliders, rigidbodies, triggers and raycasts.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public bool isTrigger { get; set; }
        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t is not null; t = t.p)
                    if (t.gameObject.GetComponent<Rigidbody>() is Rigidbody r) return r;
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        // Radius scaled by the largest scale of the object, centred on its position.
        internal float worldRadius
        {
            get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); }
        }
    }

    public enum CollisionDetectionMode { Discrete, Continuous }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
    }

    public static class Physics
    {
        internal static HashSet<long> touching = new HashSet<long>();

        static List<SphereCollider> Colliders()
        {
            var list = new List<SphereCollider>();
            foreach (var g in Host.objects)
                if (g.live)
                    foreach (var c in g.components) if (c is SphereCollider s && s.enabled) list.Add(s);
            return list;
        }

        // OnTriggerEnter to both sides when two colliders start to overlap and one has a Rigidbody.
        internal static void CheckTriggers()
        {
            var list = Colliders();
            int n = list.Count;
            var pos = new Vector3[n];
            var radius = new float[n];
            var body = new Rigidbody[n];
            for (int i = 0; i < n; i++) { pos[i] = list[i].transform.position; radius[i] = list[i].worldRadius; body[i] = list[i].attachedRigidbody; }
            var now = new HashSet<long>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    // isTrigger is never read, so every overlapping pair that has a Rigidbody gets
                    // OnTriggerEnter; Unity sends it only when at least one of the two colliders
                    // is a trigger.
                    if ((body[i] is null && body[j] is null) || ReferenceEquals(body[i], body[j])) continue;
                    float r = radius[i] + radius[j];
                    if ((pos[i] - pos[j]).sqrMagnitude >= r * r) continue;
                    long key = (long)list[i].id << 32 | (uint)list[j].id;
                    now.Add(key);
                    if (!touching.Contains(key)) entered.Add((list[i], list[j]));
                }
            touching = now;
            foreach (var (a, b) in entered) { Enter(a, b); Enter(b, a); }
        }
        static void Enter(Collider self, Collider other)
        {
            Notify(self.gameObject, other);
            var r = self.attachedRigidbody;
            if (r is not null && !ReferenceEquals(r.gameObject, self.gameObject)) Notify(r.gameObject, other);
        }
        static void Notify(GameObject g, Collider other)
        {
            foreach (var m in g.GetComponents<MonoBehaviour>())
                if (!m.destroyed) Host.Call(m, "OnTriggerEnter", other, typeof(Collider));
        }

        // The nearest enabled collider on an active object that the ray enters.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.PositiveInfinity;
            foreach (var c in Colliders())
            {
                Vector3 oc = ray.origin - c.transform.position;
                float r = c.worldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
                if (q <= 0 || b * b - q < 0) continue;
                float t = -b - Mathf.Sqrt(b * b - q);
                if (t < 0 || t >= best) continue;
                best = t;
                hit = new RaycastHit { collider = c, point = ray.origin + ray.direction * t, distance = t };
            }
            return hit.collider is not null;
        }
    }
}
