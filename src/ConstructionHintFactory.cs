/*
 * Pools construction hints in one queue per name. GetInstance reactivates a queued hint for that
 * name or loads a new prefab instance under the given transform. RecycleInstance calls the hint's
 * Recycle, deactivates it and queues it under the name passed with it.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;

/// <summary>
/// 建造提示工厂
/// </summary>
public class ConstructionHintFactory : IFactory<ConstructionHint>
{
    Dictionary<string, Queue<ConstructionHint>> allConstructionHintPool = new Dictionary<string, Queue<ConstructionHint>>();

    public ConstructionHint GetInstance(params object[] args)
    {
        /*for idx 0 为建造牌名字
          for idx 1 为实例化实例
        */
        string name = args[0] as string;
        Transform transform = args[1] as Transform;
        // A pooled hint is returned as it is; the transform argument is used only when a new
        // instance is loaded.
        if (allConstructionHintPool.TryGetValue(name, out var allHint) && allHint.Count > 0)
        {
            ConstructionHint cacheHint= allHint.Dequeue();
            cacheHint.gameObject.SetActive(true);
            return cacheHint;
        }

        return SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance(name, "Prefabs/ConstructionHint", transform, true).
            GetComponent<ConstructionHint>();
    }

    public void RecycleInstance(params object[] args)
    {
        /*for idx 0 为建造牌 
          for idx 1 为建造牌卡牌的名字
        */
        ConstructionHint cacheHint = args[0] as ConstructionHint;
        cacheHint.Recycle();
        cacheHint.gameObject.SetActive(false);
        string key = args[1] as string;
        if (allConstructionHintPool.TryGetValue(key, out var allHint))
        {
            allHint.Enqueue(cacheHint);
            return;
        }

        // The first recycle for a name creates its queue.
        allHint = new Queue<ConstructionHint>();
        allHint.Enqueue(cacheHint);
        allConstructionHintPool[key] = allHint;
    }
}
