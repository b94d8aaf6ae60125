// Stand-in for UnityEngine's Time (the Unity engine is not available here); see README.
// Advanced only by Engine.Step: time is game time, not the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static double s_Unscaled;
        private static float s_DeltaTime;
        private static float s_UnscaledDeltaTime;
        private static int s_FrameCount;

        public static float timeScale { get; set; } = 1f;

        public static float time
        {
            get { return (float)s_Time; }
        }

        public static float deltaTime
        {
            get { return s_DeltaTime; }
        }

        public static float unscaledTime
        {
            get { return (float)s_Unscaled; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)s_Unscaled; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        internal static void Advance(float dt)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = dt;
            // Unity caps deltaTime at Time.maximumDeltaTime, but this stub scales dt by timeScale
            // with no cap, so one long step gives one equally long deltaTime.
            s_DeltaTime = dt * timeScale;
            s_Unscaled += dt;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_Unscaled = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            timeScale = 1f;
        }
    }
}
