// Stand-in for Sirenix.OdinInspector's SerializedMonoBehaviour (Odin is not available here); see README.
// Odin's extra serialization is Dictionary fields, which the engine stand-in's Instantiate already copies.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}
