// Stand-in for Unity's prefab and asset import (the Unity engine is not available here); see README.
// Reads the prefab descriptions (<path>.prefab) and ScriptableObject assets (<path>.asset) under Resources.RootPath.
//
// Prefab description (JSON; // comments allowed). Every key is optional:
// { "name": "LoadingUI",                 // default: the file name for the root, "GameObject" for children
//   "active": true, "layer": "UI",       // layer by name (LayerMask.NameToLayer) or number; default 0
//   "tag": "Untagged",
//   "position": [x,y,z], "rotation": [x,y,z], "scale": [x,y,z],   // local; rotation as Euler angles
//   "components": [
//     { "type": "RectTransform", "fields": { "sizeDelta": {"x":100,"y":50} } },   // replaces the Transform
//     { "type": "LoadingUI", "enabled": true, "fields": {
//         "Speed": 2.5, "Names": ["a","b"], "Mode": "Fast",       // enums by name or number
//         "Target": {"ref": "Panel/Icon"},           // object in this prefab by path from its root ("" = root):
//                                                    // a GameObject, or the component of the field's type there
//         "Other": {"prefab": "Prefabs/UIPart/X"},   // another prefab (GameObject, or a component on its root)
//         "Icon": {"asset": "Sprites/ProductIcon/I001"},   // Resources.Load of the field's type
//         "Map": {"dict": [[1, {"ref": "A"}], [2, {"ref": "B"}]]},   // Dictionary fields
//         "Points": [{"ref": "P1"}, {"ref": "P2"}],  // reference forms work inside arrays, lists and dicts too
//         "Data": {"Count": 3, "Item": {"ref": "Panel"}} } } ],     // plain class/struct values, field by field
//   "children": [ { "name": "Panel", ... the same shape ... } ] }
// Component types: a simple name (looked up in the Game assembly, the project's own types first, then the
// UnityEngine.* namespaces) or a full name. Components listed in a [RequireComponent] that the description lacks
// are added. Fields are set by name at any access level (base classes included); when no field has the name, a
// settable property of that name is used. Values: JSON numbers, strings, bools, arrays and objects converted to
// the field's type with Newtonsoft.Json (Vector2/3, Color... as {"x":..,"y":..}); UnityEngine.Object fields take
// only the reference forms above. An unknown type, field, layer or path throws, naming the prefab.
//
// ScriptableObject asset (<path>.asset): { "type": "Debugger", "FieldA": 1, ... } - "type" (optional, the asked
// type by default) then field values as above; {"ref"} is not available there.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal sealed class PrefabLoader
    {
        private const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static Type[] s_GameTypes;
        private static readonly Dictionary<(string, Type), Type> s_ResolvedTypes = new Dictionary<(string, Type), Type>();

        private readonly string m_Path;
        private GameObject m_Root;
        private readonly List<(object, JObject)> m_Fields = new List<(object, JObject)>();

        private PrefabLoader(string path)
        {
            m_Path = path;
        }

        internal static GameObject LoadPrefab(string path, string file, Dictionary<string, GameObject> cache)
        {
            var loader = new PrefabLoader(path);
            var root = loader.Build(loader.Parse(file), null);
            // Cached before the fields are set, so a prefab may refer to itself.
            cache.Add(path, root);
            try
            {
                foreach (var (target, fields) in loader.m_Fields)
                {
                    loader.SetFields(target, fields);
                }
            }
            catch
            {
                cache.Remove(path);
                throw;
            }
            return root;
        }

        internal static ScriptableObject LoadScriptableObject(string path, string file, Type type, Dictionary<string, ScriptableObject> cache)
        {
            var loader = new PrefabLoader(path);
            var json = loader.Parse(file);
            if (json["type"] != null)
            {
                type = loader.ResolveType((string)json["type"], typeof(ScriptableObject));
                json.Remove("type");
            }
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileName(path);
            cache.Add(path, asset);
            loader.SetFields(asset, json);
            return asset;
        }

        private JObject Parse(string file)
        {
            try
            {
                return JObject.Parse(File.ReadAllText(file));
            }
            catch (Exception e) when (!(e is IOException))
            {
                throw Error("invalid JSON: " + e.Message);
            }
        }

        private Exception Error(string message)
        {
            return new InvalidDataException("Resources '" + m_Path + "': " + message);
        }

        private GameObject Build(JObject node, Transform parent)
        {
            var go = new GameObject((string)node["name"] ?? (parent == null ? Path.GetFileName(m_Path) : "GameObject"), false);
            if (parent == null)
            {
                m_Root = go;
            }
            else
            {
                go.m_Transform.m_Parent = parent;
                parent.m_Children.Add(go.m_Transform);
            }
            go.m_ActiveSelf = (bool?)node["active"] ?? true;
            go.tag = (string)node["tag"] ?? "Untagged";
            var layer = node["layer"];
            if (layer != null)
            {
                go.layer = layer.Type == JTokenType.String ? LayerMask.NameToLayer((string)layer) : (int)layer;
                if (go.layer < 0)
                {
                    throw Error("unknown layer '" + layer + "'");
                }
            }
            var added = new List<Type>();
            foreach (JObject entry in (JArray)node["components"] ?? new JArray())
            {
                string typeName = (string)entry["type"];
                var type = ResolveType(typeName, typeof(Component));
                Component component;
                if (typeof(Transform).IsAssignableFrom(type))
                {
                    component = typeof(RectTransform).IsAssignableFrom(type) ? go.ReplaceTransform() : go.m_Transform;
                }
                else
                {
                    component = go.NewComponent(type);
                    added.Add(type);
                }
                if (entry["enabled"] != null && component is Behaviour behaviour)
                {
                    behaviour.m_Enabled = (bool)entry["enabled"];
                }
                if (entry["fields"] is JObject fields)
                {
                    m_Fields.Add((component, fields));
                }
            }
            foreach (var type in added)
            {
                go.AddRequiredComponents(type);
            }
            var t = go.m_Transform;
            t.m_LocalPosition = Vector((JArray)node["position"], t.m_LocalPosition);
            t.m_LocalRotation = node["rotation"] != null ? Quaternion.Euler(Vector((JArray)node["rotation"], Vector3.zero)) : t.m_LocalRotation;
            t.m_LocalScale = Vector((JArray)node["scale"], t.m_LocalScale);
            foreach (JObject child in (JArray)node["children"] ?? new JArray())
            {
                Build(child, t);
            }
            return go;
        }

        private static Vector3 Vector(JArray values, Vector3 otherwise)
        {
            return values == null ? otherwise : new Vector3((float)values[0], (float)values[1], (float)values[2]);
        }

        private void SetFields(object target, JObject fields)
        {
            var type = target.GetType();
            foreach (var property in fields.Properties())
            {
                FieldInfo field = null;
                PropertyInfo setter = null;
                for (var t = type; t != null && field == null; t = t.BaseType)
                {
                    field = t.GetField(property.Name, AnyMember);
                }
                for (var t = type; t != null && field == null && setter == null; t = t.BaseType)
                {
                    var p = t.GetProperty(property.Name, AnyMember);
                    setter = p != null && p.SetMethod != null ? p : null;
                }
                if (field == null && setter == null)
                {
                    throw Error(type.Name + " has no field or settable property '" + property.Name + "'");
                }
                var value = Convert(property.Value, field != null ? field.FieldType : setter.PropertyType, type.Name + "." + property.Name);
                if (field != null)
                {
                    field.SetValue(target, value);
                }
                else
                {
                    setter.SetValue(target, value);
                }
            }
        }

        private object Convert(JToken token, Type type, string what)
        {
            if (token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (token is JObject reference && reference.Count == 1)
            {
                var form = reference.Properties().GetEnumerator();
                form.MoveNext();
                switch (form.Current.Name)
                {
                    case "ref": return Ref((string)form.Current.Value, type, what);
                    case "prefab": return Resources.Load((string)form.Current.Value, type == typeof(Object) ? typeof(GameObject) : type);
                    case "asset": return Resources.Load((string)form.Current.Value, type);
                    case "dict": return Dictionary((JArray)form.Current.Value, type, what);
                }
            }
            if (type.IsArray)
            {
                var items = (JArray)token;
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Convert(items[i], type.GetElementType(), what), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (JArray)token)
                {
                    list.Add(Convert(item, type.GetGenericArguments()[0], what));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw Error(what + ": a " + type.Name + " takes {\"ref\"}, {\"prefab\"} or {\"asset\"}");
            }
            if (token is JObject values && !type.IsPrimitive && !type.IsEnum && type != typeof(string) && type != typeof(object)
                && !(type.Namespace ?? "").StartsWith("UnityEngine"))
            {
                var instance = Cloner.NewInstance(type);
                SetFields(instance, values);
                return instance;
            }
            return token.ToObject(type);
        }

        private object Ref(string path, Type type, string what)
        {
            if (m_Root == null)
            {
                throw Error(what + ": {\"ref\"} is only for prefabs");
            }
            var t = path.Length == 0 ? m_Root.m_Transform : m_Root.m_Transform.Find(path);
            if (t == null)
            {
                throw Error(what + ": no object at '" + path + "'");
            }
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                return t.gameObject;
            }
            var component = t.gameObject.GetComponent(type);
            if (component == null)
            {
                throw Error(what + ": no " + type.Name + " at '" + path + "'");
            }
            return component;
        }

        private object Dictionary(JArray entries, Type type, string what)
        {
            var arguments = type.GetGenericArguments();
            var dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(arguments));
            foreach (JArray entry in entries)
            {
                dictionary[Convert(entry[0], arguments[0], what)] = Convert(entry[1], arguments[1], what);
            }
            return dictionary;
        }

        // A full name, else a simple name: the project's types first, then UnityEngine.*.
        private Type ResolveType(string name, Type baseType)
        {
            if (s_ResolvedTypes.TryGetValue((name, baseType), out var found))
            {
                return found;
            }
            var assembly = typeof(Object).Assembly;
            found = assembly.GetType(name);
            if (found == null || !baseType.IsAssignableFrom(found))
            {
                found = null;
                Type engineType = null;
                foreach (var type in s_GameTypes ??= assembly.GetTypes())
                {
                    if (type.Name != name || !baseType.IsAssignableFrom(type) || type.IsAbstract)
                    {
                        continue;
                    }
                    if ((type.Namespace ?? "").StartsWith("UnityEngine"))
                    {
                        engineType ??= type;
                    }
                    else if (found != null)
                    {
                        throw Error("type name '" + name + "' is ambiguous (" + found.FullName + ", " + type.FullName + "); use the full name");
                    }
                    else
                    {
                        found = type;
                    }
                }
                found ??= engineType;
            }
            if (found == null)
            {
                throw Error("unknown " + baseType.Name + " type '" + name + "'");
            }
            s_ResolvedTypes.Add((name, baseType), found);
            return found;
        }
    }
}
