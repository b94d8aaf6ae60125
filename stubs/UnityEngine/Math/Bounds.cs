// Stand-in for UnityEngine's Bounds, an axis-aligned box (the Unity engine is not available here); see README.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            extents = size * 0.5f;
        }

        [JsonIgnore]
        public Vector3 size
        {
            get => extents * 2f;
            set => extents = value * 0.5f;
        }

        /// <summary>
        /// min and max are get-only here, whereas Unity lets both be assigned, which moves that
        /// corner of the box.
        /// </summary>
        [JsonIgnore]
        public Vector3 min => center - extents;

        [JsonIgnore]
        public Vector3 max => center + extents;

        public bool Contains(Vector3 point) =>
            point.x >= center.x - extents.x && point.x <= center.x + extents.x &&
            point.y >= center.y - extents.y && point.y <= center.y + extents.y &&
            point.z >= center.z - extents.z && point.z <= center.z + extents.z;

        public bool IntersectRay(Ray ray) => IntersectRay(ray, out float _);

        // Slab test. distance is where the ray enters the box (negative when it starts inside).
        public bool IntersectRay(Ray ray, out float distance)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 lo = min, hi = max;
            if (!Slab(ray.origin.x, ray.direction.x, lo.x, hi.x, ref near, ref far)
                || !Slab(ray.origin.y, ray.direction.y, lo.y, hi.y, ref near, ref far)
                || !Slab(ray.origin.z, ray.direction.z, lo.z, hi.z, ref near, ref far)
                || far < 0f)
            {
                distance = 0f;
                return false;
            }
            distance = near;
            return true;
        }

        private static bool Slab(float origin, float dir, float lo, float hi, ref float near, ref float far)
        {
            if (dir == 0f)
            {
                return origin >= lo && origin <= hi;
            }
            float t1 = (lo - origin) / dir, t2 = (hi - origin) / dir;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }
    }
}
