// Stand-in for UnityEngine.GameObject (Unity engine): hierarchy node holding components, with active state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool m_Active = true;
        /// <summary>Built by the stand-in (recipe or placeholder): engine components are added on demand.</summary>
        internal bool built;
        /// <summary>Part of a prefab asset: outside any scene, never receives messages.</summary>
        internal bool asset;
        internal bool dontDestroyOnLoad;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            // Unity gives a new GameObject a plain Transform; here every object gets a
            // RectTransform as components[0], which transform casts back.
            Transform t = new RectTransform();
            t.m_GameObject = this;
            this.components.Add(t);
            Engine.Register(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in its tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => m_Active;

        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parent;
                return m_Active && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>Active in the hierarchy and part of the running game (not a prefab asset, not destroyed).</summary>
        internal bool Live => !asset && !m_Destroyed && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (m_Active == value)
            {
                return;
            }
            bool was = Live;
            m_Active = value;
            Engine.LiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return AddBlank(type);
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            Collect(this, false, false, result);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            Collect(this, true, includeInactive, result);
            return result.Count > 0 ? result[0] : (T)(object)AddBlank(typeof(T));
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            Collect(this, true, includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(this, true, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    foreach (Component c in t.gameObject.components)
                    {
                        if (c is T found)
                        {
                            return found;
                        }
                    }
                }
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    Collect(t.gameObject, false, true, result);
                }
            }
            return result.ToArray();
        }

        /// <summary>Finds an active object by name, or by path from a root ("Canvas/Menu/Play").</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.Objects())
            {
                if (go.asset || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                Transform t = go.transform;
                int i = parts.Length - 2;
                while (i >= 0 && t.parent != null && t.parent.name == parts[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!name.StartsWith("/") || t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        private static void Collect<T>(GameObject go, bool children, bool includeInactive, List<T> result)
        {
            if (children && !includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T t)
                {
                    result.Add(t);
                }
            }
            if (children)
            {
                foreach (Transform child in go.transform.children)
                {
                    Collect(child.gameObject, true, includeInactive, result);
                }
            }
        }

        /// <summary>On an object the stand-in built, an engine component asked for is there, as the scene had it.</summary>
        private Component AddBlank(Type type)
        {
            if (!built || m_Destroyed || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type) || !Placeholders.IsEngineType(type))
            {
                return null;
            }
            return AddComponent(type);
        }
    }
}
