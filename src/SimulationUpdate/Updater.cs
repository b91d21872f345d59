/*
 * Lazily created singleton that owns every scheduled Invoke. Each Invoke gets its own UpdateItem
 * component on the Updater's GameObject, tracked in a dictionary so it can be rescheduled or
 * removed. Callers go through Instance, and Awake builds the dictionary before any Add.
 */
using UnityEngine;
using SimulationUpdate;
using System;
using System.Collections.Generic;
using System.IO;

namespace SimulationUpdate
{
    public class Updater : MonoBehaviour
    {
        private static Updater instance;

        private Dictionary<Invoke, UpdateItem> invokes;
        private List<Invoke> invokesToUpdate;

        /// <summary>
        /// Looks for an existing Updater in the scene, or else creates a _Updater GameObject. Awake
        /// runs during that creation, so Init has already happened when the getter returns.
        /// </summary>
        public static Updater Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<Updater>();
                    if (instance == null)
                    {
                        instance = new GameObject("_Updater", typeof(Updater)).GetComponent<Updater>();
                    }
                }
                return instance;
            }
        }

        public Invoke AddInvoke(Function function, DateTime stamp, float delay = -1)
        {
            Invoke invoke = new Invoke(function, stamp, delay);
            Add(invoke);
            return invoke;
        }

        /// <summary>
        /// time is in seconds from now. If delay is also given it wins, so AddInvoke(f, 2, 500)
        /// fires after half a second, not two.
        /// </summary>
        public Invoke AddInvoke(Function function, float time, float delay = -1)
        {
            Invoke invoke = new Invoke(function, System.DateTime.UtcNow.AddSeconds(time), delay);
            Add(invoke);
            return invoke;
        }

        protected void Init()
        {
            invokes = new Dictionary<Invoke, UpdateItem>();
            invokesToUpdate = new List<Invoke>();
        }

        protected void Add(Invoke invoke)
        {
            UpdateItem updateItem = gameObject.AddComponent<UpdateItem>();
            updateItem.Create(invoke);
            invokes.Add(invoke, updateItem);
        }

        /// <summary>
        /// Unknown or already removed invokes are ignored, here and in RemoveInvoke.
        /// </summary>
        public void ChangeTimeStamp(Invoke invoke, DateTime stamp)
        {
            if (invokes.ContainsKey(invoke))
            {
                invokes[invoke].SetDate(stamp);
            }
        }

        public void RemoveInvoke(Invoke invoke)
        {
            if (invokes.ContainsKey(invoke))
            {
                // Destroying the UpdateItem component also stops its waiting coroutine.
                Destroy(invokes[invoke]);
                invokes.Remove(invoke);
            }
        }

        public void ClearData()
        {
            invokesToUpdate.Clear();

            foreach (var entry in invokes)
            {
                Destroy(entry.Value);
            }
            invokes.Clear();
            // Clearing the static reference makes the next Instance lookup search the scene again.
            instance = null;
		}

		void Awake()
		{
            // A second Updater removes its whole GameObject, which keeps the first one as the
            // single instance.
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
			Init();
		}
	}

}
