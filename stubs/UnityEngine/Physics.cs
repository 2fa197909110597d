// Stand-in for Unity: plain 2D physics. Bodies fall, springs pull, colliders (circles and unrotated boxes) stop
// motion into each other with friction along the contact, and a new contact calls OnCollisionEnter2D on both sides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float mass = 1;

        // One step's push.
        public void AddForce(Vector2 force) => velocity += force / mass * Host.deltaTime;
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

    public class SpringJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public float distance, frequency = 1;
    }

    public class Collision2D
    {
        public Vector2 relativeVelocity;
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public Transform transform;
        public GameObject gameObject;
    }

    public static class Physics2D
    {
        const float gravity = -9.81f, friction = 0.4f, touchDistance = 0.01f;
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            var probe = new CircleCollider2D { radius = radius };
            return Colliders().Where(c => Depth(point, probe, c.transform.position, c, out _) > 0).ToArray();
        }

        internal static List<T> Live<T>() =>
            Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        internal static List<Collider2D> Colliders() => Live<Collider2D>().Where(c => c.enabled).ToList();

        internal static bool Contains(Collider2D c, Vector2 point) => Depth(point, new CircleCollider2D { radius = 0 }, c.transform.position, c, out _) > 0;

        // How far shape a at pa reaches into shape b at pb (negative: the gap), and the normal from b towards a.
        // A box against a box is a point against their summed box.
        static float Depth(Vector2 pa, Collider2D a, Vector2 pb, Collider2D b, out Vector2 normal)
        {
            if (a is BoxCollider2D && b is CircleCollider2D)
            {
                float r = Depth(pb, b, pa, a, out normal);
                normal = -normal;
                return r;
            }
            Vector2 d = pa - pb;
            float ra = a is CircleCollider2D ca ? ca.radius : 0;
            if (b is CircleCollider2D cb)
            {
                normal = d.magnitude > 0 ? d.normalized : new Vector2(0, 1);
                return ra + cb.radius - d.magnitude;
            }
            Vector2 h = ((BoxCollider2D)b).size / 2 + (a is BoxCollider2D ba ? ba.size / 2 : Vector2.zero);
            Vector2 outside = d - new Vector2(Mathf.Clamp(d.x, -h.x, h.x), Mathf.Clamp(d.y, -h.y, h.y));
            if (outside.magnitude > 0)
            {
                normal = outside.normalized;
                return ra - outside.magnitude;
            }
            float px = h.x - Math.Abs(d.x), py = h.y - Math.Abs(d.y);
            normal = px < py ? new Vector2(d.x < 0 ? -1 : 1, 0) : new Vector2(0, d.y < 0 ? -1 : 1);
            return ra + Math.Min(px, py);
        }

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody2D b in Live<Rigidbody2D>().Where(b => !b.isKinematic))
            {
                b.velocity += new Vector2(0, gravity * dt);
                var spring = b.GetComponent<SpringJoint2D>();
                // Only the body holding the joint is pulled, and without damping; Unity's
                // SpringJoint2D acts on both bodies and damps by its dampingRatio.
                if (spring && spring.enabled && spring.connectedBody)
                {
                    Vector2 d = spring.connectedBody.transform.position - b.transform.position;
                    float w = 2 * (float)Math.PI * spring.frequency;
                    b.velocity += d.normalized * (w * w * (d.magnitude - spring.distance) / b.mass * dt);
                }
                b.transform.position += (Vector3)(b.velocity * dt);
            }

            // Triggers take no part here and get no OnTriggerEnter2D, which Unity sends for them.
            List<Collider2D> cols = Colliders().Where(c => !c.isTrigger).ToList();
            List<Rigidbody2D> bodies = cols.Select(c => c.GetComponent<Rigidbody2D>()).ToList();
            List<Vector2> before = bodies.Select(b => b ? b.velocity : Vector2.zero).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(int, int)>();
            for (int pass = 0; pass < 8; pass++)
                for (int i = 0; i < cols.Count; i++)
                    for (int j = i + 1; j < cols.Count; j++)
                    {
                        Rigidbody2D a = bodies[i], b = bodies[j];
                        // Each side gives way in inverse proportion to its mass; static and kinematic ones not at all.
                        float ka = a && !a.isKinematic ? 1 / a.mass : 0, kb = b && !b.isKinematic ? 1 / b.mass : 0;
                        if (ka + kb == 0) continue;
                        float depth = Depth(cols[i].transform.position, cols[i], cols[j].transform.position, cols[j], out Vector2 n);
                        if (depth < -touchDistance) continue;
                        if (now.Add((cols[i], cols[j])) && !touching.Contains((cols[i], cols[j]))) entered.Add((i, j));
                        if (depth <= 0) continue;
                        ka /= ka + kb;
                        kb = 1 - ka;
                        if (ka > 0) a.transform.position += (Vector3)(n * (depth * ka));
                        if (kb > 0) b.transform.position -= (Vector3)(n * (depth * kb));
                        Vector2 v = (ka > 0 ? a.velocity : Vector2.zero) - (kb > 0 ? b.velocity : Vector2.zero);
                        float vn = Vector2.Dot(v, n);
                        if (vn >= 0) continue;
                        Vector2 along = v - n * vn;
                        Vector2 change = n * -vn - along.normalized * Math.Min(along.magnitude, -vn * friction);
                        if (ka > 0) a.velocity += change * ka;
                        if (kb > 0) b.velocity -= change * kb;
                    }
            touching = now;

            // Only OnCollisionEnter2D is sent; Unity also sends OnCollisionStay2D and
            // OnCollisionExit2D.
            foreach (var (i, j) in entered)
            {
                Host.SendAll(cols[i].gameObject, "OnCollisionEnter2D", Hit(cols[j], bodies[j], before[i] - before[j]));
                Host.SendAll(cols[j].gameObject, "OnCollisionEnter2D", Hit(cols[i], bodies[i], before[j] - before[i]));
            }
        }

        static Collision2D Hit(Collider2D other, Rigidbody2D body, Vector2 relativeVelocity) =>
            new Collision2D { collider = other, rigidbody = body, transform = other.transform, gameObject = other.gameObject, relativeVelocity = relativeVelocity };
    }
}
