// Stand-in for UnityEngine.UI's LayoutRebuilder (the Unity engine is not available here); see README.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        // There is no layout pass here, so there is nothing to rebuild.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
