/*
 * Pools effect objects in one queue per effect name. GetInstance reactivates a queued effect or
 * instantiates the named effect asset under the given parent. RecycleInstance hides the effect and
 * queues it under its own VfxName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Framework;

/// <summary>
/// 特效物体工厂
/// </summary>
public class VfxFactory:IFactory<VfxBase>
{
    /// <summary>
    /// 已缓存的特效
    /// </summary>
    Dictionary<string, Queue<VfxBase>> allVfxCached = new Dictionary<string, Queue<VfxBase>>();

    /// <summary>
    /// 获取特效实例
    /// </summary>
    /// <param name="args">
    /// for idx 0 特效名称
    /// for idx 1 父物体
    /// </param>
    public VfxBase GetInstance(params object[] args)
    {
        string vfxName = args[0] as string;
        Transform parent = args[1] as Transform;
        // A reused effect keeps its previous parent; the parent argument applies only to new
        // instances.
        if (allVfxCached.TryGetValue(vfxName, out var pool) &&pool.Count>0)
        {
            var vfx = pool.Dequeue();
            vfx.gameObject.SetActive(true);
            return vfx;
        }

        GameObject vfxPrefab=SingletonDontDestroy<ResourceManager>.Instance.LoadVfxAsset(vfxName);
        GameObject go= FactoryManager.InstantiateInstance(vfxPrefab, parent);
        return go.GetComponent<VfxBase>();
        
    }

    /// <summary>
    /// 回收特效
    /// </summary>
    /// <param name="args">
    /// args[0] 特效
    /// </param>
    public void RecycleInstance(params object[] args)
    {
        VfxBase vfx = args[0] as VfxBase;
        vfx.gameObject.SetActive(false);
        // Recycling keys by the effect's own VfxName, so it must match the name used in
        // GetInstance for the effect to be reused.
        if (allVfxCached.TryGetValue(vfx.VfxName, out var pool))
        {
            pool.Enqueue(vfx);
            return;
        }
        pool=new Queue<VfxBase>(5);
        pool.Enqueue(vfx);
        allVfxCached.Add(vfx.VfxName, pool);
    }
}
