/*
 * Keeps pools of reusable prefab instances in a static dictionary of queues keyed by string id.
 * The prefab list comes from a PoolObjects asset loaded from Resources. Init is a coroutine that
 * creates the Pool holder object and prewarms each ItemPool entry. Get dequeues a pooled instance
 * or instantiates a fresh one through Create, and Release parks an instance under the holder and
 * calls its OnReturnToPool. Init must run first so that poolTransform exists.
 */
using System.Collections;
using System.Collections.Generic;
using MelviZa.UnityExtention;
using UnityEngine;
 
namespace MelviZa {
    public class PoolObjects : ScriptableObject
    {
        private static  PoolObjects               instance;
        /// <summary>
        /// Static and shared by all callers. The queues hold MonoBehaviours, which Get casts to the
        /// requested type.
        /// </summary>
        private static readonly Dictionary<string, Queue<MonoBehaviour>> pool = new Dictionary<string, Queue<MonoBehaviour>>();
 
        public          ItemPool[]      objects;
        
        protected       static GameObject    poolGameObject;
        public          static Transform     poolTransform;
        
        public   static  PoolObjects    Instance
        {
            get
            {
                if (instance == null)
                {
                    // Falls back to a new instance with no configured prefabs when Resources has
                    // no PoolObjects asset.
                    instance = Resources.Load( "PoolObjects" ) as PoolObjects;
                
                    if (instance == null)
                    {
                        instance = CreateInstance<PoolObjects> ();
                        Debug.Log("Created new PoolObjects");
                    }
                }
 
                return instance;
            }
        }
        
        private         void            CreatePoolTrash()
        {
            poolGameObject = new GameObject("Pool");
            // The holder is kept across scene loads and placed at (1000, 1000, 0), away from the
            // origin.
            DontDestroyOnLoad(poolGameObject);
            poolTransform = poolGameObject.transform;
            poolTransform.position = new Vector3(1000, 1000);
        }

        public IEnumerator Init(System.Action Complete = null)
        {
            CreatePoolTrash();
            var count = 0;
            for (int i = 0; i < objects.Length; i++)
                if (objects[i] == null)
                    Debug.LogError("Object is missing");
                else
                    for (int j = 0; j < objects[i].count; j++)
                    {
                        var go = Instantiate(objects[i].gameObject);
                        go.transform.SetParent(poolTransform, Vector3.zero);
                        // Each prefab needs a component implementing IPoolable; that exact
                        // component type is what gets queued.
                        System.Type    poolableType  = go.GetComponent<IPoolable>().GetType();
                        MonoBehaviour monoBeh = go.GetComponent(poolableType) as MonoBehaviour;
                        var id = objects[i].id;
                        if(pool.ContainsKey(id))
                        {
                            if(pool[id] == null)
                                pool[id] = new Queue<MonoBehaviour>();
                        }
                        else
                            pool.Add(id, new Queue<MonoBehaviour>());
                        
                        pool[id].Enqueue(monoBeh);
                        // count is tested before it is incremented, so the coroutine yields a
                        // frame after the 1st, 11th, 21st instance and so on.
                        if((count %10) ==0)
                            yield return null;
                        count++;
                    }
            Complete.SafeInvoke();
        }
        
        /// <summary>
        /// Instantiates an unqueued copy from the first entry whose id matches and whose prefab has
        /// a component of exactly type T, not a subclass. Otherwise it warns and returns null.
        /// </summary>
        private         static T     Create<T>(string id) where T: MonoBehaviour, IPoolable
        {
            for (var i = 0; i < Instance.objects.Length; i++)
            {
                if (Instance.objects[i] == null) continue;
                if (Instance.objects[i].gameObject == null) continue;
                var t = Instance.objects[i].gameObject.GetComponent<T>();
                if (t != null && t.GetType() == typeof(T) && Instance.objects[i].id.Equals(id))
                {
                    var poolable = Instantiate(Instance.objects[i].gameObject);
                    poolable.transform.SetParent(poolTransform, Vector3.zero);
                    return poolable.GetComponent<T>();
                }
            }
            Debug.LogWarning("Prefab list not exist "+typeof(T));
            return null;
        }

        public          static void Preload<T>(string id, int count) where  T : MonoBehaviour, IPoolable
        {
            // Takes count instances and then releases them all, so the queue ends with count
            // instances. E.g. with 2 queued and count 5, Get dequeues 2 and creates 3, and all 5
            // go back.
            var list = new List<T>(count);
            for (var i = 0; i < count; i++)
            {
                list.Add(Get<T>( id, poolTransform));
            }
            for (var i = 0; i < count; i++)
            {
                if (list[i] != null)
                    Release<T>(list[i], id);
            }
        }
        
        public          static T     Get<T>(string id) where T: MonoBehaviour, IPoolable
        {
            if (!pool.ContainsKey(id))
            {
                return Create<T>(id);
            }

            if (pool[id] != null && pool[id].Count > 0)
            {
                // A dequeued item that is not a T, or whose CanUse is false, is dropped, and a
                // fresh instance is created instead.
                var poolable = pool[id].Dequeue() as T;
                if (poolable == null)
                {
                    return Create<T>(id);
                }
                return poolable.CanUse ? poolable : Create<T>(id);
            }

            return Create<T>(id);
        }
 
        public          static T     Get<T>(string id, Transform parentTransform) where T: MonoBehaviour, IPoolable
        {
            var poolable = Get<T>(id);
            if (poolable != null)
                poolable.transform.SetParent(parentTransform);
            return poolable;
        }

        public static void Release<T>(T poolableObject, string id) where T: MonoBehaviour, IPoolable
        {
            poolableObject.transform.SetParent(poolTransform, Vector3.zero, Vector3.one);
            // Queues are not checked for duplicates, so each instance must be released only once
            // per Get.
            if(pool.ContainsKey(id))
                pool[id].Enqueue(poolableObject);
            else
            {
                pool.Add(id, new Queue<MonoBehaviour>());
                pool[id].Enqueue(poolableObject);
            }
            // OnReturnToPool runs after queuing. The instance is then reparented again with local
            // position zero.
            poolableObject.OnReturnToPool();
            poolableObject.SetParent(poolTransform, Vector3.zero);
        }
    }
    
    [System.Serializable]
    public class ItemPool
    {
        /// <summary>
        /// id is the key for Get and Release, count is how many instances Init prewarms, and
        /// gameObject is the prefab.
        /// </summary>
        public          string          id;
        public          int             count;
        public          GameObject      gameObject;
    }
}
