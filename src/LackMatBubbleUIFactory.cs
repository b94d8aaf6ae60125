/*
 * Pools the lack-of-material bubble UI in one queue. GetInstance reuses a queued bubble or loads a
 * new one under WorldUIManager, sets it shown or hidden from the bool argument and registers it
 * with WorldUIManager. RecycleInstance reparents the bubble back, hides it, unregisters it and
 * queues it.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;

/// <summary>
/// 缺少材料泡泡UI的工厂
/// </summary>
public class LackMatBubbleUIFactory : IFactory<LackMatBubbleUI>
{
    private Queue<LackMatBubbleUI> allLackMatBubbleUIs = new Queue<LackMatBubbleUI>(5);

    public LackMatBubbleUI GetInstance(params object[] args)
    {
        bool isShow = (bool)args[0];
        if (allLackMatBubbleUIs.Count > 0)
        {
            LackMatBubbleUI cacheUI = allLackMatBubbleUIs.Dequeue();
            cacheUI.gameObject.SetActive(isShow);
            Singleton<WorldUIManager>.Instance.AddWorldUI(cacheUI.gameObject);
            return cacheUI;
        }
        else
        {
            //新载入一个UI
            GameObject go = SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("LackMatBubbleUI", "Prefabs/UIPart", Singleton<WorldUIManager>.Instance.transform, true);
            LackMatBubbleUI newUI = go.GetComponent<LackMatBubbleUI>();
            // Init runs only for newly loaded bubbles, not for reused ones.
            newUI.Init();
            newUI.gameObject.SetActive(isShow);
            Singleton<WorldUIManager>.Instance.AddWorldUI( go);
            return newUI;
        }
    }

    public void RecycleInstance(params object[] args)
    {
        LackMatBubbleUI lackMatBubble = args[0] as LackMatBubbleUI;
        // Reparenting to WorldUIManager undoes any parent a caller gave the bubble while it was in
        // use.
        lackMatBubble.transform.SetParent(Singleton<WorldUIManager>.Instance.transform);
        lackMatBubble.gameObject.SetActive(false);
        Singleton<WorldUIManager>.Instance.RemoveWorldUI(lackMatBubble.gameObject);
        allLackMatBubbleUIs.Enqueue(lackMatBubble);
    }
}
