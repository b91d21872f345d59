// Stand-in for UnityEngine.Events.UnityEvent<T0> (Unity engine): one-argument listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> calls;

        public void AddListener(UnityAction<T0> call)
        {
            (calls ?? (calls = new List<UnityAction<T0>>())).Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            if (calls != null)
                calls.Remove(call);
        }

        /// <summary>Calls the listeners present when the call starts, in the order they were added.</summary>
        public void Invoke(T0 arg0)
        {
            if (calls == null)
                return;
            foreach (var call in calls.ToArray())
                call(arg0);
        }
    }
}
