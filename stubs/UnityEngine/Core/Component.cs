// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (the Unity engine is not available here);
// see README. The engine loop (Engine.cs) sends the messages; coroutines run in Engine as well.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject.m_Transform; }
        }

        internal override string GetName()
        {
            return m_GameObject.name;
        }

        internal override void SetName(string value)
        {
            m_GameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awakened;
        // OnEnable has run and OnDisable has not run since: the behaviour gets Update.
        internal bool m_Live;
        internal bool m_Started;
        internal bool m_StartQueued;
        internal Engine.MessageSet m_Messages;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    Engine.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> m_Coroutines;

        // Runs the routine at once up to its first yield; it stops when this object is deactivated or destroyed.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
            {
                Engine.StopCoroutine(routine);
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            if (m_Coroutines != null)
            {
                foreach (var co in m_Coroutines.ToArray())
                {
                    if (co.m_Routine == routine)
                    {
                        Engine.StopCoroutine(co);
                    }
                }
            }
        }

        public void StopAllCoroutines()
        {
            if (m_Coroutines != null)
            {
                foreach (var co in m_Coroutines.ToArray())
                {
                    Engine.StopCoroutine(co);
                }
            }
        }
    }
}
