/*
 * Registry of view objects keyed by ViewFlag, one view per flag, with typed lookup. A duplicate
 * registration, or removing a flag that is not present, logs an error and leaves the registry
 * unchanged. Looking up an unregistered flag returns null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Core
{
    public class View
    {
        public CALRENOFrame CalrenoFrame { get; }

        private Dictionary<ViewFlag, ViewBase> allRegistedViews = new Dictionary<ViewFlag, ViewBase>();

        public View(CALRENOFrame calrenoFrame)
        {
            CalrenoFrame = calrenoFrame;
        }

        public void RegistView(ViewBase viewBase)
        {
            if (allRegistedViews.ContainsKey(viewBase.ViewFlag))
            {
                Debug.LogError($" {viewBase.ViewFlag} ever registed!");
                return;
            }

            allRegistedViews[viewBase.ViewFlag] = viewBase;
        }

        public void UnregistView(ViewFlag viewFlag)
        {
            if (allRegistedViews.ContainsKey(viewFlag))
            {
                allRegistedViews.Remove(viewFlag);
                return;
            }

            Debug.LogError($"{viewFlag} not exist, can not unregist!");
        }

        public T GetView<T>(ViewFlag viewFlag) where T : ViewBase
        {
            ViewBase viewBase;
            if (allRegistedViews.TryGetValue(viewFlag, out viewBase))
            {
                // The cast throws InvalidCastException if the view registered under this flag is
                // not a T.
                return (T)viewBase;
            }

            return null;
        }
    }
}
