// Stand-in for ILRuntime's AppDomain, CrossBindingAdaptor, CrossBindingAdaptorType and DelegateManager (ILRuntime is
// not available here); see README. Scripts are ordinary .NET assemblies, loaded from their bytes and run through
// reflection; the namespace keeps ILRuntime's spelling.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ILRuntime.CLR.Method;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.Runtime.Intepreter;

namespace ILRuntime.Runtime.Enviorment
{
    public class AppDomain
    {
        readonly List<Assembly> assemblies = new List<Assembly>();
        readonly List<CrossBindingAdaptor> adaptors = new List<CrossBindingAdaptor>();

        /// <summary>
        /// flags is ignored here, while ILRuntime uses it as the default JIT flags.
        /// </summary>
        public AppDomain(int flags) { }

        public DelegateManager DelegateManager { get; } = new DelegateManager();

        public void LoadAssembly(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            assemblies.Add(Assembly.Load(bytes.ToArray()));
        }

        public void RegisterCrossBindingAdaptor(CrossBindingAdaptor adaptor)
        {
            adaptors.Add(adaptor);
        }

        public object Invoke(string type, string method, object instance, params object[] p)
        {
            // An unknown type throws TypeLoadException here, from GetType, while ILRuntime's
            // Invoke returns null for a type it can't find.
            return Invoke(GetType(type).GetMethod(method, p == null ? 0 : p.Length), instance, p);
        }

        public object Invoke(IMethod method, object instance, params object[] p)
        {
            if (instance is CrossBindingAdaptorType adapted)
            {
                instance = adapted.ILInstance;
            }
            if (instance is ILTypeInstance script)
            {
                instance = script.instance;
            }
            return ((ILMethod)method).info.Invoke(instance, p);
        }

        // The script object, or the adaptor registered for its CLR base type made around it.
        public T Instantiate<T>(string type, object[] args)
        {
            ILType scriptType = GetType(type);
            var script = new ILTypeInstance(scriptType, Activator.CreateInstance(scriptType.type, args));
            if (typeof(T) == typeof(ILTypeInstance))
            {
                return (T)(object)script;
            }
            foreach (CrossBindingAdaptor adaptor in adaptors)
            {
                if (adaptor.BaseCLRType.IsAssignableFrom(scriptType.type))
                {
                    return (T)adaptor.CreateCLRInstance(this, script);
                }
            }
            return (T)script.instance;
        }

        /// <summary>
        /// Private and throwing here; ILRuntime's public GetType returns null when no loaded
        /// assembly has the type.
        /// </summary>
        ILType GetType(string name)
        {
            foreach (Assembly assembly in assemblies)
            {
                Type type = assembly.GetType(name);
                if (type != null)
                {
                    return new ILType(type);
                }
            }
            throw new TypeLoadException("No loaded script type " + name);
        }
    }

    public abstract class CrossBindingAdaptor
    {
        public abstract Type BaseCLRType { get; }

        public abstract Type AdaptorType { get; }

        public abstract object CreateCLRInstance(AppDomain appdomain, ILTypeInstance instance);
    }

    public interface CrossBindingAdaptorType
    {
        ILTypeInstance ILInstance { get; }
    }

    // Scripts here are real .NET code, so their delegates need no converting; the converters are only kept.
    public class DelegateManager
    {
        readonly Dictionary<Type, Func<Delegate, Delegate>> convertors = new Dictionary<Type, Func<Delegate, Delegate>>();

        public void RegisterDelegateConvertor<T>(Func<Delegate, Delegate> action)
        {
            convertors[typeof(T)] = action;
        }
    }
}
