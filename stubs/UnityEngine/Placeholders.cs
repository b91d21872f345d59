// Stand-in part of the Unity engine: blank objects and assets for the fields a scene or prefab file would have wired.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Placeholders
    {
        internal static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns.StartsWith("UnityEngine") || ns.StartsWith("TMPro") || ns.StartsWith("Spine");
        }

        /// <summary>Public and [SerializeField] instance fields of the game's own classes in the type's chain.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && !IsEngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly)
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>Fills the null serialized fields of the game components on the object with blank placeholders.</summary>
        internal static void Fill(GameObject go)
        {
            List<Type> chain = new List<Type>();
            foreach (Component c in go.components)
            {
                chain.Add(c.GetType());
            }
            Fill(go, chain);
        }

        private static void Fill(GameObject go, List<Type> chain)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (IsEngineType(c.GetType()))
                {
                    continue;
                }
                foreach (FieldInfo f in SerializedFields(c.GetType()))
                {
                    if (f.GetValue(c) == null)
                    {
                        object value = Make(go, f.Name, f.FieldType, chain);
                        if (value != null)
                        {
                            f.SetValue(c, value);
                        }
                    }
                }
            }
        }

        private static object Make(GameObject go, string name, Type type, List<Type> chain)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                return Activator.CreateInstance(type);
            }
            // Unlike Unity, which leaves an unassigned GameObject, component or asset reference
            // null, this gives it a new blank object. A GameObject or component goes on a new
            // child under the object's first child, or under a new "Root" child if there is none,
            // and that component's own fields are filled in turn. An asset is made bare and named
            // after the field.
            if (type == typeof(GameObject))
            {
                return NewChild(go, name);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // Every object has its own RectTransform, so a Transform field is never a repeat.
                if (chain.Contains(type) && !typeof(Transform).IsAssignableFrom(type))
                {
                    return null;
                }
                GameObject child = NewChild(go, name);
                Component c = child.AddComponent(type);
                chain.Add(type);
                Fill(child, chain);
                chain.RemoveAt(chain.Count - 1);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Asset(type, name);
            }
            bool serializable = type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System");
            if (type.IsClass && (serializable || IsEngineType(type)) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>A blank asset (Sprite, AudioClip, Material, ...) of that type.</summary>
        internal static Object Asset(Type type, string name)
        {
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
            }
            else if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            else
            {
                asset = (Object)RuntimeHelpers.GetUninitializedObject(type);
            }
            asset.name = name;
            return asset;
        }

        private static GameObject NewChild(GameObject go, string name)
        {
            Transform t = go.transform;
            Transform content = t.childCount > 0 ? t.GetChild(0) : NewObject("Root", t, go.asset).transform;
            return NewObject(name, content, go.asset);
        }

        private static GameObject NewObject(string name, Transform parent, bool asset)
        {
            GameObject go = new GameObject(name) { built = true, asset = asset };
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
