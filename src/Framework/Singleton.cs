/*
 * Generic scene singleton for MonoBehaviours. Instance finds the one T in the scene, or creates a
 * GameObject named after T when there is none. Awake destroys any later copy's whole GameObject so
 * only the first survives. Subclasses put setup in InitComponent, which runs from Awake for the
 * surviving instance only.
 */
using UnityEngine;

namespace Framework
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        // 创建一个名为Instance的公共属性
        public static T Instance
        {
            get
            {
                // 如果_instance没有被引用
                if (!_instance)
                {
                    // 在我们的Scene中寻找T类型的对象
                    _instance = FindObjectOfType(typeof(T)) as T;
                    // With more than one T present, the error is logged and whichever object
                    // FindObjectOfType returned is kept.
                    if (FindObjectsOfType<T>().Length > 1)
                    {
                        Debug.LogError(
                            "[Singleton] Something went really wrong  - there should never be more than 1 singleton! Reopening the scene might fix it.");
                        return _instance;
                    }
                    // 如果没有找到T的对象
                    if (!_instance)
                    {
                        // 新建一个GameObject
                        GameObject obj = new GameObject(typeof(T).ToString());
                        // 给GameObject命名为T的名称
                        _instance = obj.AddComponent(typeof(T)) as T;
                        obj.name = typeof(T).ToString();

                        obj.transform.position = Vector3.zero;
                    }

                    return _instance;
                }

                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if ((_instance != null) && (_instance != this as T))
            {
                Destroy(this.gameObject);
                return;
            }

            _instance = Instance;
            InitComponent();
        }

        protected virtual void InitComponent()
        {
        }
    }
}
