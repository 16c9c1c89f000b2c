// Stand-in for the Unity engine's 2D physics (UnityEngine): bodies moved by gravity, their forces, velocity and drag,
// resting on the ground (colliders without a body), overlap queries by shape and layer, and trigger and collision
// enter messages. No collision response between bodies, no friction and no rotation from contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        Vector2 bodyVelocity;
        public float angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public Vector2 centerOfMass;
        public RigidbodyType2D bodyType;
        bool sleeping;
        [NonSerialized] Vector2 force;
        [NonSerialized] float torque;

        public Vector2 velocity
        {
            get => bodyVelocity;
            set
            {
                bodyVelocity = value;
                sleeping = false;
            }
        }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            sleeping = false;
            if (mode == ForceMode2D.Impulse) bodyVelocity += f / mass;
            else force += f;
        }

        public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force)
        {
            sleeping = false;
            // An impulse torque here changes angular velocity by the torque divided by mass,
            // unlike Unity, which divides by the body's rotational inertia; the steady torque in
            // Step is treated the same way.
            if (mode == ForceMode2D.Impulse) angularVelocity += t / mass * Mathf.Rad2Deg;
            else torque += t;
        }

        internal bool Falls => bodyType == RigidbodyType2D.Dynamic && !sleeping;

        internal void Lift(float height)
        {
            transform.position += new Vector3(0, height, 0);
            if (bodyVelocity.y < 0) bodyVelocity.y = 0;
        }

        public void Sleep() => sleeping = true;
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;
        public bool IsAwake() => !sleeping;

        internal void Step(float dt)
        {
            // Only awake dynamic bodies move here, while Unity also moves a kinematic body by its
            // velocity. A body here is never put to sleep on its own; only Sleep does it.
            if (bodyType == RigidbodyType2D.Dynamic && !sleeping)
            {
                // Gravity here is a fixed (0, -9.81) with no gravity scale, unlike Unity, which
                // uses Physics2D.gravity times each body's gravityScale.
                bodyVelocity += (force / mass + new Vector2(0, -9.81f)) * dt;
                angularVelocity += torque / mass * Mathf.Rad2Deg * dt;
                bodyVelocity *= 1f / (1f + drag * dt);
                angularVelocity *= 1f / (1f + angularDrag * dt);
                transform.position += (Vector3)(bodyVelocity * dt);
                transform.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * transform.rotation;
            }
            force = Vector2.zero;
            torque = 0;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        // Shapes lie around the transform's position, scaled and unrotated.
        internal virtual Vector2 HalfSize => Vector2.zero;
        internal virtual float Radius => 0;

        internal bool Overlaps(Collider2D other) => OverlapsShape(other.transform.position, other.HalfSize, other.Radius);

        internal bool OverlapsCircle(Vector2 point, float radius) => OverlapsShape(point, Vector2.zero, radius);

        // A box has no radius and a circle no half size: the sum of both shapes is a rounded box.
        bool OverlapsShape(Vector2 center, Vector2 half, float radius)
        {
            Vector2 d = (Vector2)transform.position - center;
            Vector2 h = HalfSize + half;
            float r = Radius + radius;
            float dx = Math.Max(Math.Abs(d.x) - h.x, 0), dy = Math.Max(Math.Abs(d.y) - h.y, 0);
            return dx * dx + dy * dy <= r * r;
        }

        // How deep this collider's bottom lies in a collider below it, or 0 when it is not over it.
        internal float SinkInto(Collider2D ground)
        {
            Vector2 d = (Vector2)transform.position - (Vector2)ground.transform.position;
            if (d.y <= 0 || Math.Abs(d.x) > HalfSize.x + Radius + ground.HalfSize.x + ground.Radius) return 0;
            return Math.Max(ground.HalfSize.y + ground.Radius - (d.y - HalfSize.y - Radius), 0);
        }

        Vector3 Scale => transform.lossyScale;
        internal float ScaleMax => Math.Max(Math.Abs(Scale.x), Math.Abs(Scale.y));
        internal Vector2 ScaleAbs => new Vector2(Math.Abs(Scale.x), Math.Abs(Scale.y));
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius => radius * ScaleMax;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 HalfSize => size * ScaleAbs / 2;
    }

    public class WheelJoint2D : Component
    {
        public bool useMotor;
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Vector2 relativeVelocity;
        public Rigidbody2D otherRigidbody;
    }

    public static class Physics2D
    {
        // Unity keeps a body resting on the ground this deep in it, so that overlap queries still find the ground.
        const float ContactOverlap = 0.01f;

        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        static List<Collider2D> Colliders() => Engine.objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Colliders().FirstOrDefault(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapsCircle(point, radius));

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Colliders().Where(c => c.OverlapsCircle(point, radius)).ToArray();

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody2D>()).ToList())
                body.Step(dt);
            List<Collider2D> colliders = Colliders();
            var bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(int, int)>();
            var begun = new List<(Collider2D, Rigidbody2D, Collider2D, Rigidbody2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider2D a = colliders[i];
                Rigidbody2D bodyA = bodyOf[a];
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D b = colliders[j];
                    Rigidbody2D bodyB = bodyOf[b];
                    if ((bodyA == null && bodyB == null) || bodyA == bodyB || !a.Overlaps(b)) continue;
                    now.Add((a.id, b.id));
                    if (!touching.Contains((a.id, b.id))) begun.Add((a, bodyA, b, bodyB));
                }
            }
            touching = now;
            foreach (var (a, bodyA, b, bodyB) in begun)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.SendTo(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.SendTo(b.gameObject, "OnTriggerEnter2D", a);
                    continue;
                }
                Vector2 va = bodyA != null ? bodyA.velocity : Vector2.zero, vb = bodyB != null ? bodyB.velocity : Vector2.zero;
                Engine.SendTo(a.gameObject, "OnCollisionEnter2D", new Collision2D
                    { gameObject = bodyB != null ? bodyB.gameObject : b.gameObject, relativeVelocity = vb - va, otherRigidbody = bodyB });
                Engine.SendTo(b.gameObject, "OnCollisionEnter2D", new Collision2D
                    { gameObject = bodyA != null ? bodyA.gameObject : a.gameObject, relativeVelocity = va - vb, otherRigidbody = bodyA });
            }
            Rest(colliders, bodyOf);
        }

        // A falling body that sinks into the ground from above is moved back up onto it and stops falling.
        static void Rest(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
        {
            List<Collider2D> ground = colliders.Where(c => bodyOf[c] == null && !c.isTrigger).ToList();
            foreach (var body in colliders.Where(c => !c.isTrigger && bodyOf[c] != null && bodyOf[c].Falls).GroupBy(c => bodyOf[c]))
            {
                float sink = body.SelectMany(c => ground.Select(c.SinkInto)).DefaultIfEmpty(0).Max();
                if (sink > ContactOverlap) body.Key.Lift(sink - ContactOverlap);
            }
        }
    }
}
