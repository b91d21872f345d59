using UnityEngine;

namespace BAT
{
    /// <summary>
    /// One live instance per type. Instance is looked up in the scene on first use, so it also finds
    /// objects whose Awake has not run yet (Unity does not order Awake between objects).
    /// Persistence across scenes is left to the DontDestroyOnLoad component.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
