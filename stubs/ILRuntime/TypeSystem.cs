// Stand-in for ILRuntime's ILTypeInstance, ILType and IMethod (ILRuntime is not available here); see AppDomain.cs.
using System;
using System.Reflection;
using ILRuntime.CLR.TypeSystem;

namespace ILRuntime.Runtime.Intepreter
{
    public class ILTypeInstance
    {
        internal readonly object instance;

        internal ILTypeInstance(ILType type, object instance)
        {
            Type = type;
            this.instance = instance;
        }

        public ILType Type { get; }
    }
}

namespace ILRuntime.CLR.TypeSystem
{
    public class ILType
    {
        const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        internal readonly Type type;

        internal ILType(Type type)
        {
            this.type = type;
        }

        // The first method of that name, or null.
        public ILRuntime.CLR.Method.IMethod GetMethod(string name)
        {
            return GetMethod(name, -1);
        }

        // The first method of that name taking paramCount parameters (any number when -1), or null.
        public ILRuntime.CLR.Method.IMethod GetMethod(string name, int paramCount)
        {
            foreach (MethodInfo method in type.GetMethods(AnyMethod))
            {
                if (method.Name == name && (paramCount < 0 || method.GetParameters().Length == paramCount))
                {
                    return new ILRuntime.CLR.Method.ILMethod(method);
                }
            }
            return null;
        }
    }
}

namespace ILRuntime.CLR.Method
{
    public interface IMethod { }

    public class ILMethod : IMethod
    {
        internal readonly MethodInfo info;

        internal ILMethod(MethodInfo info)
        {
            this.info = info;
        }
    }
}
