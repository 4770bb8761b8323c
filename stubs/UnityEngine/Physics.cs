// Part of the .NET stand-in for Unity's UnityEngine: ray casts against box and sphere colliders, and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        private Vector3 m_point;
        private Vector3 m_normal;
        private float m_distance;
        private Collider m_collider;

        public Vector3 point
        {
            get { return m_point; }
            set { m_point = value; }
        }

        public Vector3 normal
        {
            get { return m_normal; }
            set { m_normal = value; }
        }

        public float distance
        {
            get { return m_distance; }
            set { m_distance = value; }
        }

        public Collider collider
        {
            get { return m_collider; }
            internal set { m_collider = value; }
        }

        public Transform transform
        {
            get { return m_collider != null ? m_collider.transform : null; }
        }
    }

    public static class Physics
    {
        private static readonly HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();

        /// <summary>
        /// After each physics step: OnTriggerEnter/OnTriggerExit(other) to both objects when a collider on a Rigidbody starts or
        /// stops overlapping (world bounds) a trigger collider, or a trigger on a Rigidbody another collider.
        /// </summary>
        internal static void SendTriggerMessages()
        {
            var colliders = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled)
                {
                    colliders.Add(c);
                }
            }
            var touching = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider body in colliders)
            {
                if (body.GetComponentInParent<Rigidbody>() == null)
                {
                    continue;
                }
                foreach (Collider other in colliders)
                {
                    if (other != body && (body.isTrigger || other.isTrigger) && !touching.Contains(new KeyValuePair<Collider, Collider>(other, body))
                        && body.bounds.Intersects(other.bounds))
                    {
                        touching.Add(new KeyValuePair<Collider, Collider>(body, other));
                    }
                }
            }
            // Unlike Unity, only enter and exit messages are sent: a pair that keeps overlapping
            // gets no OnTriggerStay.
            foreach (var pair in touching)
            {
                if (!s_touching.Remove(pair) && !s_touching.Remove(new KeyValuePair<Collider, Collider>(pair.Value, pair.Key)))
                {
                    SendTrigger(pair, "OnTriggerEnter");
                }
            }
            foreach (var pair in s_touching)
            {
                if (pair.Key != null && pair.Value != null && pair.Key.gameObject.activeInHierarchy && pair.Value.gameObject.activeInHierarchy)
                {
                    SendTrigger(pair, "OnTriggerExit");
                }
            }
            s_touching.Clear();
            s_touching.UnionWith(touching);
        }

        private static void SendTrigger(KeyValuePair<Collider, Collider> pair, string message)
        {
            // SendToObject reaches only enabled, started behaviours on active objects, whereas
            // Unity also delivers trigger messages to disabled MonoBehaviours.
            Runtime.SendToObject(pair.Key.gameObject, message, pair.Value);
            Runtime.SendToObject(pair.Value.gameObject, message, pair.Key);
        }

        internal static void ResetTriggers()
        {
            s_touching.Clear();
        }

        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Collider collider in CandidateColliders(layerMask))
            {
                RaycastHit hit;
                if (collider.Raycast(ray, out hit, distance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        private static IEnumerable<Collider> CandidateColliders(int layerMask)
        {
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (collider == null || !collider.enabled)
                {
                    continue;
                }
                GameObject go = collider.gameObject;
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                if (((1 << go.layer) & layerMask) == 0)
                {
                    continue;
                }
                yield return collider;
            }
        }
    }

    // Only marks the object as a moving body: colliders on it (or its children) get trigger messages.
    public sealed class Rigidbody : Component
    {
    }

    // Unity 4: a Collider is a Component with its own enabled flag, not a Behaviour.
    public class Collider : Component
    {
        private bool m_enabled = true;

        public bool isTrigger { get; set; }

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        // World-space axis-aligned bounding box.
        public Bounds bounds
        {
            get { return ComputeWorldBounds(); }
        }

        // A ray against this collider alone; like Unity, a ray starting inside the shape does not hit it.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            if (!m_enabled || gameObject == null || !gameObject.activeInHierarchy)
            {
                return false;
            }
            Vector3 direction = ray.direction;
            if (direction.sqrMagnitude <= 0f)
            {
                return false;
            }
            direction = direction.normalized;
            float distance;
            Vector3 normal;
            if (!RaycastShape(ray.origin, direction, out distance, out normal))
            {
                return false;
            }
            if (distance < 0f || distance > maxDistance)
            {
                return false;
            }
            hitInfo.point = ray.origin + direction * distance;
            hitInfo.normal = normal;
            hitInfo.distance = distance;
            hitInfo.collider = this;
            return true;
        }

        // Shape test in world space; direction is normalized, distance is the world distance to the entry point.
        protected virtual bool RaycastShape(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        protected virtual Bounds ComputeWorldBounds()
        {
            return new Bounds(transform.position, Vector3.zero);
        }

        internal static float Axis(Vector3 v, int axis)
        {
            switch (axis)
            {
                case 0: return v.x;
                case 1: return v.y;
                default: return v.z;
            }
        }

        internal static Bounds TransformBounds(Matrix4x4 localToWorld, Vector3 localCenter, Vector3 localSize)
        {
            Vector3 half = new Vector3(Math.Abs(localSize.x), Math.Abs(localSize.y), Math.Abs(localSize.z)) * 0.5f;
            Bounds result = new Bounds(localToWorld.MultiplyPoint(localCenter), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    localCenter.x + ((i & 1) == 0 ? -half.x : half.x),
                    localCenter.y + ((i & 2) == 0 ? -half.y : half.y),
                    localCenter.z + ((i & 4) == 0 ? -half.z : half.z));
                result.Encapsulate(localToWorld.MultiplyPoint(corner));
            }
            return result;
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 m_center = Vector3.zero;
        private Vector3 m_size = Vector3.one;

        public Vector3 center
        {
            get { return m_center; }
            set { m_center = value; }
        }

        public Vector3 size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        protected override bool RaycastShape(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;

            // Work in the collider's local space; the ray parameter is unchanged by the affine map,
            // so the entry parameter is the world distance along the normalized world direction.
            Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
            Vector3 o = worldToLocal.MultiplyPoint(origin);
            Vector3 d = worldToLocal.MultiplyVector(direction);
            Vector3 half = new Vector3(Math.Abs(m_size.x), Math.Abs(m_size.y), Math.Abs(m_size.z)) * 0.5f;
            Vector3 min = m_center - half;
            Vector3 max = m_center + half;

            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int nearAxis = -1;
            float nearSign = 0f;
            for (int axis = 0; axis < 3; axis++)
            {
                float oi = Axis(o, axis);
                float di = Axis(d, axis);
                float lo = Axis(min, axis);
                float hi = Axis(max, axis);
                if (Math.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oi) / di;
                float t2 = (hi - oi) / di;
                float sign = -1f;
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    sign = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    nearAxis = axis;
                    nearSign = sign;
                }
                if (t2 < tFar)
                {
                    tFar = t2;
                }
                if (tNear > tFar)
                {
                    return false;
                }
            }
            if (nearAxis < 0 || tNear < 0f)
            {
                // Origin inside the box, or the box is behind the ray.
                return false;
            }

            // Outward normal: the face normal transformed by the inverse transpose of local-to-world,
            // i.e. the transpose of world-to-local, which is row nearAxis of worldToLocal.
            Vector3 n = new Vector3(worldToLocal[nearAxis, 0], worldToLocal[nearAxis, 1], worldToLocal[nearAxis, 2]) * nearSign;
            normal = n.sqrMagnitude > 0f ? n.normalized : Vector3.zero;
            distance = tNear;
            return true;
        }

        protected override Bounds ComputeWorldBounds()
        {
            return TransformBounds(transform.localToWorldMatrix, m_center, m_size);
        }
    }
}
