// A stand-in for the Unity engine: Transform and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform p;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        internal Transform() { }

        internal void TakeOver(Transform old)
        {
            lp = old.lp; lr = old.lr; ls = old.ls; p = old.p; children = old.children;
            foreach (var c in children) c.p = this;
            if (p is not null) p.children[p.children.IndexOf(old)] = this;
        }

        public Vector3 localPosition { get { return lp; } set { lp = value; } }
        public Quaternion localRotation { get { return lr; } set { lr = value; } }
        public Vector3 localScale { get { return ls; } set { ls = value; } }
        public Transform parent => p;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void DetachChildren() { foreach (var child in children.ToArray()) child.SetParent(null); }
        // Iterates a snapshot, so changing the children inside a foreach is safe.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 position
        {
            get { return p is null ? lp : p.TransformPoint(lp); }
            set { lp = p is null ? value : p.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return p is null ? lr : p.rotation * lr; }
            set { lr = p is null ? value : Quaternion.Inverse(p.rotation) * value; }
        }
        /// <summary>
        /// Multiplies the parent's lossyScale and localScale component by component and leaves
        /// rotation out of the product. Unity derives lossyScale from the world matrix, so the two
        /// can differ for a rotated child under a non-uniformly scaled parent.
        /// </summary>
        public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        internal Vector3 TransformPoint(Vector3 v)
        {
            v = lp + lr * Vector3.Scale(ls, v);
            return p is null ? v : p.TransformPoint(v);
        }
        internal Vector3 InverseTransformPoint(Vector3 v)
        {
            if (p is not null) v = p.InverseTransformPoint(v);
            return Divide(Quaternion.Inverse(lr) * (v - lp), ls);
        }
        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            for (var t = parent; t is not null; t = t.p) if (ReferenceEquals(t, this)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (p is not null) p.children.Remove(this);
            p = parent is null || parent.destroyed ? null : parent;
            if (p is not null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                ls = p is null ? scale : Divide(scale, p.lossyScale);
            }
            Host.Refresh(gameObject);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self) => Rotate(Quaternion.Euler(xAngle, yAngle, zAngle), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Rotate(Quaternion.AngleAxis(angle, axis), relativeTo);
        void Rotate(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) lr = Quaternion.Normalize(lr * q);
            else rotation = Quaternion.Normalize(q * rotation);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    // Pivot at the centre. The anchored position is kept apart from the transform's position.
    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get; set; }
        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(anchoredPosition.x, anchoredPosition.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }
        public Vector2 offsetMin
        {
            get { return anchoredPosition - sizeDelta / 2; }
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += d / 2;
            }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + sizeDelta / 2; }
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += d / 2;
            }
        }
    }
}
