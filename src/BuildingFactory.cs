/*
 * Pools building controllers by building code. GetInstance reuses a deactivated instance from that
 * code's queue, or else loads the prefab of that name from Prefabs/Building. RecycleInstance
 * deactivates a building and queues it under the given code. Both calls must use the same code,
 * since the queue key is the only link between a recycled object and its prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;

/// <summary>
/// 建筑工厂
/// </summary>
public class BuildingFactory : IFactory<BaseBuildingCtrl>
{
    /// <summary>
    /// Buildings are pooled per building code, the name of their prefab.
    /// </summary>
    private Dictionary<string, Queue<BaseBuildingCtrl>> allBuildingPool = new Dictionary<string, Queue<BaseBuildingCtrl>>();

    public BaseBuildingCtrl GetInstance(params object[] args)
    {
        //for idx 0 为建筑code
        //for idx 1 为父transform（仅新实例化时使用）
        string code = args[0] as string;
        Transform parent = args[1] as Transform;
        // A reused building keeps the parent it already has; the parent argument only affects
        // fresh instances.
        if (allBuildingPool.TryGetValue(code, out var pool) && pool.Count > 0)
        {
            BaseBuildingCtrl cacheBuilding = pool.Dequeue();
            cacheBuilding.gameObject.SetActive(true);
            return cacheBuilding;
        }

        return SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance(code, "Prefabs/Building", parent, true)
            .GetComponent<BaseBuildingCtrl>();
    }

    public void RecycleInstance(params object[] args)
    {
        //for idx 0 为建筑
        //for idx 1 为建筑code，须与GetInstance时一致
        BaseBuildingCtrl building = args[0] as BaseBuildingCtrl;
        string code = args[1] as string;
        building.gameObject.SetActive(false);
        if (allBuildingPool.TryGetValue(code, out var pool))
        {
            pool.Enqueue(building);
            return;
        }

        // The first recycle for a code creates that code's queue.
        pool = new Queue<BaseBuildingCtrl>();
        pool.Enqueue(building);
        allBuildingPool.Add(code, pool);
    }
}
