// Stand-in for UnityEngine's Physics, Collider, BoxCollider and RaycastHit (the Unity engine is not available
// here); see README. Only box colliders and ray casts: a ray is tested against the box of every enabled
// BoxCollider on an active scene object whose layer is in the mask (the box follows the transform's position,
// rotation and scale). Prefab description fields of a BoxCollider: "center", "size" (default 1,1,1), "enabled".
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // Distance along the ray to where it enters this collider; false when it misses or starts inside.
        internal virtual bool Intersect(Ray ray, out float distance)
        {
            distance = 0f;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center;

        [SerializeField]
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        // Slab test in the box's own space, where the ray's parameter is still the world distance.
        internal override bool Intersect(Ray ray, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            o -= m_Center;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            bool hit = Slab(o.x, d.x, m_Size.x, ref enter, ref exit) && Slab(o.y, d.y, m_Size.y, ref enter, ref exit)
                && Slab(o.z, d.z, m_Size.z, ref enter, ref exit);
            distance = enter;
            return hit && enter >= 0f;
        }

        static bool Slab(float origin, float direction, float size, ref float enter, ref float exit)
        {
            float half = Mathf.Abs(size) * 0.5f;
            if (direction == 0f)
                return Mathf.Abs(origin) <= half;
            float t1 = (-half - origin) / direction, t2 = (half - origin) / direction;
            enter = Mathf.Max(enter, Mathf.Min(t1, t2));
            exit = Mathf.Min(exit, Mathf.Max(t1, t2));
            return enter <= exit;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        // Hits in scene order, not sorted by distance (Unity's RaycastAll gives no order either).
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (box.enabled && (layerMask & (1 << box.gameObject.layer)) != 0
                    && box.Intersect(ray, out float distance) && distance <= maxDistance)
                    hits.Add(new RaycastHit { collider = box, point = ray.origin + ray.direction * distance, distance = distance });
            }
            return hits.ToArray();
        }
    }
}
