// Stand-in for the game engine (UnityEngine): plain 2D physics that runs the game's code. Bodies move
// by velocity, gravity and forces; colliders are only tested for overlap (no collision solver), and
// overlapping pairs get the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        // Overlapping pairs found by the last step, in the order found.
        static List<Pair> pairs = new List<Pair>();
        static HashSet<Pair> pairSet = new HashSet<Pair>(new PairComparer());

        static Physics2D()
        {
            Engine.Resetting += () => { pairs.Clear(); pairSet.Clear(); gravity = new Vector2(0f, -9.81f); };
        }

        /// <summary>Moves the bodies one step, then sends the enter, stay and exit messages of the overlapping pairs.</summary>
        public static bool Simulate(float step)
        {
            // FindObjectsOfType gives the components of active, live objects only.
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) body.Step(step);

            List<Collider2D> colliders = LiveColliders();
            int n = colliders.Count;
            var bodies = new Rigidbody2D[n];
            var shapes = new Shape[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                shapes[i] = colliders[i].Shape();
            }
            var now = new List<Pair>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    // As in the engine: a pair needs a body on at least one side (a dynamic one when
                    // both are solid), and colliders of one body never meet.
                    if (ra == null && rb == null || ra != null && ReferenceEquals(ra, rb)) continue;
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
                    if (Overlap(shapes[i], shapes[j])) now.Add(new Pair { a = colliders[i], b = colliders[j], trigger = trigger });
                }
            var nowSet = new HashSet<Pair>(now, new PairComparer());

            List<Pair> before = pairs;
            HashSet<Pair> beforeSet = pairSet;
            pairs = now;
            pairSet = nowSet;
            foreach (Pair p in before)
                if (!nowSet.Contains(p)) Send(p, "Exit");
            foreach (Pair p in now)
                Send(p, beforeSet.Contains(p) ? "Stay" : "Enter");
            return true;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            var circle = new Shape { x = point.x, y = point.y, r = radius, circle = true };
            var found = new List<Collider2D>();
            foreach (Collider2D c in LiveColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && Overlap(circle, c.Shape())) found.Add(c);
            return found.ToArray();
        }

        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            Shape shape = collider.Shape();
            int count = 0;
            foreach (Collider2D c in LiveColliders())
            {
                if (count == results.Length) break;
                if (ReferenceEquals(c, collider) || c.isTrigger && !contactFilter.useTriggers) continue;
                if (Overlap(shape, c.Shape())) results[count++] = c;
            }
            return count;
        }

        static bool Dynamic(Rigidbody2D body) => body != null && body.bodyType == RigidbodyType2D.Dynamic;

        static List<Collider2D> LiveColliders()
        {
            var live = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled) live.Add(c);
            return live;
        }

        // Each side whose object is still there and active gets the message about the other side.
        static void Send(Pair p, string phase)
        {
            SendTo(p.a, p.b, p.trigger, phase);
            SendTo(p.b, p.a, p.trigger, phase);
        }

        static void SendTo(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            if (trigger)
                self.gameObject.SendMessage("OnTrigger" + phase + "2D", other, SendMessageOptions.DontRequireReceiver);
            else if (phase == "Enter")
                self.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(other), SendMessageOptions.DontRequireReceiver);
        }

        internal static bool Overlap(Shape s, Shape t)
        {
            if (s.circle && t.circle)
            {
                float dx = t.x - s.x, dy = t.y - s.y, r = s.r + t.r;
                return dx * dx + dy * dy < r * r;
            }
            if (s.circle || t.circle)
            {
                Shape c = s.circle ? s : t, b = s.circle ? t : s;
                float dx = c.x - b.x, dy = c.y - b.y;
                float lx = dx * b.cos + dy * b.sin, ly = -dx * b.sin + dy * b.cos;
                float ex = lx - Math.Clamp(lx, -b.hx, b.hx), ey = ly - Math.Clamp(ly, -b.hy, b.hy);
                return ex * ex + ey * ey < c.r * c.r;
            }
            // Separating axes: the two axes of each box.
            return !Apart(s, t, s.cos, s.sin) && !Apart(s, t, -s.sin, s.cos)
                && !Apart(s, t, t.cos, t.sin) && !Apart(s, t, -t.sin, t.cos);
        }

        static bool Apart(Shape s, Shape t, float ax, float ay)
        {
            float d = Math.Abs((t.x - s.x) * ax + (t.y - s.y) * ay);
            return d >= s.Reach(ax, ay) + t.Reach(ax, ay);
        }

        struct Pair
        {
            public Collider2D a, b;
            public bool trigger;
        }

        class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair p, Pair q) =>
                ReferenceEquals(p.a, q.a) && ReferenceEquals(p.b, q.b) || ReferenceEquals(p.a, q.b) && ReferenceEquals(p.b, q.a);
            public int GetHashCode(Pair p) => RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
        }
    }

    // A collider's shape in the world: a circle, or a box turned by an angle (cos, sin).
    internal struct Shape
    {
        public float x, y, r, hx, hy, cos, sin;
        public bool circle;

        // Half the length of the shape's projection on the unit axis (ax, ay).
        public float Reach(float ax, float ay) => circle ? r
            : hx * Math.Abs(ax * cos + ay * sin) + hy * Math.Abs(-ax * sin + ay * cos);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        float m_Mass = 1f;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        Vector2 force;
        bool moving;
        Vector2 moveTarget;

        // As in the engine, a mass never drops below 0.0001.
        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 0.0001f); }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else this.force += force;
        }

        public void MovePosition(Vector2 position)
        {
            moving = true;
            moveTarget = position;
        }

        // One step: dynamic bodies feel gravity and forces; dynamic and kinematic ones move.
        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Dynamic) velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            bool move = moving;
            moving = false;
            if (bodyType == RigidbodyType2D.Static) return;
            position = move ? moveTarget : position + velocity * dt;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                Shape s = Shape();
                float ex = s.Reach(1f, 0f), ey = s.Reach(0f, 1f);
                return new Bounds(new Vector3(s.x, s.y, transform.position.z), new Vector3(2f * ex, 2f * ey, 0f));
            }
        }

        // The shape in the world, from the transform's position, angle and scale.
        internal Shape Shape()
        {
            Vector3 p = transform.position, scale = transform.lossyScale;
            float a = transform.eulerAngles.z * (MathF.PI / 180f);
            var s = new Shape { x = p.x, y = p.y, cos = MathF.Cos(a), sin = MathF.Sin(a) };
            Fill(ref s, Math.Abs(scale.x), Math.Abs(scale.y));
            return s;
        }

        internal abstract void Fill(ref Shape s, float sx, float sy);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override void Fill(ref Shape s, float sx, float sy)
        {
            s.circle = true;
            s.r = radius * Math.Max(sx, sy);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override void Fill(ref Shape s, float sx, float sy)
        {
            s.hx = 0.5f * size.x * sx;
            s.hy = 0.5f * size.y * sy;
        }
    }

    /// <summary>What OnCollisionEnter2D gets: the other side of the contact.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;

        internal Collision2D(Collider2D other) => collider = other;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    /// <summary>As in the engine, a default filter takes every layer and leaves trigger colliders out.</summary>
    public struct ContactFilter2D
    {
        public bool useTriggers;
    }

    public struct Bounds
    {
        Vector3 m_Center;
        Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
        public Vector3 extents => m_Extents;
        public Vector3 min => m_Center - m_Extents;
        public Vector3 max => m_Center + m_Extents;

        public void Encapsulate(Bounds bounds)
        {
            Vector3 a = min, b = max, c = bounds.min, d = bounds.max;
            var lo = new Vector3(Math.Min(a.x, c.x), Math.Min(a.y, c.y), Math.Min(a.z, c.z));
            var hi = new Vector3(Math.Max(b.x, d.x), Math.Max(b.y, d.y), Math.Max(b.z, d.z));
            m_Center = (lo + hi) * 0.5f;
            m_Extents = (hi - lo) * 0.5f;
        }
    }
}
