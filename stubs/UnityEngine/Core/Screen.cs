// Stand-in for UnityEngine's Screen, Resolution and ScreenOrientation (the Unity engine is not available here);
// see README. A fixed portrait phone screen: 1080 x 1920, safe area = the whole screen, 440 dpi.
namespace UnityEngine
{
    /// <summary>
    /// Only Portrait is defined here, while Unity's ScreenOrientation also has upside-down,
    /// landscape and auto-rotation values.
    /// </summary>
    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static float dpi
        {
            get { return 440f; }
        }

        public static Rect safeArea
        {
            get { return new Rect(0f, 0f, width, height); }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
        }

        /// <summary>
        /// Setting it rotates nothing here, unlike Unity.
        /// </summary>
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;

        public static bool autorotateToPortrait { get; set; } = true;

        public static bool autorotateToPortraitUpsideDown { get; set; }

        public static bool autorotateToLandscapeLeft { get; set; }

        public static bool autorotateToLandscapeRight { get; set; }
    }
}
