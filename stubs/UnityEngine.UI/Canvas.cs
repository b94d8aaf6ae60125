// Stand-in for UnityEngine's Canvas (the Unity engine is not available here); see README.
namespace UnityEngine
{
    /// <summary>
    /// The values are only stored here; in Unity they change the canvas's draw order and placement.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private int m_SortingOrder;

        [SerializeField]
        private Camera m_Camera;

        [SerializeField]
        private float m_PlaneDistance = 100f;

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Camera worldCamera
        {
            get { return m_Camera; }
            set { m_Camera = value; }
        }

        public float planeDistance
        {
            get { return m_PlaneDistance; }
            set { m_PlaneDistance = value; }
        }
    }
}
