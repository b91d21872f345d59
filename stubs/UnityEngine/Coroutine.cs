// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine, stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private Func<bool> waitUntil;
        private int readyFrame;
        internal bool endOfFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool IsReady(bool atEndOfFrame)
        {
            if (done || endOfFrame != atEndOfFrame || (!atEndOfFrame && Time.frameCount < readyFrame))
            {
                return false;
            }
            return waitUntil == null || waitUntil();
        }

        /// <summary>Runs the coroutine until its next yield that waits.</summary>
        internal void Step()
        {
            waitUntil = null;
            endOfFrame = false;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                Wait(yielded);
                return;
            }
            done = true;
        }

        private void Wait(object yielded)
        {
            readyFrame = Time.frameCount + (Engine.InFrame ? 1 : 0);
            switch (yielded)
            {
                case WaitForSeconds w:
                    float until = Time.time + w.seconds;
                    waitUntil = () => Time.time >= until;
                    break;
                case WaitForEndOfFrame _:
                    endOfFrame = true;
                    break;
                case Coroutine c:
                    waitUntil = () => c.done;
                    break;
                case AsyncOperation op:
                    waitUntil = () => op.isDone;
                    break;
                case CustomYieldInstruction cy:
                    waitUntil = () => !cy.keepWaiting;
                    break;
            }
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }
    }
}
