/*
 * Pools items per code. A queued item of that code is reactivated; otherwise a prefab named by the
 * code is loaded from Prefabs/Items with no parent. Recycled items are deactivated, moved under a
 * root object created in the constructor and queued under their code.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 物品工厂
/// </summary>
public class ItemFactory:Framework.IFactory<ItemBaseCtrl>
{
    private Transform itemRecycleRoot;
    private Dictionary<string, Queue<ItemBaseCtrl>> allItemCaches = new Dictionary<string, Queue<ItemBaseCtrl>>();

    public ItemFactory()
    {
        GameObject itemRecycleGo = new GameObject("Item");
        itemRecycleRoot = itemRecycleGo.transform;
        itemRecycleRoot.position=Vector3.zero;
    }
    
    public ItemBaseCtrl GetInstance(params object[] args)
    {
        string code = args[0] as string;
        // Pooled items are returned still parented to the recycle root.
        if (allItemCaches.TryGetValue(code, out var itemQueue)&&itemQueue.Count>0)
        {
            var cacheItem = itemQueue.Dequeue();
            cacheItem.gameObject.SetActive(true);
            return cacheItem;
        }
        var itemGo = Framework.SingletonDontDestroy<Framework.ResourceManager>.Instance.LoadPrefabInstance(code, "Prefabs/Items", null, true);
        return itemGo.GetComponent<ItemBaseCtrl>();
    }

    public void RecycleInstance(params object[] args)
    {
        string code = args[0] as string;
        ItemBaseCtrl item = args[1] as ItemBaseCtrl;
        item.gameObject.SetActive(false);
        item.transform.SetParent(itemRecycleRoot);
        // Scale is reset to one so a reused item does not keep the scale it had before it was
        // recycled.
        item.transform.localScale=Vector3.one;
        if (allItemCaches.TryGetValue(code, out var itemQueue))
        {
            itemQueue.Enqueue(item);
            return;
        }

        itemQueue=new Queue<ItemBaseCtrl>();
        itemQueue.Enqueue(item);
        allItemCaches.Add(code, itemQueue);
    }
}
