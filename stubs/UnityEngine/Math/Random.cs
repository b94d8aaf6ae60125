// Stand-in for UnityEngine's Random (the Unity engine is not available here); see README.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed)
        {
            s_Random = new System.Random(seed);
        }

        // A float in [0, 1], both ends included.
        public static float value => (float)(s_Random.Next() / (double)(int.MaxValue - 1));

        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        // max excluded; with max < min the result lies in (max, min], and min == max gives min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return s_Random.Next(minInclusive, maxExclusive);
            }
            return minInclusive > maxExclusive ? minInclusive - s_Random.Next(0, minInclusive - maxExclusive) : minInclusive;
        }
    }
}
