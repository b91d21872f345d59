// Stand-in for UnityEngine.Resources (Unity engine): data files under Assets/Resources, prefabs from registered recipes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Recipe> prefabs = new Dictionary<string, Recipe>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Stand-in only: the recipe of the prefab at that Resources path.</summary>
        public static void RegisterPrefab(string path, Recipe root) => prefabs[path] = root;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>
        /// A TextAsset from Assets/Resources/&lt;path&gt;.json|.txt|.bytes; a registered prefab (built once, inactive,
        /// outside any scene) or its component; other asset types as blank placeholders.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                TextAsset text = Cached(path, typeof(TextAsset), () => ReadFile(path));
                if (text != null || type == typeof(TextAsset))
                {
                    return text;
                }
            }
            bool component = typeof(Component).IsAssignableFrom(type);
            if (type == typeof(GameObject) || component || type == typeof(Object))
            {
                // A path with no registered prefab still builds a blank object, with the requested
                // component when that type is concrete; Unity's Resources.Load returns null when
                // nothing is at the path.
                if (!prefabs.TryGetValue(path, out Recipe recipe))
                {
                    if (type == typeof(Object))
                    {
                        return null;
                    }
                    recipe = new Recipe(Path.GetFileName(path), component && !type.IsAbstract ? new[] { type } : Type.EmptyTypes);
                }
                GameObject go = (GameObject)Cached(path, typeof(GameObject), () => recipe.Build(null, true));
                return component ? go.GetComponent(type) : go;
            }
            if (type.IsAbstract)
            {
                return null;
            }
            // Any other concrete asset type also gets a blank placeholder for any path, where
            // Unity returns null for a missing asset.
            return Cached(path, type, () => Placeholders.Asset(type, Path.GetFileName(path)));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        /// <summary>Completes on the next frame.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.step = () =>
            {
                request.m_Asset = Load(path, type);
                return true;
            };
            Engine.AddOperation(request);
            return request;
        }

        private static T Cached<T>(string path, Type type, Func<T> load) where T : Object
        {
            string key = type.FullName + ":" + path;
            if (!loaded.TryGetValue(key, out Object o) || o == null)
            {
                o = load();
                if (o != null)
                {
                    loaded[key] = o;
                }
            }
            return (T)o;
        }

        private static TextAsset ReadFile(string path)
        {
            foreach (string ext in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(Application.dataPath, "Resources", path + ext);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }

        internal static void Reset() => loaded.Clear();
    }
}
