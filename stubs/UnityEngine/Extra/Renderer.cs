// Stand-in for UnityEngine's Renderer, SpriteRenderer, MeshRenderer and MaterialPropertyBlock (the Unity engine is
// not available here); see README. Nothing is drawn: they hold the state the game sets and reads back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        [SerializeField]
        private Material m_Material;

        [SerializeField]
        private int m_SortingOrder;

        [SerializeField]
        private string m_SortingLayerName = "Default";

        bool m_MaterialInstanced;
        MaterialPropertyBlock m_PropertyBlock = new MaterialPropertyBlock();

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        // As in Unity, the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!m_MaterialInstanced)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material(Shader.Find("Sprites/Default"));
                    m_MaterialInstanced = true;
                }
                return m_Material;
            }
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.values = new Dictionary<string, object>(m_PropertyBlock.values);
        }

        /// <summary>
        /// Unity accepts null here to remove the renderer's block, but this stub reads
        /// properties.values, so null throws a NullReferenceException.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_PropertyBlock.values = new Dictionary<string, object>(properties.values);
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private Vector2 m_Size = Vector2.one;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// This block offers only SetTexture, which stores the texture under its property name. Unity's
    /// block can also set and get floats, colours, vectors and more.
    /// </summary>
    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetTexture(string name, Texture value) { values[name] = value; }
    }
}
