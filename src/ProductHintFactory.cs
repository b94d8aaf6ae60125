/*
 * Pools product hint UIs in one shared queue. Each hint handed out is active and registered with
 * WorldUIManager, and each recycled one is hidden, unregistered and queued.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;

/// <summary>
/// 产物提示工厂
/// 适用于矿车提示泡泡、宠物产物泡泡、买货箱提示泡泡、礼物箱泡泡
/// </summary>
public class ProductHintFactory:IFactory<ProductHintUI>
{
    private Queue<ProductHintUI> allProductHintPool=new Queue<ProductHintUI>();
    
    
    public ProductHintUI GetInstance(params object[] args)
    {
        //从缓存池中获取
        if (allProductHintPool.Count > 0)
        {
            var hintUI= allProductHintPool.Dequeue();
            hintUI.gameObject.SetActive(true);
            Singleton<WorldUIManager>.Instance.AddWorldUI(hintUI.gameObject);
            return hintUI;
        }

        //缓存池中没有时，实例化
        var obj = SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("ProductHint", "Prefabs/UIPart", null, true);
        var hint = obj.GetComponent<ProductHintUI>();
        Singleton<WorldUIManager>.Instance.AddWorldUI(hint.gameObject);
        return hint;
    }

    public void RecycleInstance(params object[] args)
    {
        var hint=args[0] as ProductHintUI;
        hint.gameObject.SetActive(false);
        // Unregistering pairs with the AddWorldUI done in GetInstance.
        Singleton<WorldUIManager>.Instance.RemoveWorldUI(hint.gameObject);
        
        //回收
        allProductHintPool.Enqueue(hint);
    }
}
