/*
 * Scene singleton that also survives scene loads: Instance finds or creates the single T, and
 * Awake keeps the first instance, calls InitComponent on it and marks its GameObject
 * DontDestroyOnLoad. A copy placed in a newly loaded scene sees the existing instance in Awake and
 * destroys its own GameObject.
 */
using UnityEngine;

namespace Framework
{
    public abstract class SingletonDontDestroy<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_instance;

        public static T Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = (T) FindObjectOfType(typeof(T));

                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError(
                            "[Singleton] Something went really wrong  - there should never be more than 1 singleton! Reopening the scene might fix it.");
                        return m_instance;
                    }

                    if (m_instance == null)
                    {
                        m_instance = new GameObject(typeof(T).ToString()).AddComponent<T>();
                    }
                }

                return m_instance;
            }
        }

        protected virtual void Awake()
        {
            if ((m_instance != null) && (m_instance != this as T))
            {
                Destroy(this.gameObject);
                return;
            }

            m_instance = Instance;
            InitComponent();
            // Only the surviving instance is marked persistent, after InitComponent has run.
            DontDestroyOnLoad(this.gameObject);
        }

        protected virtual void InitComponent()
        {
        }
    }
}
