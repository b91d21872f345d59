using UnityEngine;

namespace BAT.Host
{
    /// <summary>
    /// An Animator whose controller starts in a state with animation events: each time it is enabled it plays
    /// that state, as the engine enters the default state. Found by GetComponent&lt;Animator&gt;.
    /// </summary>
    public class StartStateAnimator : Animator
    {
        public string StartState;

        void OnEnable()
        {
            Play(StartState);
        }

        /// <summary>Sets the start state of the object's animator and whether it starts enabled.</summary>
        public static void Set(GameObject go, string state, bool enabled)
        {
            StartStateAnimator animator = go.GetComponent<StartStateAnimator>();
            animator.StartState = state;
            animator.enabled = enabled;
        }
    }
}
