// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic (the Unity engine is not available here); see README.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultGraphicMaterial;

        [SerializeField]
        protected Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        // With no material set, the shared default UI material (never null, as in Unity).
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : s_DefaultGraphicMaterial ??= new Material(Shader.Find("UI/Default")); }
            set { m_Material = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
