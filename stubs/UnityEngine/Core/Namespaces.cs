// Stand-in for the UnityEngine.SceneManagement and UnityEngine.Rendering namespaces (the Unity engine is not
// available here); see README. The game only imports them, so they stay empty.
namespace UnityEngine.SceneManagement
{
}

namespace UnityEngine.Rendering
{
}
