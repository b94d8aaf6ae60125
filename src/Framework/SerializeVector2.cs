/*
 * A serializable x/y pair. A Vector2 converts to it implicitly, but turning it back into a Vector2
 * needs an explicit cast. Addition and scalar division let callers average points, for example (a
 * + b) / 2.
 */
using UnityEngine;

namespace Framework
{
    [System.Serializable]
    public struct SerializeVector2
    {
        public float x;
        public float y;

        public SerializeVector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator SerializeVector2(Vector2 targetVector)
        {
            return new SerializeVector2(targetVector.x, targetVector.y);
        }

        public static explicit operator Vector2(SerializeVector2 targetVector)
        {
            return new Vector2(targetVector.x, targetVector.y);
        }



        public static SerializeVector2 operator +(SerializeVector2 v1, SerializeVector2 v2)
        {
            return new SerializeVector2(v1.x + v2.x, v1.y + v2.y);
        }

        public static SerializeVector2 operator /(SerializeVector2 v1, float value)
        {
            // Division follows float rules, so a value of 0 gives infinities or NaN rather than an
            // exception.
            return new SerializeVector2(v1.x / value, v1.y / value);
        }
    }
}
