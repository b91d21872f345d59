/*
 * Runs whatever Callback is assigned when the animation state finishes, and does nothing when none
 * is set.
 */
using UnityEngine;
using System;

namespace BAT
{
    public class AnimationStateFinish : MonoBehaviour
    {
        public Action Callback;

        public void StateFinished()
        {
            if (Callback != null)
            {
                Callback();
            }
        }
    }
}
