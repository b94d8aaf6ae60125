// Stand-in for the copy Unity's Object.Instantiate makes (the Unity engine is not available here); see README.
// Copied: the hierarchy with every component; names, active state, layer, tag, local position/rotation/scale,
// Behaviour.enabled; and every field Unity would serialize (public or [SerializeField]; not static, readonly,
// [NonSerialized] or a delegate), of any type, Dictionary fields included (Odin serialises them).
// UnityEngine.Object references into the copied hierarchy point to the copy, others are shared; arrays, List<>,
// Dictionary<,> and [Serializable] class values are copied deeply; other class values are left as the new
// instance's constructor made them, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var seen = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, null, seen);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, seen);
                }
            }
            clone.name = source.name + "(Clone)";
            var t = clone.m_Transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null)
            {
                t.m_LocalPosition = source.m_Transform.position;
                t.m_LocalRotation = source.m_Transform.rotation;
            }
            if (parent == null || parent.m_GameObject.m_InScene)
            {
                Engine.AddToScene(clone);
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false) { layer = source.layer, tag = source.tag };
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            foreach (var c in source.m_Components)
            {
                if (c is Transform t)
                {
                    var ct = t is RectTransform ? go.ReplaceTransform() : go.m_Transform;
                    ct.m_LocalPosition = t.m_LocalPosition;
                    ct.m_LocalRotation = t.m_LocalRotation;
                    ct.m_LocalScale = t.m_LocalScale;
                    map[t] = ct;
                }
                else if (!c.m_Destroyed)
                {
                    var copy = go.NewComponent(c.GetType());
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).m_Enabled = b.m_Enabled;
                    }
                    map[c] = copy;
                }
            }
            foreach (var child in source.m_Transform.m_Children)
            {
                var childCopy = CloneTree(child.m_GameObject, map);
                childCopy.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map, Dictionary<object, object> seen)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                var value = CopyValue(field.GetValue(source), map, seen);
                if (value != Skip)
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map, Dictionary<object, object> seen)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            var type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            // The seen map keeps one copy per source instance, so shared references and cycles
            // survive the copy. Unity writes each plain [Serializable] class value inline, so two
            // fields that share one instance get separate copies in the clone, and nesting stops
            // at Unity's serialization depth limit.
            if (seen.TryGetValue(value, out var done))
            {
                return done;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                seen[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Unskip(CopyValue(array.GetValue(i), map, seen)), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                seen[value] = list;
                foreach (var item in (IList)value)
                {
                    list.Add(Unskip(CopyValue(item, map, seen)));
                }
                return list;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var dictionary = (IDictionary)Activator.CreateInstance(type);
                seen[value] = dictionary;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    dictionary[CopyValue(entry.Key, map, seen)] = Unskip(CopyValue(entry.Value, map, seen));
                }
                return dictionary;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false) || value is Delegate || (type.Namespace ?? "").StartsWith("System"))
            {
                return Skip;
            }
            // The copy is built from the value's runtime type, so a derived instance stays
            // derived. Unity, without [SerializeReference], rebuilds such a field as the field's
            // declared type.
            var instance = NewInstance(type);
            seen[value] = instance;
            CopyFields(value, instance, map, seen);
            return instance;
        }

        private static object Unskip(object value)
        {
            return value == Skip ? null : value;
        }

        internal static object NewInstance(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        // Unity's serializer never leaves a serialized field of a [Serializable] class, a List<> or an array null.
        internal static void FillSerializableFields(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                var type = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(type) || type == typeof(string))
                {
                    continue;
                }
                if (type.IsArray)
                {
                    f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if ((type.Assembly == typeof(Object).Assembly && type.IsDefined(typeof(SerializableAttribute), false)
                          || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                         && type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(target, Activator.CreateInstance(type));
                }
            }
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            if (!s_Fields.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = list.ToArray();
                s_Fields.Add(type, fields);
            }
            return fields;
        }
    }
}
