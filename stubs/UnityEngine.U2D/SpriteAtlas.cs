// Stand-in for UnityEngine.U2D's SpriteAtlas (the Unity engine is not available here); see README. Art is
// missing: every sprite asked for is a blank placeholder of that name, the same one each time for this atlas.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly Dictionary<string, Sprite> m_Sprites = new Dictionary<string, Sprite>();

        public Sprite GetSprite(string name)
        {
            if (!m_Sprites.TryGetValue(name, out var sprite))
            {
                sprite = new Sprite { name = name };
                m_Sprites.Add(name, sprite);
            }
            return sprite;
        }
    }
}
