// Stand-in for Unity's physics (UnityEngine): sphere and box colliders in world space, raycasts, overlap
// queries and trigger enter messages. No rigid bodies, no forces.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds nothing but a name here; Unity's material also carries friction and bounciness, which
    /// this stub neither stores nor applies.
    /// </summary>
    public class PhysicMaterial : Object
    {
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        internal bool Live { get { return enabled && !Destroyed && !IsAsset && gameObject.activeInHierarchy; } }

        /// <summary>World centre and, for a sphere, radius; a box gives its half size too.</summary>
        internal virtual Vector3 Center { get { return transform.position; } }

        internal virtual float Radius { get { return 0f; } }

        /// <summary>The closest point of the collider to p (p itself when inside).</summary>
        internal virtual Vector3 Closest(Vector3 p) { return Center; }

        /// <summary>The distance along a unit ray to the surface, or -1 for a miss or a ray starting inside.</summary>
        internal virtual float Cast(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            normal = Vector3.zero;
            return -1f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Vector3 Center { get { return transform.TransformPoint(center); } }

        internal override float Radius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 d = p - Center;
            return d.magnitude <= Radius ? p : Center + d.normalized * Radius;
        }

        internal override float Cast(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 oc = origin - Center;
            float r = Radius, b = Vector3.Dot(oc, direction), c = oc.sqrMagnitude - r * r;
            if (c <= 0f || b > 0f) return -1f;
            float disc = b * b - c;
            if (disc < 0f) return -1f;
            float t = -b - (float)Math.Sqrt(disc);
            normal = (origin + direction * t - Center).normalized;
            return t;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 Center { get { return transform.TransformPoint(center); } }

        internal override float Radius { get { return Half.magnitude; } }

        Vector3 Half { get { return Vector3.Scale(size, transform.lossyScale) / 2f; } }

        Vector3 Local(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - Center); }

        internal override Vector3 Closest(Vector3 p)
        {
            Vector3 l = Local(p), h = Half;
            Vector3 c = new Vector3(Mathf.Clamp(l.x, -Math.Abs(h.x), Math.Abs(h.x)), Mathf.Clamp(l.y, -Math.Abs(h.y), Math.Abs(h.y)), Mathf.Clamp(l.z, -Math.Abs(h.z), Math.Abs(h.z)));
            return Center + transform.rotation * c;
        }

        internal override float Cast(Vector3 origin, Vector3 direction, out Vector3 normal)
        {
            normal = Vector3.zero;
            Vector3 o = Local(origin), d = Quaternion.Inverse(transform.rotation) * direction, h = Half;
            float[] oa = { o.x, o.y, o.z }, da = { d.x, d.y, d.z }, ha = { Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z) };
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                inside &= Math.Abs(oa[i]) <= ha[i];
                if (Math.Abs(da[i]) < 1E-8f)
                {
                    if (Math.Abs(oa[i]) > ha[i]) return -1f;
                    continue;
                }
                float t1 = (-ha[i] - oa[i]) / da[i], t2 = (ha[i] - oa[i]) / da[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > near) { near = t1; axis = i; }
                far = Math.Min(far, t2);
            }
            if (inside || near > far || near < 0f) return -1f;
            Vector3 n = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
            normal = transform.rotation * (da[axis] > 0 ? -n : n);
            return near;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public Vector3 normal;
        public float distance;

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Live() { return World.Find<Collider>(false).FindAll(c => c.Live); }

        /// <summary>The nearest enabled collider along the ray; colliders the ray starts inside are skipped.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            foreach (Collider c in Live())
            {
                float t = c.Cast(origin, dir, out Vector3 normal);
                if (t < 0f || t > best) continue;
                best = t;
                hitInfo = new RaycastHit { collider = c, point = origin + dir * t, normal = normal, distance = t };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Live().FindAll(c => (c.Closest(position) - position).magnitude <= radius).ToArray();
        }

        static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider) return (b.Closest(a.Center) - a.Center).magnitude <= a.Radius;
            if (b is SphereCollider) return (a.Closest(b.Center) - b.Center).magnitude <= b.Radius;
            // Two colliders that are not spheres, such as two boxes, are tested by their bounding
            // spheres, each with the half diagonal as radius. They can count as overlapping here
            // while their shapes are apart, where Unity tests the exact shapes.
            return (a.Center - b.Center).magnitude <= a.Radius + b.Radius;
        }

        /// <summary>Sends OnTriggerEnter to both objects when an enabled trigger starts to overlap another collider.</summary>
        internal static void CheckTriggers()
        {
            // Unlike Unity, neither object needs a Rigidbody for the message, and no OnTriggerStay
            // or OnTriggerExit is ever sent. Touching only keeps a pair from entering again while
            // it still overlaps.
            List<Collider> live = Live();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in live)
            {
                if (!trigger.isTrigger) continue;
                foreach (Collider other in live)
                {
                    if (other.gameObject == trigger.gameObject || !Overlap(trigger, other)) continue;
                    now.Add((trigger, other));
                    if (Touching.Contains((trigger, other))) continue;
                    World.SendMessage(trigger.gameObject, "OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
                    World.SendMessage(other.gameObject, "OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
                }
            }
            Touching.Clear();
            Touching.UnionWith(now);
        }
    }
}
