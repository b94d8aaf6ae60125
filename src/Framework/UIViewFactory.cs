/*
 * Keeps at most one UIView per prefab name. GetInstance builds a view only on the first request
 * for a name and calls its Init once; later requests return the pooled view and ignore the root
 * passed in.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Framework
{
    public class UIViewFactory : IFactory<UIView>
    {
        private Dictionary<string, UIView> allUIViewInstancePool = new Dictionary<string, UIView>();

        public UIView GetInstance(params object[] args)
        {
            // args must hold the prefab name and then the parent transform; other shapes throw on
            // the casts or the index.
            string prefabName = (string)args[0];
            Transform root = (Transform)args[1];

            if (!allUIViewInstancePool.TryGetValue(prefabName, out UIView view))
            {
                view = FactoryManager.InstantiateInstance(SingletonDontDestroy<ResourceManager>.Instance.LoadUIPrefabAsset(prefabName, true), root).GetComponent<UIView>();
                view.Init();
                allUIViewInstancePool[prefabName] = view;
            }

            return view;
        }

        public void RecycleInstance(params object[] args)
        {
            string prefabName = (string)args[0];
            UIView recycleView = (UIView)args[1];

            // Overwrites the pooled entry for the name, so a different view passed here replaces
            // the one GetInstance will return.
            allUIViewInstancePool[prefabName] = recycleView;
        }

        public bool TryGetView(string uiviewName, out UIView view)
        {
            // Looks only in the pool: it returns false for a name never requested and loads
            // nothing.
            if (allUIViewInstancePool.TryGetValue(uiviewName, out view))
            {
                return true;
            }

            return false;
        }
    }
}
