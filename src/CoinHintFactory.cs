/*
 * Pools coin hint popups in one queue. Every hint handed out, fresh or reused, is registered with
 * WorldUIManager, and it is unregistered when recycled, so only live hints are tracked there.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;

/// <summary>
/// 金币提示工厂
/// </summary>
public class CoinHintFactory : IFactory<CoinHintUI>
{
    /// <summary>
    /// Single queue, since all coin hints use one prefab.
    /// </summary>
    private Queue<CoinHintUI> allCoinHintPool = new Queue<CoinHintUI>();

    public CoinHintUI GetInstance(params object[] args)
    {
        //从缓存池中获取
        if (allCoinHintPool.Count > 0)
        {
            var hintUI = allCoinHintPool.Dequeue();
            hintUI.gameObject.SetActive(true);
            Singleton<WorldUIManager>.Instance.AddWorldUI(hintUI.gameObject);
            return hintUI;
        }

        //缓存池中没有时，实例化
        var obj = SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("CoinHint", "Prefabs/WorldUI", null, true);
        var hint = obj.GetComponent<CoinHintUI>();
        Singleton<WorldUIManager>.Instance.AddWorldUI(hint.gameObject);
        return hint;
    }

    public void RecycleInstance(params object[] args)
    {
        var hint = args[0] as CoinHintUI;
        // The hint is deactivated and removed from world UI before it is queued, so a pooled hint
        // is never shown or tracked while it waits.
        hint.gameObject.SetActive(false);
        Singleton<WorldUIManager>.Instance.RemoveWorldUI(hint.gameObject);

        //回收
        allCoinHintPool.Enqueue(hint);
    }
}
