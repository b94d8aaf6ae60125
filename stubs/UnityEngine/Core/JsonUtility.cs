// Stand-in for UnityEngine's JsonUtility (the Unity engine is not available here); see README.
// Newtonsoft.Json with Unity's rules: only fields (public, or non-public with [SerializeField]; not static,
// readonly or [NonSerialized]) whose type Unity serializes: primitives, enums, strings, UnityEngine structs,
// [Serializable] classes/structs, and arrays / List<> of those. No properties, no dictionaries. Missing keys keep
// the values the constructor gave; lists are replaced, not appended to. Like Unity, ToJson writes a null string
// as "", a null array/list as [] and a null [Serializable] object as one with its default values.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                // A bare array, list or primitive passed at the top level is written here as a
                // JSON array or value, while Unity supports only a plain class or struct at the
                // top level.
                JsonSerializer.Create(s_Settings).Serialize(writer, obj);
            }
            return text.ToString();
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type, s_Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }

        private sealed class UnityFieldResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                            && IsSerializable(f.FieldType))
                        {
                            members.Add(f);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                property.ValueProvider = new NoNullValueProvider(property.ValueProvider, ((FieldInfo)member).FieldType);
                return property;
            }

            private static bool IsSerializable(Type type)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                {
                    return true;
                }
                if (type.IsArray)
                {
                    return type.GetArrayRank() == 1 && !type.GetElementType().IsArray && IsSerializable(type.GetElementType());
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return IsSerializable(type.GetGenericArguments()[0]);
                }
                // Fields that hold UnityEngine.Object references are left out here, while Unity's
                // ToJson writes them as an object holding the referenced object's instanceID.
                if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract
                    || (type.Namespace ?? "").StartsWith("System"))
                {
                    return false;
                }
                return (type.IsValueType && (type.Namespace ?? "").StartsWith("UnityEngine"))
                    || type.IsDefined(typeof(SerializableAttribute), false);
            }
        }

        private sealed class NoNullValueProvider : IValueProvider
        {
            private readonly IValueProvider m_Inner;
            private readonly Type m_Type;

            public NoNullValueProvider(IValueProvider inner, Type type)
            {
                m_Inner = inner;
                m_Type = type;
            }

            public void SetValue(object target, object value)
            {
                m_Inner.SetValue(target, value);
            }

            public object GetValue(object target)
            {
                var value = m_Inner.GetValue(target);
                if (value != null)
                {
                    return value;
                }
                if (m_Type == typeof(string))
                {
                    return "";
                }
                if (m_Type.IsArray)
                {
                    return Array.CreateInstance(m_Type.GetElementType(), 0);
                }
                // A null [Serializable] field becomes a fresh instance at every level, with no
                // depth limit here, while Unity stops nested serialization at a depth of 10.
                return Cloner.NewInstance(m_Type);
            }
        }
    }
}
