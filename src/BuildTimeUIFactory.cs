using System.Collections.Generic;
using UnityEngine;
using Framework;

/// <summary>
/// 建造倒计时UI工厂
/// </summary>
public class BuildTimeUIFactory : IFactory<BuildTimeUI>
{
    private Queue<BuildTimeUI> allBuildTimeUIPool = new Queue<BuildTimeUI>();

    public BuildTimeUI GetInstance(params object[] args)
    {
        //for idx 0 为父transform（仅新实例化时使用）
        Transform parent = args[0] as Transform;
        BuildTimeUI buildTimeUI;
        if (allBuildTimeUIPool.Count > 0)
        {
            buildTimeUI = allBuildTimeUIPool.Dequeue();
            buildTimeUI.gameObject.SetActive(true);
        }
        else
        {
            buildTimeUI = SingletonDontDestroy<ResourceManager>.Instance.LoadPrefabInstance("BuildTimeUI", "Prefabs/WorldUI", parent, true)
                .GetComponent<BuildTimeUI>();
            // Init runs once, on first load; reused timers keep their lookups.
            buildTimeUI.Init();
        }
        // Registered on every hand-out; RecycleInstance removes it again.
        Singleton<WorldUIManager>.Instance.AddWorldUI(buildTimeUI.gameObject);
        return buildTimeUI;
    }

    public void RecycleInstance(params object[] args)
    {
        //for idx 0 为倒计时UI
        BuildTimeUI buildTimeUI = args[0] as BuildTimeUI;
        buildTimeUI.gameObject.SetActive(false);
        Singleton<WorldUIManager>.Instance.RemoveWorldUI(buildTimeUI.gameObject);
        allBuildTimeUIPool.Enqueue(buildTimeUI);
    }
}
