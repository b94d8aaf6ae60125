// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (the Unity engine is not available here); see
// README. There is no Android device or JVM: every call does nothing and returns default, except that a Java
// object asked for comes back as another such do-nothing object, so chained calls go on.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return Result<ReturnType>();
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return Result<FieldType>();
        }

        static T Result<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
