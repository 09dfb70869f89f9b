// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and local/world position, rotation and scale.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> kids = new List<Transform>();
        Vector3 lp, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        internal Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        /// <summary>
        /// Unity exposes lossyScale publicly as read-only, but here it is internal, so game code
        /// cannot read it. It is the plain per-axis product of the local scales up the chain.
        /// </summary>
        internal Vector3 lossyScale => parentT == null ? ls : Mul(parentT.lossyScale, ls);

        public Vector3 position
        {
            // Scale is applied as that per-axis product before the parent's whole rotation. So
            // with non-uniform scale above a rotated parent, the world position here differs from
            // Unity's matrix result, which carries the skew.
            get => parentT == null ? lp : parentT.position + parentT.rotation * Mul(parentT.lossyScale, lp);
            set => lp = parentT == null ? value : Div(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale);
        }

        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 right { get => rotation * Vector3.right; set => rotation = FromRight(value); }
        /// <summary>
        /// Unity's Transform.up and forward can also be set to turn the object. Here only right has
        /// a setter, so assigning up or forward does not compile.
        /// </summary>
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent { get => parentT; set => SetParent(value); }
        public Transform root => parentT == null ? this : parentT.root;
        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        // A child by name, or a path of names ("a/b"), inactive children included.
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
                if ((t = t.kids.FirstOrDefault(k => k.name == part)) == null) return null;
            return t;
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == parentT) return;
            bool was = go.activeInHierarchy;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Detach();
            if (p != null) Attach(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                ls = parentT == null ? scale : Div(scale, parentT.lossyScale);
            }
            if (was != go.activeInHierarchy) Engine.SetLive(go, !was);
        }

        internal void Attach(Transform p) { parentT = p; p.kids.Add(this); }
        internal void Detach() { parentT?.kids.Remove(this); parentT = null; }
        internal virtual void CopyFrom(Transform o) { lp = o.lp; lr = o.lr; ls = o.ls; }

        // In the object's own axes, as Unity's default Space.Self.
        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);

        // Points forward (z) at the target, up as near worldUp as it can.
        public void LookAt(Transform target, Vector3 worldUp = default)
        {
            Vector3 f = (target.position - position).normalized;
            if (f.sqrMagnitude == 0) return;
            Vector3 r = Cross(worldUp.sqrMagnitude == 0 ? Vector3.up : worldUp, f).normalized, u = Cross(f, r);
            float t = r.x + u.y + f.z, s;
            if (t > 0) { s = MathF.Sqrt(t + 1) * 2; rotation = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4); }
            else if (r.x > u.y && r.x > f.z) { s = MathF.Sqrt(1 + r.x - u.y - f.z) * 2; rotation = new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
            else if (u.y > f.z) { s = MathF.Sqrt(1 + u.y - r.x - f.z) * 2; rotation = new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s); }
            else { s = MathF.Sqrt(1 + f.z - r.x - u.y) * 2; rotation = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s); }
        }

        // The shortest rotation taking the x axis to dir (half a turn about z when dir points the other way).
        static Quaternion FromRight(Vector3 dir)
        {
            Vector3 b = dir.normalized, c = Cross(Vector3.right, b);
            float w = 1 + b.x;
            if (w < 1e-6f) return b.sqrMagnitude == 0 ? Quaternion.identity : Quaternion.AngleAxis(180, Vector3.forward);
            float m = MathF.Sqrt(c.sqrMagnitude + w * w);
            return new Quaternion(c.x / m, c.y / m, c.z / m, w / m);
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    // The pivot stays in the middle; offsets are the corners relative to the anchors, as Unity derives them.
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Unity's RectTransform has public anchoredPosition, pivot and rect. Here the anchored
        /// position and size are reachable only through sizeDelta and the offsets, and the pivot is
        /// fixed at the centre.
        /// </summary>
        Vector2 anchored, size = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 sizeDelta { get => size; set => size = value; }

        public Vector2 offsetMin
        {
            get => anchored - size * 0.5f;
            set { Vector2 d = value - offsetMin; size = size - d; anchored = anchored + d * 0.5f; }
        }

        public Vector2 offsetMax
        {
            get => anchored + size * 0.5f;
            set { Vector2 d = value - offsetMax; size = size + d; anchored = anchored + d * 0.5f; }
        }

        internal override void CopyFrom(Transform o)
        {
            base.CopyFrom(o);
            if (o is RectTransform r) { anchored = r.anchored; size = r.size; anchorMin = r.anchorMin; anchorMax = r.anchorMax; }
        }
    }
}
