// Stand-in for UnityEngine's asset types ScriptableObject, TextAsset, Sprite, Texture, Texture2D, Material, Shader,
// Font, Mesh and AudioClip (the Unity engine is not available here); see README. Art is a blank placeholder named
// after its path (Resources.Load makes them); Material keeps the values set on it.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            // Only the constructor runs here, through Activator, so Awake and OnEnable are never
            // called as Unity calls them.
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public string text
        {
            get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Only an internal parameterless constructor here, while Unity's Texture2D has public
        /// constructors taking a width and height.
        /// </summary>
        internal Texture2D()
        {
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;

        internal Sprite()
        {
        }

        // The placeholder sprite's own blank texture, named like the sprite.
        public Texture2D texture
        {
            get { return m_Texture ??= new Texture2D { name = name }; }
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        public static int PropertyToID(string name)
        {
            if (!s_PropertyIds.TryGetValue(name, out int id))
            {
                id = s_PropertyIds.Count + 1;
                s_PropertyIds.Add(name, id);
            }
            return id;
        }

        public static Shader Find(string name)
        {
            // An unknown name makes and caches a new shader here, so Find never gives null, while
            // Unity returns null for a shader it can't find.
            if (!s_Shaders.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                s_Shaders.Add(name, shader);
            }
            return shader;
        }
    }

    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        [SerializeField] private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [SerializeField] private Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        [SerializeField] private Dictionary<int, Texture> m_Textures = new Dictionary<int, Texture>();

        internal Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_Floats = new Dictionary<int, float>(source.m_Floats);
            m_Colors = new Dictionary<int, Color>(source.m_Colors);
            m_Textures = new Dictionary<int, Texture>(source.m_Textures);
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        // "_Color", white until set.
        public Color color
        {
            get { return m_Colors.TryGetValue(Shader.PropertyToID("_Color"), out var c) ? c : Color.white; }
            set { SetColor("_Color", value); }
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            m_Floats[nameID] = value;
        }

        public float GetFloat(string name)
        {
            return m_Floats.TryGetValue(Shader.PropertyToID(name), out float value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            m_Colors[Shader.PropertyToID(name)] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[Shader.PropertyToID(name)] = value;
        }

        public Texture GetTexture(string name)
        {
            return m_Textures.TryGetValue(Shader.PropertyToID(name), out var value) ? value : null;
        }
    }

    public sealed class Font : Object
    {
        /// <summary>
        /// Internal here, while Unity's Font has public constructors.
        /// </summary>
        internal Font()
        {
        }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Internal here, while Unity's Mesh has a public parameterless constructor for building
        /// meshes in code.
        /// </summary>
        internal Mesh()
        {
        }
    }

    public sealed class AudioClip : Object
    {
        // Seconds; placeholders are 1 s long. Tests may set it.
        public float Length = 1f;

        internal AudioClip()
        {
        }

        public float length
        {
            get { return Length; }
        }
    }
}
