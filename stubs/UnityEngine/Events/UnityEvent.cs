// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): parameterless listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private List<UnityAction> calls;

        public void AddListener(UnityAction call)
        {
            (calls ?? (calls = new List<UnityAction>())).Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            if (calls != null)
                calls.Remove(call);
        }

        /// <summary>Calls the listeners present when the call starts, in the order they were added.</summary>
        public void Invoke()
        {
            if (calls == null)
                return;
            foreach (var call in calls.ToArray())
                call();
        }
    }
}
