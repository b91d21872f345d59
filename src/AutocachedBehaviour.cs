/*
 * Abstract base components that give subclasses lazily found, remembered references to one, two or
 * three other component types. Each getter looks up its component on first use, stores it in a
 * private field and returns the stored value afterwards. CacheInChildren, shared by all getters of
 * a class, decides whether the lookup covers only this game object or also its children.
 */
using UnityEngine;

namespace BAT
{
    public abstract class AutocachedBehaviour<T>: MonoBehaviour where T: Component
    {
        /// <summary>
        /// Read only at lookup time, so changing it after a getter has stored a component has no
        /// effect until that component is destroyed and the field reads as null again.
        /// </summary>
        public bool CacheInChildren;
        private T cached;

        public T Cached
        {
            get
            {
                // Unity's overloaded null check treats a destroyed component as null, so it is
                // looked up again; when nothing is found the field stays null and every access
                // repeats the search.
                if (cached != null)
                    return cached;

                // Passing true lets the child search include inactive objects, and the object
                // itself is checked before its children.
                cached = CacheInChildren ? GetComponentInChildren<T>(true) : GetComponent<T>();
                return cached;
            }
        }
    }

    public abstract class AutocachedBehaviour<T1, T2> : MonoBehaviour where T1 : Component where T2 : Component
    {
        public bool CacheInChildren;
        
        private T1 cached1;
        private T2 cached2;

        public T1 Cached1
        {
            get
            {
                if (cached1 != null)
                    return cached1;

                cached1 = CacheInChildren ? GetComponentInChildren<T1>(true) : GetComponent<T1>();
                return cached1;
            }
        }

        public T2 Cached2
        {
            get
            {
                if (cached2 != null)
                    return cached2;

                cached2 = CacheInChildren ? GetComponentInChildren<T2>(true) : GetComponent<T2>();
                return cached2;
            }
        }
    }

    public abstract class AutocachedBehaviour<T1, T2, T3> : MonoBehaviour where T1 : Component where T2 : Component where T3 : Component
    {
        public bool CacheInChildren;

        private T1 cached1;
        private T2 cached2;
        private T3 cached3;

        public T1 Cached1
        {
            get
            {
                if (cached1 != null)
                    return cached1;

                cached1 = CacheInChildren ? GetComponentInChildren<T1>(true) : GetComponent<T1>();
                return cached1;
            }
        }

        public T2 Cached2
        {
            get
            {
                if (cached2 != null)
                    return cached2;

                cached2 = CacheInChildren ? GetComponentInChildren<T2>(true) : GetComponent<T2>();
                return cached2;
            }
        }

        public T3 Cached3
        {
            get
            {
                if (cached3 != null)
                    return cached3;

                cached3 = CacheInChildren ? GetComponentInChildren<T3>(true) : GetComponent<T3>();
                return cached3;
            }
        }
    }
}
