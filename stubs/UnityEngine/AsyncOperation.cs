// Stand-in for UnityEngine.AsyncOperation (Unity engine): an operation finished by the frame loop over later frames.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>Advances the operation once a frame; returns true when it has finished.</summary>
        internal Func<bool> step;

        public bool isDone { get; private set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
