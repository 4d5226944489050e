// Stand-in for the Unity engine, written from the calls in src/: sphere and box colliders, ray
// casts, rigidbodies that move by their velocity, and collision-enter messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public abstract class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        internal Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal bool IsQueryable { get { return m_Enabled && !m_Destroyed && gameObject.activeInHierarchy; } }

        /// <summary>Distance along a unit ray to the surface, or false when the ray misses or starts
        /// inside.</summary>
        internal abstract bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal);

        /// <summary>The point of this collider nearest to p (p itself when inside).</summary>
        internal abstract Vector3 ClosestPoint(Vector3 p);

        internal abstract Vector3 WorldCenter { get; }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }

        private float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 c = WorldCenter;
            float r = WorldRadius;
            Vector3 m = origin - c;
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f)
                return false;
            float b = Vector3.Dot(m, direction);
            float discriminant = b * b - cc;
            if (b > 0f || discriminant < 0f)
                return false;
            distance = -b - Mathf.Sqrt(discriminant);
            normal = (origin + direction * distance - c).normalized;
            return true;
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c = WorldCenter;
            Vector3 d = p - c;
            float r = WorldRadius;
            return d.magnitude <= r ? p : c + d.normalized * r;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 o = transform.InverseTransformPoint(origin) - m_Center;
            Vector3 farPoint = transform.InverseTransformPoint(origin + direction) - m_Center;
            Vector3 d = farPoint - o;
            Vector3 half = m_Size * 0.5f;
            float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z }, ha = { half.x, half.y, half.z };
            if (Math.Abs(o.x) <= half.x && Math.Abs(o.y) <= half.y && Math.Abs(o.z) <= half.z)
                return false;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(da[i]) < 1e-9f)
                {
                    if (Math.Abs(oa[i]) > ha[i])
                        return false;
                    continue;
                }
                float t1 = (-ha[i] - oa[i]) / da[i], t2 = (ha[i] - oa[i]) / da[i];
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tMin)
                {
                    tMin = near;
                    axis = i;
                    sign = t1 < t2 ? -1f : 1f;
                }
                tMax = Math.Min(tMax, far);
            }
            if (tMin > tMax || tMin < 0f || axis < 0)
                return false;
            Vector3 localNormal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            // direction is a unit world vector, so the parameter t along it is the world distance.
            distance = tMin;
            normal = transform.TransformDirection(localNormal).normalized;
            return true;
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p) - m_Center;
            Vector3 half = m_Size * 0.5f;
            Vector3 clamped = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return transform.TransformPoint(clamped + m_Center);
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] private Vector3 m_Velocity;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_DetectCollisions = true;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool detectCollisions { get { return m_DetectCollisions; } set { m_DetectCollisions = value; } }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// A readonly field here, unlike Unity's Physics.gravity, which scripts can set.
        /// </summary>
        public static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        private static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            // The mask passed here is -1, so colliders on the Ignore Raycast layer are hit too,
            // unlike Unity, whose default mask for this overload leaves that layer out.
            return Raycast(origin, direction, out hitInfo, maxDistance, -1, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        /// <summary>The nearest hit among active colliders on the mask's layers.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit();
            Vector3 unit = direction.normalized;
            if (unit == Vector3.zero)
                return false;
            bool found = false;
            float nearest = maxDistance;
            foreach (Collider c in AllColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                // UseGlobal always hits triggers here, as Collide does; Unity reads
                // Physics.queriesHitTriggers for it (true by default), a setting this stub lacks.
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore)
                    continue;
                if (c.Intersect(origin, unit, out float distance, out Vector3 normal) && distance <= nearest)
                {
                    nearest = distance;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + unit * distance, normal = normal, distance = distance, collider = c };
                }
            }
            return found;
        }

        private static List<Collider> AllColliders()
        {
            return Engine.ActiveComponents(typeof(Collider)).Cast<Collider>().Where(c => c.IsQueryable).ToList();
        }

        /// <summary>One physics step: bodies move by their velocity, then new contacts are reported.</summary>
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in Engine.ActiveComponents(typeof(Rigidbody)).Cast<Rigidbody>().ToList())
            {
                if (body.isKinematic)
                    continue;
                if (body.useGravity)
                    body.velocity += gravity * dt;
                // Bodies move straight by their velocity with no collision response, so they pass
                // through other colliders, unlike Unity, which pushes them apart.
                body.transform.position += body.velocity * dt;
            }
            DetectCollisions();
        }

        private static void DetectCollisions()
        {
            // Solid colliders with the body each belongs to, worked out once per step.
            List<(Collider, Rigidbody)> solids = AllColliders().Select(c => (c, c.attachedRigidbody))
                .Where(s => !s.Item1.isTrigger && (s.Item2 == null || s.Item2.detectCollisions)).ToList();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider, Vector3)> entered = new List<(Collider, Collider, Vector3)>();
            for (int i = 0; i < solids.Count; i++)
            {
                (Collider a, Rigidbody bodyA) = solids[i];
                for (int j = i + 1; j < solids.Count; j++)
                {
                    (Collider b, Rigidbody bodyB) = solids[j];
                    // A kinematic body paired with a collider that has no body still reports here,
                    // unlike Unity, which sends no collision message for kinematic-static or
                    // kinematic-kinematic pairs.
                    if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB))
                        continue;
                    if (!Overlap(a, b, out Vector3 contact))
                        continue;
                    touching.Add((a, b));
                    if (!s_Touching.Contains((a, b)))
                        entered.Add((a, b, contact));
                }
            }
            s_Touching = touching;
            foreach ((Collider a, Collider b, Vector3 contact) in entered)
            {
                SendCollision(a, b, contact);
                SendCollision(b, a, contact);
            }
        }

        private static void SendCollision(Collider self, Collider other, Vector3 contact)
        {
            Collision collision = new Collision { gameObject = other.gameObject, contacts = new[] { new ContactPoint { point = contact } } };
            List<GameObject> receivers = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject)
                receivers.Add(body.gameObject);
            foreach (GameObject go in receivers)
            {
                foreach (Component c in go.m_Components.ToList())
                {
                    if (c.m_Live)
                        Engine.Send(c, "OnCollisionEnter", collision);
                }
            }
        }

        /// <summary>Overlap by closest points: each shape's point nearest the other's centre, refined
        /// a few times; exact for spheres, close enough for boxes.</summary>
        private static bool Overlap(Collider a, Collider b, out Vector3 contact)
        {
            Vector3 onB = b.ClosestPoint(a.WorldCenter);
            Vector3 onA = a.ClosestPoint(onB);
            for (int i = 0; i < 4; i++)
            {
                onB = b.ClosestPoint(onA);
                onA = a.ClosestPoint(onB);
            }
            contact = (onA + onB) * 0.5f;
            return (onA - onB).sqrMagnitude < 1e-6f || a.ClosestPoint(onB) == onB;
        }
    }
}
