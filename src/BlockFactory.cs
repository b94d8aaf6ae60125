using System.Collections.Generic;
using UnityEngine;
using Framework;

/// <summary>
/// 地块工厂
/// </summary>
public class BlockFactory : IFactory<BlockCtrl>
{
    /// <summary>
    /// All blocks come from one prefab, so one queue holds them.
    /// </summary>
    private Queue<BlockCtrl> allBlockPool = new Queue<BlockCtrl>();

    public BlockCtrl GetInstance(params object[] args)
    {
        //for idx 0 为父transform
        Transform parent = args[0] as Transform;
        if (allBlockPool.Count > 0)
        {
            BlockCtrl cacheBlock = allBlockPool.Dequeue();
            cacheBlock.gameObject.SetActive(true);
            return cacheBlock;
        }

        return SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("Block", "Prefabs/Block", parent, true)
            .GetComponent<BlockCtrl>();
    }

    public void RecycleInstance(params object[] args)
    {
        //for idx 0 为地块
        BlockCtrl block = args[0] as BlockCtrl;
        block.gameObject.SetActive(false);
        allBlockPool.Enqueue(block);
    }
}
