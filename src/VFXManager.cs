/*
 * Shows pooled visual effects from the vfx factory and keeps two registries. One lists every
 * effect shown here, so all of them can be paused and resumed. The other groups effects under any
 * key the caller chooses, so a whole group can be recycled at once. RecycleVfx takes an effect off
 * the showing list, moves it back under this manager and returns it to the factory.
 */
using Framework;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 不在相机树下生成vfx,存在于MSVEntry>Manager>ControllerEntry>VFXManager
/// </summary>
public class VFXManager : Singleton<VFXManager>
{
    private Dictionary<object, List<VfxBase>> allCachedVfxs = new Dictionary<object, List<VfxBase>>();//静态的Vfx

    private List<VfxBase> allShowingVfxs = new List<VfxBase>();

    /// <summary>
    /// 显示一个视觉表现，视觉表现的挂载父节点为VFX管理器
    /// </summary>
    /// <param name="vfxName"></param>
    /// <returns></returns>
    public VfxBase ShowVFX(string vfxName)
    {
        // Effects are parented to this manager unless a root is given.
        var go = Singleton<FactoryManager>.Instance.VfxFactory.GetInstance(vfxName, transform);
        go.PlayVfx();
        allShowingVfxs.Add(go);
        return go;
    }
    public VfxBase ShowVFX(string vfxName,Vector3 position)
    {
        var go = ShowVFX(vfxName);
        go.transform.position = position;
        return go;
    }

    public VfxBase ShowVFX(string vfxName,Transform root)
    {
        var go = Singleton<FactoryManager>.Instance.VfxFactory.GetInstance(vfxName, root);
        go.transform.SetParent(root);
        go.PlayVfx();
        allShowingVfxs.Add(go);
        return go;
    }

    public VfxBase ShowVFX(string vfxName,Vector3 position,Transform root)
    {
        var go = ShowVFX(vfxName,root);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Caching does not remove the effect from the showing list. Calls with the same key add to one
    /// list.
    /// </summary>
    public void CacheVFX(VfxBase vfx,object cacheFlag)
    {
        if (allCachedVfxs.TryGetValue(cacheFlag,out var cachedVfxs))
        {
            cachedVfxs.Add(vfx);
        }
        else
        {
            allCachedVfxs.Add(cacheFlag, new List<VfxBase>(5) { vfx });
        }
    }

    /// <summary>
    /// 回收一个vfx
    /// </summary>
    /// <param name="vfxBase"></param>
    public void RecycleVfx(VfxBase vfxBase)
    {
        // The effect is moved back under this manager before it returns to the pool, so it stops
        // following any root it was shown under.
        allShowingVfxs.Remove(vfxBase);
        vfxBase.transform.SetParent(transform);
        Singleton<FactoryManager>.Instance.VfxFactory.RecycleInstance(vfxBase);
    }

    /// <summary>
    /// 按照缓存标记回收vfxs
    /// </summary>
    /// <param name="cachedFlag"></param>
    public void RecycleCachedVfxs(object cachedFlag)
    {
        if (allCachedVfxs.TryGetValue(cachedFlag, out var cachedVfxs))
        {
            for (int i = 0; i < cachedVfxs.Count; i++)
            {
                // Each cached effect recycles itself. The key is removed afterwards, so a second
                // call with that key does nothing.
                cachedVfxs[i].Recycle();
            }
            allCachedVfxs.Remove(cachedFlag);
        }
    }

    public void PauseAllVfx()
    {
        for (int i = 0; i < allShowingVfxs.Count; i++)
        {
            allShowingVfxs[i].PauseVfx();
        }
    }
    public void ResumeAllVfx()
    {
        for (int i = 0; i < allShowingVfxs.Count; i++)
        {
            allShowingVfxs[i].ResumeVfx();
        }
    }
}
