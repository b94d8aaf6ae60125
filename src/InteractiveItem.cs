/*
 * Abstract base for scene items; each subclass supplies its own click handling.
 */
using UnityEngine;

public abstract class InteractiveItem : MonoBehaviour
{
    /// <summary>
    /// 返回是否有交互发生
    /// </summary>
    public abstract bool OnClickItem();
}
