// Stand-in for Unity's 2D physics: Physics2D queries, Collider2D (circle, box), Rigidbody2D, Collision2D, RaycastHit2D,
// and the fixed step that moves bodies, keeps them out of walls and sends the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    // Unity's bits: 1 and 2 freeze the x and y position, 4 the rotation.
    public enum RigidbodyConstraints2D { FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public RigidbodyConstraints2D constraints;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedDeltaTime);
        }

        // The part of a move the constraints let through.
        internal Vector2 Free(Vector2 v)
        {
            if (((int)constraints & 1) != 0) v.x = 0;
            if (((int)constraints & 2) != 0) v.y = 0;
            return v;
        }
    }

    // A collider's world shape: a circle (centre c, radius r) or an axis-aligned box (centre c, half size h).
    struct Shape
    {
        public Vector2 c, h;
        public float r;
        public bool box;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        // Colliders register while enabled on an active object, as the physics world holds them.
        protected void OnEnable() { if (!Physics2D.colliders.Contains(this)) Physics2D.colliders.Add(this); }
        protected void OnDisable() { Physics2D.colliders.Remove(this); }

        // Unity's attachedRigidbody: the body on this object or the nearest parent.
        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();

        internal virtual Shape World(Vector2 scale) => new Shape { c = transform.position };

        // The world shape: the transform's position, sizes times the scale.
        internal Shape World()
        {
            Vector2 s = Vector2.one;
            for (Transform t = transform; t != null; t = t.parent) { s.x *= t.localScale.x; s.y *= t.localScale.y; }
            return World(s);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape World(Vector2 s) => new Shape { c = transform.position, r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        /// <summary>
        /// The box stays axis-aligned whatever the transform's rotation, while Unity's
        /// BoxCollider2D turns with its object.
        /// </summary>
        internal override Shape World(Vector2 s) =>
            new Shape { c = transform.position, h = new Vector2(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y)) / 2, box = true };
    }

    public class Collision2D
    {
        readonly Collider2D other;

        internal Collision2D(Collider2D other) { this.other = other; }

        // Like Unity: the object of the other collider's body, else of the collider.
        public GameObject gameObject
        {
            get { Rigidbody2D body = other.Body; return body != null ? body.gameObject : other.gameObject; }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        internal float distance;

        // Like Unity: the transform of the collider's body, else of the collider.
        public Transform transform => collider == null ? null : collider.Body != null ? collider.Body.transform : collider.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        const int DefaultRaycastLayers = ~4; // every layer but "Ignore Raycast"
        const float Skin = 0.01f;            // colliders this close touch, so a body resting on a wall keeps its contact

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly Dictionary<Collider2D, Shape> still = new Dictionary<Collider2D, Shape>(ReferenceEqualityComparer.Instance);
        static List<Pair> contacts = new List<Pair>();

        [ModuleInitializer]
        internal static void Init()
        {
            Engine.OnFixedStep += Step;
            Engine.OnFrameEnd += still.Clear;
            Engine.OnReset += () => { colliders.Clear(); contacts.Clear(); still.Clear(); };
        }

        // A collider's world shape. Those without a body hold still between steps, so theirs is kept until the frame ends.
        static Shape Of(Collider2D c)
        {
            if (still.TryGetValue(c, out Shape s)) return s;
            s = c.World();
            if (c.Body == null) still[c] = s;
            return s;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Shape circle = new Shape { c = point, r = radius };
            return Live(layerMask).Where(c => Overlap(circle, Of(c), 0, out _)).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            Shape dot = new Shape { c = point };
            return Live(layerMask).FirstOrDefault(c => Overlap(dot, Of(c), 0, out _));
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        // Hits nearest first. As with queriesStartInColliders off, a collider holding the origin is not hit.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 d = direction.normalized;
            var hits = new List<RaycastHit2D>();
            if (d.sqrMagnitude == 0) return hits.ToArray();
            Shape reach = float.IsInfinity(distance) ? default
                : new Shape { c = origin + d * distance / 2, h = new Vector2(Math.Abs(d.x), Math.Abs(d.y)) * distance / 2, box = true };
            foreach (Collider2D c in Live(layerMask))
            {
                if (reach.box && Apart(reach, Of(c), 0)) continue;
                float t = Entry(Of(c), origin, d);
                if (t >= 0 && t <= distance) hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static List<Collider2D> Live(int layerMask) =>
            colliders.Where(c => c != null && (layerMask & 1 << c.gameObject.layer) != 0 && c.enabled && c.gameObject.activeInHierarchy).ToList();

        // The fixed step: bodies move by their velocity, solid colliders of bodies are pushed out of solid colliders
        // without a body, then pairs that touch get Enter/Stay messages and pairs that parted get Exit.
        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                // Bodies move by their velocity alone, with no gravity or drag applied as Unity's
                // Rigidbody2D would.
                Vector2 move = body.Free(body.velocity) * dt;
                if (move.sqrMagnitude > 0) body.transform.position += (Vector3)move;
            }

            still.Clear();
            var live = Live(~0).Select(c => (c, body: c.Body)).ToList();
            Shape[] shapes = live.Select(l => Of(l.c)).ToArray();
            for (int i = 0; i < live.Count; i++) // two solid bodies that overlap move apart, half each
                for (int j = i + 1; j < live.Count; j++)
                {
                    Rigidbody2D p = live[i].body, q = live[j].body;
                    if (p == null || q == null || p == q || live[i].c.isTrigger || live[j].c.isTrigger || !Overlap(shapes[i], shapes[j], 0, out Vector2 push)) continue;
                    // The split ignores mass; Unity's solver moves the lighter body more.
                    p.transform.position += (Vector3)p.Free(push / 2);
                    q.transform.position -= (Vector3)q.Free(push / 2);
                    shapes[i] = live[i].c.World();
                    shapes[j] = live[j].c.World();
                }
            for (int i = 0; i < live.Count; i++)
            {
                var (a, body) = live[i];
                if (body == null || a.isTrigger) continue;
                for (int j = 0; j < live.Count; j++)
                    if (live[j].body == null && !live[j].c.isTrigger && Overlap(shapes[i], shapes[j], 0, out Vector2 push))
                    {
                        // Only the position is corrected; the velocity into the wall is kept,
                        // where Unity's solver would cancel it.
                        body.transform.position += (Vector3)body.Free(push);
                        shapes[i] = a.World();
                    }
            }

            var now = new List<Pair>();
            for (int i = 0; i < live.Count; i++)
                if (live[i].body != null) shapes[i] = live[i].c.World();
            for (int i = 0; i < live.Count; i++)
            {
                var (a, body) = live[i];
                if (body == null) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    var (b, other) = live[j];
                    if (j == i || other == body || other != null && j < i) continue;
                    if (Overlap(shapes[i], shapes[j], Skin, out _)) now.Add(new Pair(a, b, a.isTrigger || b.isTrigger));
                }
            }

            var before = new HashSet<Pair>(contacts);
            var after = new HashSet<Pair>(now);
            List<Pair> old = contacts;
            contacts = now;
            foreach (Pair p in now) Send(p, before.Contains(p) ? "Stay" : "Enter");
            foreach (Pair p in old) if (!after.Contains(p)) Send(p, "Exit");
        }

        // Both sides hear of it: the collider's object and, when they differ, its body's object. A destroyed side ends it quietly.
        static void Send(Pair p, string phase)
        {
            if (p.a == null || p.b == null) return;
            string message = (p.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Tell(p.a, message, p.trigger ? p.b : new Collision2D(p.b));
            Tell(p.b, message, p.trigger ? p.a : new Collision2D(p.a));
        }

        static void Tell(Collider2D c, string message, object arg)
        {
            GameObject go = c.gameObject;
            Rigidbody2D body = c.Body;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != go) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // Whether a and b overlap by more than -skin; push is the move that takes a out of b.
        static bool Overlap(Shape a, Shape b, float skin, out Vector2 push)
        {
            push = default;
            if (Apart(a, b, skin)) return false;
            if (a.box && !b.box)
            {
                bool hit = Overlap(b, a, skin, out push);
                push = -push;
                return hit;
            }
            Vector2 d = a.c - b.c, n;
            float pen;
            if (!b.box)
            {
                n = Dir(d);
                pen = a.r + b.r - d.magnitude;
            }
            else
            {
                if (!a.box)
                {
                    Vector2 near = new Vector2(Math.Clamp(a.c.x, b.c.x - b.h.x, b.c.x + b.h.x), Math.Clamp(a.c.y, b.c.y - b.h.y, b.c.y + b.h.y));
                    Vector2 e = a.c - near;
                    if (e.sqrMagnitude > 1e-12f)
                    {
                        pen = a.r - e.magnitude;
                        push = Dir(e) * Math.Max(pen, 0);
                        return pen + skin > 0;
                    }
                    a.h = new Vector2(a.r, a.r); // the centre is inside the box: out like a square
                }
                float px = a.h.x + b.h.x - Math.Abs(d.x), py = a.h.y + b.h.y - Math.Abs(d.y);
                if (px < py) { pen = px; n = new Vector2(d.x < 0 ? -1 : 1, 0); }
                else { pen = py; n = new Vector2(0, d.y < 0 ? -1 : 1); }
            }
            push = n * Math.Max(pen, 0);
            return pen + skin > 0;
        }

        // Whether the bounding boxes are more than skin apart.
        static bool Apart(Shape a, Shape b, float skin)
        {
            float ax = a.box ? a.h.x : a.r, ay = a.box ? a.h.y : a.r, bx = b.box ? b.h.x : b.r, by = b.box ? b.h.y : b.r;
            return Math.Abs(a.c.x - b.c.x) >= ax + bx + skin || Math.Abs(a.c.y - b.c.y) >= ay + by + skin;
        }

        static Vector2 Dir(Vector2 d) => d.sqrMagnitude > 1e-12f ? d.normalized : new Vector2(0, 1);

        // Distance along the unit ray o + t d to where it enters s; -1 if it misses or starts inside.
        static float Entry(Shape s, Vector2 o, Vector2 d)
        {
            if (!s.box)
            {
                Vector2 m = o - s.c;
                float b = m.x * d.x + m.y * d.y, c = m.sqrMagnitude - s.r * s.r, disc = b * b - c;
                if (c <= 0 || disc < 0) return -1;
                float t = -b - MathF.Sqrt(disc);
                return t >= 0 ? t : -1;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            if (!Slab(o.x, d.x, s.c.x - s.h.x, s.c.x + s.h.x, ref near, ref far) || !Slab(o.y, d.y, s.c.y - s.h.y, s.c.y + s.h.y, ref near, ref far)) return -1;
            return near >= 0 && near <= far ? near : -1;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-9f) return o > lo && o < hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return true;
        }

        // A touching pair of colliders, the same whichever way round.
        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a, b;
            public readonly bool trigger;

            public Pair(Collider2D a, Collider2D b, bool trigger) { this.a = a; this.b = b; this.trigger = trigger; }

            public bool Equals(Pair o) => ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }
    }
}
