// Stand-in for Unity's UnityEngine (not Unity's code): a plain 2D physics (gravity and velocity only), colliders for
// overlap queries, and an empty 3D physics. Collisions and triggers are not simulated: the host sends those messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        [NonSerialized] Vector2 velocityField; // runtime state: a copy starts at rest

        public Vector2 velocity { get { return velocityField; } set { velocityField = value; } }
        [field: NonSerialized] public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            float m = mass > 0f ? mass : 1f;
            velocity += mode == ForceMode2D.Impulse ? force / m : force / m * Time.fixedDeltaTime;
        }
        public void WakeUp() { }

        internal void Simulate(float dt)
        {
            if (!isKinematic)
            {
                Vector2 v = velocityField + Physics2D.gravity * gravityScale * dt;
                ConstantForce2D cf = GetComponent<ConstantForce2D>();
                if (cf != null && cf.enabled) v += cf.force / (mass > 0f ? mass : 1f) * dt;
                velocityField = v;
            }
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocityField.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocityField.y = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) angularVelocity = 0f;
            transform.position += new Vector3(velocityField.x * dt, velocityField.y * dt, 0f);
        }
    }

    public class ConstantForce2D : Behaviour
    {
        public Vector2 force { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public virtual Bounds bounds { get { return new Bounds(Center, Vector3.zero); } }
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }
        internal Vector3 Center { get { Vector3 p = transform.position; return new Vector3(p.x + offset.x, p.y + offset.y, p.z); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public override Bounds bounds { get { return new Bounds(Center, new Vector3(size.x, size.y, 0f)); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { return new Bounds(Center, new Vector3(2f * radius, 2f * radius, 0f)); } }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collision2D(GameObject other, Vector2 point) // host-side
        {
            gameObject = other;
            collider = other.GetComponent<Collider2D>();
            rigidbody = other.GetComponent<Rigidbody2D>();
            Vector2 normal = (point - (Vector2)other.transform.position).normalized;
            contacts = new[] { new ContactPoint2D { point = point, normal = normal } };
        }
        public GameObject gameObject { get; }
        public Collider2D collider { get; }
        public Rigidbody2D rigidbody { get; }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint2D[] contacts { get; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
        {
            foreach (Collider2D c in Engine.colliders) if (Overlaps(c, point, radius, layerMask)) return c;
            return null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            var found = new List<Collider2D>();
            foreach (Collider2D c in Engine.colliders) if (Overlaps(c, point, radius, layerMask)) found.Add(c);
            return found.ToArray();
        }

        // The closest point of the collider's bounds is within radius of point
        static bool Overlaps(Collider2D c, Vector2 point, float radius, int layerMask)
        {
            if (c.destroyed || !c.enabled || !c.gameObject.activeInHierarchy || !c.gameObject.InScene) return false;
            if (((layerMask >> c.gameObject.layer) & 1) == 0) return false;
            Bounds b = c.bounds;
            float dx = Math.Max(b.min.x - point.x, Math.Max(0f, point.x - b.max.x));
            float dy = Math.Max(b.min.y - point.y, Math.Max(0f, point.y - b.max.y));
            return dx * dx + dy * dy <= radius * radius;
        }

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody2D rb in Engine.bodies.ToArray())
                if (!rb.destroyed && rb.gameObject.activeInHierarchy && rb.gameObject.InScene) rb.Simulate(dt);
        }
    }

    // 3D physics: nothing to hit
    public class Collider : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
    }
}
