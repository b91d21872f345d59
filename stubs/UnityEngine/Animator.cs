// Stand-in for UnityEngine.Animator (Unity engine): plays no animation, but fires each state's animation events.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Play and SetTrigger look the state or trigger up in Assets/Resources/AnimationEvents.json
    /// (<c>{"state": ["MethodA", "MethodB"]}</c>) and call those methods over the following frames, one every
    /// <see cref="EventInterval"/> animator seconds, on every MonoBehaviour of this GameObject that has them.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>Animator time between two events of a clip.</summary>
        public static float EventInterval = 0.2f;
        private static Dictionary<string, List<string>> events;
        private readonly List<string> pending = new List<string>();
        private float untilNext;

        public float speed { get; set; } = 1f;

        public bool fireEvents { get; set; } = true;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // A disabled Animator on an active object keeps the state and plays it once enabled.
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Animator is not playing: '" + name + "' is inactive.");
                return;
            }
            pending.Clear();
            if (Events().TryGetValue(stateName, out List<string> methods))
            {
                pending.AddRange(methods);
                untilNext = EventInterval;
            }
        }

        public void SetTrigger(string name) => Play(name);

        private void Update()
        {
            if (pending.Count == 0)
            {
                return;
            }
            untilNext -= Time.deltaTime * speed;
            while (pending.Count > 0 && untilNext <= 0f)
            {
                string method = pending[0];
                pending.RemoveAt(0);
                untilNext += EventInterval;
                if (fireEvents)
                {
                    Fire(method);
                }
            }
        }

        private void Fire(string method)
        {
            bool received = false;
            foreach (Component c in gameObject.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m = Messages.Find(c.GetType(), method, 0) ?? Messages.Find(c.GetType(), method, 1);
                if (m == null)
                {
                    continue;
                }
                received = true;
                object[] args = new object[m.GetParameters().Length];
                if (args.Length == 1)
                {
                    System.Type parameterType = m.GetParameters()[0].ParameterType;
                    args[0] = parameterType == typeof(string) ? "" : parameterType.IsValueType ? System.Activator.CreateInstance(parameterType) : null;
                }
                Messages.Call(c, m, args);
            }
            if (!received)
            {
                Debug.LogError("'" + name + "' AnimationEvent '" + method + "' has no receiver!");
            }
        }

        private static Dictionary<string, List<string>> Events()
        {
            if (events == null)
            {
                string file = Path.Combine(Application.dataPath, "Resources", "AnimationEvents.json");
                events = File.Exists(file)
                    ? JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(File.ReadAllText(file)) ?? new Dictionary<string, List<string>>()
                    : new Dictionary<string, List<string>>();
            }
            return events;
        }

        internal static void Reset() => events = null;
    }
}
