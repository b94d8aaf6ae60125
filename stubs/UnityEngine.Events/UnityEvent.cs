// Stand-in for UnityEngine.Events' UnityAction and UnityEvent (the Unity engine is not available here); see README.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners are added at run time and are not serialized, so an Instantiate copy starts with none (as in Unity).
    // Invoke runs a snapshot: listeners added or removed during an Invoke count from the next one.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        private List<UnityAction> m_Calls;

        public void AddListener(UnityAction call)
        {
            (m_Calls ??= new List<UnityAction>()).Add(call);
        }

        public void Invoke()
        {
            if (m_Calls == null)
                return;
            foreach (UnityAction call in m_Calls.ToArray())
                call();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0>
    {
        [NonSerialized]
        private List<UnityAction<T0>> m_Calls;

        public void AddListener(UnityAction<T0> call)
        {
            (m_Calls ??= new List<UnityAction<T0>>()).Add(call);
        }

        public void Invoke(T0 arg0)
        {
            if (m_Calls == null)
                return;
            foreach (UnityAction<T0> call in m_Calls.ToArray())
                call(arg0);
        }
    }
}
