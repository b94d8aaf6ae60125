// Stand-in for Unity.Mathematics' quaternion (the Unity packages are not available here); see README.
#pragma warning disable CS8981 // the real type is named in lower case
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct quaternion
    {
        /// <summary>
        /// Separate component fields here, where Unity.Mathematics keeps them in one float4 field
        /// named value.
        /// </summary>
        public float x;
        public float y;
        public float z;
        public float w;

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.x, q.y, q.z, q.w);
    }
}
