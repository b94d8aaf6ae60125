// Stand-in for UnityEngine's Resources, ResourceRequest and Resources-folder loading (the Unity engine is not
// available here); see README. Files under Application.dataPath/Resources (the project's Assets/Resources, where
// the tools write), else under Resources.RootPath (src/Resources is copied there by the build):
//   TextAsset          <path>.json / .txt / .bytes / .xml (read fresh each time); missing -> null
//   GameObject         <path>.prefab, a prefab description (PrefabLoader.cs); a Component type gives that
//                      component of the prefab's root. Cached per path; no file -> an empty GameObject named
//                      after the last path segment (cached too)
//   ScriptableObject   <path>.asset, a JSON object of field values (+ optional "type"); cached; missing -> null
//   anything else      (Sprite, Texture2D, AudioClip, Material, Font, Mesh, SpriteAtlas...) a blank placeholder
//                      of the asked type named after the last path segment, cached per path and type
//   untyped Load       .prefab, .asset, then the text files; nothing -> null
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes", ".xml" };
        private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, ScriptableObject> s_ScriptableObjects = new Dictionary<string, ScriptableObject>();
        private static readonly Dictionary<(string, Type), Object> s_Placeholders = new Dictionary<(string, Type), Object>();

        public static string RootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var type = systemTypeInstance;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = LoadPrefab(path);
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            if (typeof(TextAsset).IsAssignableFrom(type))
            {
                return LoadText(path);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = LoadScriptableObject(path, type);
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            if (type == typeof(Object))
            {
                if (s_Prefabs.ContainsKey(path) || File.Exists(Find(path, ".prefab")))
                {
                    return LoadPrefab(path);
                }
                return LoadScriptableObject(path, typeof(ScriptableObject)) ?? (Object)LoadText(path);
            }
            if (!s_Placeholders.TryGetValue((path, type), out var placeholder))
            {
                placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = Path.GetFileName(path);
                s_Placeholders.Add((path, type), placeholder);
            }
            return placeholder;
        }

        // Loads at once; the request is done from the next frame, like an asynchronous load.
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest(Load<T>(path));
        }

        internal static void ClearCache()
        {
            s_Prefabs.Clear();
            s_ScriptableObjects.Clear();
            s_Placeholders.Clear();
        }

        // In Unity both are Resources folders of the project: its Assets/Resources is looked in first.
        private static string Find(string path, string extension)
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + extension);
            return File.Exists(file) ? file : Path.Combine(RootPath, path + extension);
        }

        private static GameObject LoadPrefab(string path)
        {
            if (!s_Prefabs.TryGetValue(path, out var prefab))
            {
                string file = Find(path, ".prefab");
                if (File.Exists(file))
                {
                    prefab = PrefabLoader.LoadPrefab(path, file, s_Prefabs);
                }
                else
                {
                    prefab = new GameObject(Path.GetFileName(path), false);
                    s_Prefabs.Add(path, prefab);
                }
            }
            return prefab;
        }

        private static ScriptableObject LoadScriptableObject(string path, Type type)
        {
            if (!s_ScriptableObjects.TryGetValue(path, out var asset))
            {
                string file = Find(path, ".asset");
                if (File.Exists(file))
                {
                    asset = PrefabLoader.LoadScriptableObject(path, file, type, s_ScriptableObjects);
                }
            }
            return asset;
        }

        private static TextAsset LoadText(string path)
        {
            foreach (string extension in s_TextExtensions)
            {
                string file = Find(path, extension);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        private readonly Object m_Asset;

        internal ResourceRequest(Object asset)
        {
            m_Asset = asset;
        }

        public Object asset
        {
            get { return m_Asset; }
        }
    }
}
