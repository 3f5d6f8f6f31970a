// Stand-in for the Unity engine: a small 2D physics. Each step a Dynamic body takes gravity and the
// forces added since the last step (mass 1), then moves; overlaps of a body's colliders with others send
// the trigger or collision messages, and a new collision stops the body at the surface. Colliders are
// circles and boxes at their object's position, boxes unrotated, neither scaled.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyType2D bodyType;
        [NonSerialized] internal Vector2 force;
        public void AddForce(Vector2 f) => force += f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Transform transform => collider.transform;
    }

    public static class Physics2D
    {
        const float Slop = 0.01f;
        /// <summary>
        /// Gravity is fixed here, whereas Unity's Physics2D.gravity can be set.
        /// </summary>
        static readonly Vector2 gravity = new Vector2(0, -9.81f);
        internal static Dictionary<(int, int), (Collider2D a, Collider2D b, bool trigger, Vector2 normal)> contacts =
            new Dictionary<(int, int), (Collider2D, Collider2D, bool, Vector2)>();

        internal static void Step(float dt)
        {
            var bodies = Object.FindObjectsOfType<Rigidbody2D>();
            foreach (var rb in bodies)
            {
                if (rb.bodyType == RigidbodyType2D.Dynamic) rb.velocity += (gravity * rb.gravityScale + rb.force) * dt;
                rb.force = Vector2.zero;
                if (rb.bodyType != RigidbodyType2D.Static) rb.transform.position += (Vector3)(rb.velocity * dt);
            }
            var colliders = Colliders().ToList();
            var now = new Dictionary<(int, int), (Collider2D a, Collider2D b, bool trigger, Vector2 normal)>();
            foreach (var rb in bodies)
                foreach (var a in colliders.Where(c => c.gameObject == rb.gameObject))
                    foreach (var b in colliders)
                    {
                        var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
                        if (b.gameObject == a.gameObject || now.ContainsKey(key)) continue;
                        if (!Overlap(a, b, out Vector2 normal, out float depth)) continue;
                        bool trigger = a.isTrigger || b.isTrigger;
                        bool touching = contacts.TryGetValue(key, out var before) && before.trigger == trigger;
                        // Only a new contact pushes the body out; an overlap that lasts is left
                        // alone in later steps, whereas Unity keeps separating the bodies. A
                        // Kinematic body is pushed and stopped here too, though in Unity contacts
                        // never move one.
                        if (!trigger && !touching && rb.bodyType != RigidbodyType2D.Static)
                        {
                            rb.transform.position += (Vector3)(normal * depth);
                            // The whole velocity is dropped, so nothing slides along the surface,
                            // whereas in Unity a body can go on moving along it.
                            rb.velocity = Vector2.zero;
                        }
                        // A Kinematic body's collisions with Static bodies or with colliders that
                        // have no body are recorded and reported too, whereas by default Unity
                        // sends no collision messages for such pairs.
                        now[key] = (a, b, trigger, normal);
                    }
            var old = contacts;
            contacts = now;
            foreach (var pair in old)
                if (!now.TryGetValue(pair.Key, out var still) || still.trigger != pair.Value.trigger)
                    Tell(pair.Value, "Exit");
            foreach (var pair in now)
                Tell(pair.Value, old.TryGetValue(pair.Key, out var was) && was.trigger == pair.Value.trigger ? "Stay" : "Enter");
        }

        // Both objects hear of it: a trigger message with the other's collider, or a collision with
        // the other's object and the normal pointing from the other's surface to the receiver.
        static void Tell((Collider2D a, Collider2D b, bool trigger, Vector2 normal) c, string phase)
        {
            if (!c.a || !c.b || !c.a.gameObject.activeInHierarchy || !c.b.gameObject.activeInHierarchy) return;
            foreach (var (me, other, normal) in new[] { (c.a, c.b, c.normal), (c.b, c.a, c.normal * -1) })
            {
                object arg = c.trigger ? other
                    : (object)new Collision2D { gameObject = other.gameObject, contacts = new[] { new ContactPoint2D { normal = normal } } };
                foreach (var b in me.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (b.awoken) Engine.Send(b, (c.trigger ? "OnTrigger" : "OnCollision") + phase + "2D", arg);
            }
        }

        struct Shape
        {
            public Vector2 center, half;
            public float radius;
            public bool circle;
        }

        static Shape ShapeOf(Collider2D c) => c is CircleCollider2D circle
            ? new Shape { center = c.transform.position, radius = circle.radius, circle = true }
            : new Shape { center = c.transform.position, half = ((BoxCollider2D)c).size * 0.5f };

        static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth) =>
            Overlap(ShapeOf(a), ShapeOf(b), out normal, out depth);

        // normal points from b to a; depth is how far a must move along it to only touch b.
        static bool Overlap(Shape a, Shape b, out Vector2 normal, out float depth)
        {
            if (a.circle && b.circle)
            {
                Vector2 d = a.center - b.center;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d * (1 / dist) : new Vector2(0, 1);
                depth = a.radius + b.radius - dist;
            }
            else if (a.circle) CircleBox(a, b, out normal, out depth);
            else if (b.circle)
            {
                CircleBox(b, a, out normal, out depth);
                normal = normal * -1;
            }
            else
            {
                float dx = a.half.x + b.half.x - Math.Abs(a.center.x - b.center.x);
                float dy = a.half.y + b.half.y - Math.Abs(a.center.y - b.center.y);
                normal = dx < dy ? new Vector2(Math.Sign(a.center.x - b.center.x), 0) : new Vector2(0, Math.Sign(a.center.y - b.center.y));
                depth = Math.Min(dx, dy);
            }
            return depth > -Slop;
        }

        static void CircleBox(Shape c, Shape box, out Vector2 normal, out float depth)
        {
            Vector2 p = c.center - box.center;
            Vector2 closest = new Vector2(Math.Clamp(p.x, -box.half.x, box.half.x), Math.Clamp(p.y, -box.half.y, box.half.y));
            Vector2 d = p - closest;
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                normal = d * (1 / dist);
                depth = c.radius - dist;
                return;
            }
            // The centre is inside: out through the nearest face.
            float px = box.half.x - Math.Abs(p.x), py = box.half.y - Math.Abs(p.y);
            normal = px < py ? new Vector2(p.x < 0 ? -1 : 1, 0) : new Vector2(0, p.y < 0 ? -1 : 1);
            depth = Math.Min(px, py) + c.radius;
        }

        static IEnumerable<Collider2D> Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled);

        /// <summary>Only the zero direction is cast: the colliders that overlap the circle.</summary>
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction)
        {
            var circle = new Shape { center = origin, radius = radius, circle = true };
            return Colliders().Where(c => Overlap(circle, ShapeOf(c), out _, out float depth) && depth > 0)
                .Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        /// <summary>The colliders on the segment, nearest first, one that it starts inside included.</summary>
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end)
        {
            var hits = new List<(float t, Collider2D c)>();
            foreach (var c in Colliders())
            {
                float? t = Enter(ShapeOf(c), start, end - start);
                if (t.HasValue) hits.Add((t.Value, c));
            }
            return hits.OrderBy(h => h.t).Select(h => new RaycastHit2D { collider = h.c }).ToArray();
        }

        // The fraction of the segment at which it enters the shape, 0 when it starts inside.
        static float? Enter(Shape s, Vector2 start, Vector2 d)
        {
            Vector2 p = start - s.center;
            if (s.circle)
            {
                float a = d.x * d.x + d.y * d.y, b = 2 * (p.x * d.x + p.y * d.y), c = p.x * p.x + p.y * p.y - s.radius * s.radius;
                if (c <= 0) return 0;
                float disc = b * b - 4 * a * c;
                if (a == 0 || disc < 0) return null;
                float t = (-b - (float)Math.Sqrt(disc)) / (2 * a);
                return t >= 0 && t <= 1 ? t : null;
            }
            float lo = 0, hi = 1;
            foreach (var (pi, di, h) in new[] { (p.x, d.x, s.half.x), (p.y, d.y, s.half.y) })
            {
                if (Math.Abs(di) < 1e-9f) { if (Math.Abs(pi) > h) return null; continue; }
                float t1 = (-h - pi) / di, t2 = (h - pi) / di;
                lo = Math.Max(lo, Math.Min(t1, t2));
                hi = Math.Min(hi, Math.Max(t1, t2));
            }
            return lo <= hi ? lo : null;
        }
    }
}
