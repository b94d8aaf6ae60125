// Stand-in for UnityEngine's Camera and Gizmos (the Unity engine is not available here); see README.
// Orthographic only: the view is 2 * orthographicSize world units high, Screen.width / Screen.height as wide,
// centred on the camera and looking along its transform's forward. Screen points are pixels from the bottom
// left; their z is the distance in front of the camera.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField]
        private bool m_Orthographic = true;

        [SerializeField]
        private float m_OrthographicSize = 5f;

        // Kept as set; the projection below is orthographic either way (perspective is not modelled).
        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        // The first enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (!camera.enabled)
                        continue;
                    if (camera.gameObject.tag == "MainCamera")
                        return camera;
                    if (first == null)
                        first = camera;
                }
                return first;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth, (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float halfHeight = orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            Vector3 d = position - transform.position;
            float x = Vector3.Dot(d, transform.right), y = Vector3.Dot(d, transform.up), z = Vector3.Dot(d, transform.forward);
            return new Vector3((x / halfWidth + 1f) * 0.5f * Screen.width, (y / halfHeight + 1f) * 0.5f * Screen.height, z);
        }
    }

    // Scene-view drawing: nothing to draw here.
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
