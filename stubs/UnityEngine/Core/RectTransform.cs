// Stand-in for UnityEngine's RectTransform (the Unity engine is not available here); see README.
// A state holder: there is no layout pass. offsetMin/offsetMax and rect follow from the held values as in Unity;
// a rect stretched between anchors takes its size from the parent rect (the screen for a root).
namespace UnityEngine
{
    /// <summary>
    /// Holds anchors, anchored position, size and pivot as plain fields, and each setter changes
    /// only its own field. In Unity, setting anchoredPosition also moves the Transform's
    /// localPosition; here localPosition stays as it was.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchoredPosition = Vector2.zero;
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y); }
            set
            {
                var change = value - offsetMin;
                m_SizeDelta = m_SizeDelta - change;
                m_AnchoredPosition = m_AnchoredPosition + new Vector2(change.x * (1f - m_Pivot.x), change.y * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1f - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                var change = value - offsetMax;
                m_SizeDelta = m_SizeDelta + change;
                m_AnchoredPosition = m_AnchoredPosition + new Vector2(change.x * m_Pivot.x, change.y * m_Pivot.y);
            }
        }

        public Rect rect
        {
            get
            {
                var parentRect = m_Parent as RectTransform;
                float parentWidth = parentRect != null ? parentRect.rect.width : Screen.width;
                float parentHeight = parentRect != null ? parentRect.rect.height : Screen.height;
                float width = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * parentWidth;
                float height = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * parentHeight;
                return new Rect(-m_Pivot.x * width, -m_Pivot.y * height, width, height);
            }
        }
    }
}
