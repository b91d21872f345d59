// Stand-in-only part of the Unity engine: the frame loop, object lifetime and message order (Awake, OnEnable, Start, Update, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Does what the engine's player loop does. The host and the tests drive it: <see cref="Frame"/> runs one
    /// frame of <see cref="FrameStep"/> simulated seconds; nothing waits on the wall clock.
    /// </summary>
    public static class Engine
    {
        private sealed class Timer
        {
            public float at;
            public Action action;
        }

        /// <summary>Unscaled length of one frame, in seconds.</summary>
        public static float FrameStep = 1f / 30f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static readonly List<Action> deferred = new List<Action>();
        private static int building;

        /// <summary>True while <see cref="Frame"/> runs.</summary>
        public static bool InFrame { get; private set; }

        /// <summary>Set once <see cref="Quit"/> (or Application.Quit) has run.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Runs one frame: Start, Update, delayed destroys, coroutines, LateUpdate, end of frame, destroys; then advances Time.</summary>
        public static void Frame()
        {
            InFrame = true;
            try
            {
                behaviours.RemoveAll(b => b.m_Destroyed);
                // Asynchronous loads are integrated first, as the engine does, so an operation
                // started in one frame is done when the next frame's scripts run.
                foreach (AsyncOperation op in operations.ToArray())
                {
                    if (op.step())
                    {
                        operations.Remove(op);
                        op.Finish();
                    }
                }
                foreach (Behaviour b in pendingStart.ToArray())
                {
                    if (b.m_Destroyed)
                    {
                        pendingStart.Remove(b);
                    }
                    else if (!b.started && b.enableCalled && b.gameObject.Live)
                    {
                        b.started = true;
                        pendingStart.Remove(b);
                        Messages.Send(b, "Start");
                    }
                }
                // Unlike Unity's player loop, a frame here runs no FixedUpdate and no physics
                // step, so behaviours get only Start, Update and LateUpdate from it.
                SendToStarted("Update");
                foreach (Timer t in timers.ToArray())
                {
                    if (Time.time >= t.at && timers.Remove(t))
                    {
                        t.action();
                    }
                }
                StepCoroutines(false);
                SendToStarted("LateUpdate");
                StepCoroutines(true);
                DestroyPending();
                while (deferred.Count > 0)
                {
                    Action action = deferred[0];
                    deferred.RemoveAt(0);
                    action();
                    DestroyPending();
                }
            }
            finally
            {
                InFrame = false;
            }
            Time.Advance();
        }

        /// <summary>Runs frames for that much unscaled simulated time.</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameStep * 0.5f;
            while (Time.unscaledTime < end && !HasQuit)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until <paramref name="done"/> answers true (returns true) or the time is up (returns false).</summary>
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!done())
            {
                if (Time.unscaledTime >= end || HasQuit)
                {
                    return false;
                }
                Frame();
            }
            return true;
        }

        /// <summary>Destroys every object and clears scenes, caches, Time and the PlayerPrefs cache. Registered recipes stay.</summary>
        public static void Reset()
        {
            building = 0;
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            timers.Clear();
            toDestroy.Clear();
            operations.Clear();
            deferred.Clear();
            SceneManager.Reset();
            Resources.Reset();
            Animator.Reset();
            PlayerPrefs.Reset();
            Time.Reset();
            Random.Reset();
            HasQuit = false;
        }

        /// <summary>Raises OnApplicationQuit, as the engine does when the application ends.</summary>
        public static void Quit()
        {
            // Unlike Unity on exit, only OnApplicationQuit is sent: no object is disabled or
            // destroyed, and Frame still runs if called, while Run and RunUntil stop once HasQuit
            // is set.
            SendToAll("OnApplicationQuit");
            HasQuit = true;
        }

        /// <summary>Raises OnApplicationFocus and OnApplicationPause, as when the app goes to the background or comes back.</summary>
        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationFocus", !paused);
            SendToAll("OnApplicationPause", paused);
        }

        private static void SendToAll(string message, params object[] args)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!b.m_Destroyed && !b.gameObject.asset)
                {
                    Messages.Send(b, message, args);
                }
            }
        }

        private static void SendToStarted(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (b.started && b.enabled && !b.m_Destroyed && b.gameObject.Live && Messages.Has(b, message))
                {
                    Messages.Send(b, message);
                }
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.m_Destroyed || !c.owner.gameObject.Live)
                {
                    c.Stop();
                }
                else if (c.IsReady(endOfFrame))
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void DestroyPending()
        {
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        /// <summary>Runs the action at the end of the current frame, or now when no frame runs.</summary>
        internal static void Defer(Action action)
        {
            if (InFrame)
            {
                deferred.Add(action);
            }
            else
            {
                action();
            }
        }

        internal static void AddOperation(AsyncOperation op) => operations.Add(op);

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> Objects() => objects.ToArray();

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.Live)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        /// <summary>Builds objects without messages; afterwards the built roots that are active get Awake and OnEnable.</summary>
        internal static T Build<T>(Func<T> build, Func<T, IEnumerable<GameObject>> roots)
        {
            building++;
            T result;
            try
            {
                result = build();
            }
            finally
            {
                building--;
            }
            if (building == 0)
            {
                foreach (GameObject go in roots(result))
                {
                    Activate(go);
                }
            }
            return result;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b)
            {
                behaviours.Add(b);
                if (building == 0)
                {
                    WakeAndEnable(b);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (building > 0 || b.gameObject == null || !b.gameObject.Live)
            {
                return;
            }
            if (b.enabled)
            {
                WakeAndEnable(b);
            }
            else if (b.enableCalled)
            {
                b.enableCalled = false;
                Messages.Send(b, "OnDisable");
            }
        }

        internal static void LiveChanged(GameObject go, bool was)
        {
            if (building > 0)
            {
                return;
            }
            bool now = go.Live;
            if (!was && now)
            {
                Activate(go);
            }
            else if (was && !now)
            {
                Deactivate(go);
            }
        }

        private static void Activate(GameObject go)
        {
            if (!go.Live)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    WakeAndEnable(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        private static void WakeAndEnable(Behaviour b)
        {
            if (b.m_Destroyed || !b.gameObject.Live)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Send(b, "Awake");
            }
            if (b.enabled && !b.enableCalled && !b.m_Destroyed && b.gameObject.Live)
            {
                b.enableCalled = true;
                Messages.Send(b, "OnEnable");
                if (!b.started && !pendingStart.Contains(b))
                {
                    pendingStart.Add(b);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    StopCoroutines(b, x => true);
                    if (b.enableCalled)
                    {
                        b.enableCalled = false;
                        Messages.Send(b, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!Object.IsNull(obj) && !toDestroy.Contains(obj))
            {
                toDestroy.Add(obj);
            }
        }

        /// <summary>Destroys now: OnDisable, then OnDestroy for what was awoken, children included.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.Live)
                {
                    Deactivate(go);
                }
                SendOnDestroy(go);
                MarkDestroyed(go);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is Behaviour b)
                {
                    StopCoroutines(b, x => true);
                    if (b.enableCalled)
                    {
                        b.enableCalled = false;
                        Messages.Send(b, "OnDisable");
                    }
                    if (b.awoken)
                    {
                        Messages.Send(b, "OnDestroy");
                    }
                }
                c.m_Destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else if (!(obj is Component))
            {
                obj.m_Destroyed = true;
            }
        }

        private static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is Behaviour b && b.awoken && !b.m_Destroyed)
                {
                    Messages.Send(b, "OnDestroy");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                SendOnDestroy(child.gameObject);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
            foreach (Component c in go.components)
            {
                if (c is Behaviour b)
                {
                    StopCoroutines(b, x => true);
                }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(Behaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, owner) && which(c))
                {
                    c.Stop();
                }
            }
        }

        internal static void Schedule(float delay, Action action)
            => timers.Add(new Timer { at = Time.time + delay, action = action });
    }
}
