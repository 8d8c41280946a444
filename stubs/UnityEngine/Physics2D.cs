// Stand-in for the Unity engine: 2D physics (moving bodies, a circle bouncing off polygons and boxes, the point raycast).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        /// <summary>
        /// Velocity changes at once by force times the fixed step, as if mass were 1; Unity divides
        /// the force by the body's mass and applies it at the next physics step.
        /// </summary>
        public void AddForce(Vector2 force) { velocity += force * Time.fixedDeltaTime; }
    }

    public class Collider2D : Behaviour
    {
        // The outline in world space; points are local to the object, placed and scaled by its transform.
        internal virtual Vector2[] Outline() { return new Vector2[0]; }
        internal Vector2[] World(IEnumerable<Vector2> local)
        {
            Vector2 pos = transform.position, s = transform.lossyScale;
            return local.Select(p => pos + Vector2.Scale(p, s)).ToArray();
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2[] Outline()
        {
            Vector2 h = size / 2f;
            return World(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), h, new Vector2(-h.x, h.y) });
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        internal override Vector2[] Outline() { return World(points); }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public static class Physics2D
    {
        static HashSet<(int, int)> s_ignored = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            s_ignored.Add((layer1, layer2));
            s_ignored.Add((layer2, layer1));
        }

        internal static void Clear()
        {
            s_ignored.Clear();
            s_contacts.Clear();
        }

        static bool Live(Component c) { return c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled); }

        /// <summary>
        /// The direction is ignored. This returns the last live collider whose outline contains the
        /// origin, so a circle, whose outline is empty, is never hit; Unity casts along the
        /// direction.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = Colliders().LastOrDefault(c => Inside(c.Outline(), origin));
            return new RaycastHit2D { collider = hit };
        }

        static List<Collider2D> Colliders()
        {
            return Engine.Objects().SelectMany(g => g.components).OfType<Collider2D>().Where(Live).ToList();
        }

        // Bodies move by their velocity; a circle on a body is pushed out of what it overlaps and bounces.
        internal static void Step()
        {
            var colliders = Colliders();
            foreach (var body in Engine.Objects().SelectMany(g => g.components).OfType<Rigidbody2D>().Where(Live).ToList())
            {
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                var circle = body.GetComponent<CircleCollider2D>();
                if (circle == null || !Live(circle)) { continue; }
                // Only a circle on a moving body collides, and never with another circle; Unity
                // also collides circle with circle.
                foreach (var other in colliders.Where(c => !(c is CircleCollider2D) && c.gameObject != body.gameObject))
                {
                    var key = (circle, other);
                    var outline = other.Outline();
                    if (s_ignored.Contains((body.gameObject.layer, other.gameObject.layer)) || outline.Length < 2 || !Bounce(body, circle.radius * body.transform.lossyScale.x, outline))
                    {
                        s_contacts.Remove(key);
                        continue;
                    }
                    if (s_contacts.Add(key))
                    {
                        foreach (var m in body.gameObject.components.OfType<MonoBehaviour>().ToList()) { m.Send("OnCollisionEnter2D", new Collision2D { collider = other }); }
                        foreach (var m in other.gameObject.components.OfType<MonoBehaviour>().ToList()) { m.Send("OnCollisionEnter2D", new Collision2D { collider = circle }); }
                    }
                }
            }
        }

        static bool Bounce(Rigidbody2D body, float r, Vector2[] outline)
        {
            Vector2 c = body.transform.position, closest = c;
            float best = float.MaxValue;
            for (int i = 0; i < outline.Length; i++)
            {
                Vector2 a = outline[i], ab = outline[(i + 1) % outline.Length] - a;
                float t = Mathf.Clamp01(Vector2.Dot(c - a, ab) / Mathf.Max(Vector2.Dot(ab, ab), 1e-6f));
                Vector2 p = a + ab * t;
                if ((c - p).magnitude < best) { best = (c - p).magnitude; closest = p; }
            }
            bool inside = Inside(outline, c);
            if (!inside && best > r) { return false; }
            if (best < 1e-6f) { return true; }
            Vector2 n = (inside ? closest - c : c - closest) / best;
            body.transform.position = (Vector3)(closest + n * r) + new Vector3(0f, 0f, body.transform.position.z);
            float vn = Vector2.Dot(body.velocity, n);
            if (vn < 0f) { body.velocity -= n * (2f * vn); }
            return true;
        }

        static bool Inside(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
            {
                if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
