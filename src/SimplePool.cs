using System.Collections.Generic;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Keeps inactive copies of Prefab under this object and hands them out again.
    /// </summary>
    public class SimplePool<T> : MonoBehaviour where T : Component
    {
        public T Prefab;

        private readonly Stack<T> _free = new Stack<T>();

        protected virtual void Awake()
        {
            // The template itself is never shown.
            if (Prefab != null && Prefab.transform.IsChildOf(transform))
                Prefab.gameObject.SetActive(false);
        }

        /// <summary>
        /// An inactive instance; the caller activates it.
        /// </summary>
        public T GetObject()
        {
            while (_free.Count != 0)
            {
                var pooled = _free.Pop();
                if (pooled != null)
                    return pooled;
            }

            var created = Instantiate(Prefab, transform);
            created.gameObject.SetActive(false);
            return created;
        }

        public void ReturnToPool(T obj)
        {
            if (obj == null)
                return;
            obj.gameObject.SetActive(false);
            obj.transform.SetParent(transform, false);
            if (!_free.Contains(obj))
                _free.Push(obj);
        }
    }
}
