// Stands in for the Unity engine: 2D bodies, box colliders, raycasts and trigger messages, plainly.
// Colliders are axis-aligned world boxes. A body's solid colliders are stopped by solid colliders
// that belong to no body (ground, walls, doors); bodies pass through each other.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }
    public enum RigidbodyConstraints2D { None = 0, FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;
        /// <summary>Linear drag: the velocity shrinks by 1 / (1 + drag × dt) a step.</summary>
        public float drag;
        public RigidbodyConstraints2D constraints;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.fixedStep);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        internal bool live => enabled && !destroyed && gameObject.activeInHierarchy;

        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; !(t is null); t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>The world box: min x, min y, max x, max y.</summary>
        internal (float x0, float y0, float x1, float y1) Box()
        {
            Vector3 s = transform.lossyScale, p = transform.position;
            float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y;
            float hx = Math.Abs(size.x * s.x) / 2, hy = Math.Abs(size.y * s.y) / 2;
            return (cx - hx, cy - hy, cx + hx, cy + hy);
        }

        internal bool Overlaps(Collider2D other)
        {
            var a = Box(); var b = other.Box();
            const float e = 1e-4f;
            return a.x0 < b.x1 - e && b.x0 < a.x1 - e && a.y0 < b.y1 - e && b.y0 < a.y1 - e;
        }
    }

    public class BoxCollider2D : Collider2D { }
    /// <summary>
    /// A capsule is handled here as its axis-aligned box, like every Collider2D in this stub,
    /// unlike Unity, whose capsule has rounded ends and turns with the transform.
    /// </summary>
    public class CapsuleCollider2D : Collider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = default;
            Vector2 d = direction.normalized;
            if (d == Vector2.zero) return best;
            float nearest = float.MaxValue;
            foreach (Collider2D c in Engine.colliders)
            {
                if (!c.live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.Box();
                float t0 = 0, t1 = distance;
                if (!Slab(origin.x, d.x, b.x0, b.x1, ref t0, ref t1) || !Slab(origin.y, d.y, b.y0, b.y1, ref t0, ref t1)) continue;
                if (t0 < nearest)
                {
                    nearest = t0;
                    best = new RaycastHit2D { collider = c, point = origin + d * t0, distance = t0 };
                }
            }
            return best;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-7f) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            t0 = Math.Max(t0, a);
            t1 = Math.Min(t1, b);
            return t0 <= t1;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Engine.colliders)
            {
                if (!c.live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var b = c.Box();
                float dx = Math.Max(b.x0 - point.x, Math.Max(0, point.x - b.x1));
                float dy = Math.Max(b.y0 - point.y, Math.Max(0, point.y - b.y1));
                if (dx * dx + dy * dy <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        static readonly List<(Collider2D a, Collider2D b)> touching = new List<(Collider2D, Collider2D)>();

        /// <summary>One fixed step: gravity, drag and moves for each body, then trigger messages.</summary>
        internal static void Step(float dt)
        {
            List<Collider2D> live = Engine.colliders.FindAll(c => c.live);
            List<Collider2D> statics = live.FindAll(c => !c.isTrigger && c.attachedRigidbody == null);
            foreach (Rigidbody2D rb in Engine.bodies.ToArray())
            {
                if (rb.destroyed || !rb.gameObject.activeInHierarchy) continue;
                Animator clip = rb.GetComponent<Animator>();
                if (clip != null && clip.state != null && clip.stateSpeeds.TryGetValue(clip.state, out float speed))
                    rb.velocity.x = speed * Math.Sign(rb.transform.localScale.x);
                // Gravity here is a fixed 9.81 downward times gravityScale, unlike Unity, which
                // reads Physics2D.gravity and has (0, -9.81) only as its default.
                rb.velocity.y -= 9.81f * rb.gravityScale * dt;
                if (rb.drag > 0) rb.velocity /= 1 + rb.drag * dt;
                List<Collider2D> mine = live.FindAll(c => !c.isTrigger && c.attachedRigidbody == rb);
                Separate(rb, mine, statics);
                Move(rb, mine, statics, rb.velocity.x * dt, true);
                if (Move(rb, mine, statics, rb.velocity.y * dt, false))
                {
                    // Friction here is a flat cut in sideways speed, taken only when a downward
                    // move is stopped: at gravityScale 1 and dt 0.02 it is 0.4 × 9.81 × 0.02 ≈
                    // 0.078 a step, so a speed of 0.05 drops straight to 0. Unity instead works
                    // friction out from the contact and the colliders' physics materials.
                    float slow = 0.4f * 9.81f * Math.Max(rb.gravityScale, 1) * dt;
                    rb.velocity.x = Math.Abs(rb.velocity.x) <= slow ? 0 : rb.velocity.x - Math.Sign(rb.velocity.x) * slow;
                }
            }
            Triggers(live);
        }

        /// <summary>Pushes a body out of solids it was moved into, along the shallower axis.</summary>
        static void Separate(Rigidbody2D rb, List<Collider2D> mine, List<Collider2D> statics)
        {
            foreach (Collider2D m in mine)
                foreach (Collider2D s in statics)
                {
                    if (!m.Overlaps(s)) continue;
                    var a = m.Box(); var b = s.Box();
                    float left = a.x1 - b.x0, right = b.x1 - a.x0, down = a.y1 - b.y0, up = b.y1 - a.y0;
                    float px = Math.Min(left, right), py = Math.Min(down, up);
                    if (px < py) rb.transform.position += new Vector3(left < right ? -left : right, 0, 0);
                    else rb.transform.position += new Vector3(0, down < up ? -down : up, 0);
                }
        }

        /// <summary>Moves along one axis and stops at the first solid; true when stopped moving down.</summary>
        static bool Move(Rigidbody2D rb, List<Collider2D> mine, List<Collider2D> statics, float delta, bool alongX)
        {
            if (delta == 0) return false;
            rb.transform.position += alongX ? new Vector3(delta, 0, 0) : new Vector3(0, delta, 0);
            bool blocked = false;
            foreach (Collider2D m in mine)
                foreach (Collider2D s in statics)
                {
                    if (!m.Overlaps(s)) continue;
                    var a = m.Box(); var b = s.Box();
                    float back = alongX ? (delta > 0 ? b.x0 - a.x1 : b.x1 - a.x0) : (delta > 0 ? b.y0 - a.y1 : b.y1 - a.y0);
                    rb.transform.position += alongX ? new Vector3(back, 0, 0) : new Vector3(0, back, 0);
                    blocked = true;
                }
            if (!blocked) return false;
            if (alongX) rb.velocity.x = 0; else rb.velocity.y = 0;
            return !alongX && delta < 0;
        }

        /// <summary>Sends Enter, Stay and Exit for each overlapping pair in which one is a trigger and one has a body.</summary>
        static void Triggers(List<Collider2D> live)
        {
            List<(Collider2D, Collider2D)> now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                Rigidbody2D ra = live[i].attachedRigidbody;
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject) continue;
                    Rigidbody2D rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra != null && ra == rb) continue;
                    if (a.Overlaps(b)) now.Add((a, b));
                }
            }
            HashSet<(Collider2D, Collider2D)> before = new HashSet<(Collider2D, Collider2D)>(touching);
            HashSet<(Collider2D, Collider2D)> after = new HashSet<(Collider2D, Collider2D)>(now);
            List<(Collider2D, Collider2D)> gone = touching.FindAll(p => !after.Contains(p));
            touching.Clear();
            touching.AddRange(now);
            foreach (var (a, b) in gone) Send(a, b, "OnTriggerExit2D");
            foreach (var (a, b) in now) Send(a, b, before.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        }

        internal static void Forget() => touching.Clear();

        /// <summary>Trigger messages reach disabled scripts too, as in Unity, but not inactive objects.</summary>
        static void Send(Collider2D a, Collider2D b, string message)
        {
            foreach (var (to, other) in new[] { (a, b), (b, a) })
            {
                if (to.destroyed || !to.gameObject.activeInHierarchy) continue;
                foreach (Component c in to.gameObject.components.ToArray())
                    if (c is MonoBehaviour m && to.gameObject.activeInHierarchy) Engine.Call(m, message, other);
            }
        }
    }
}
