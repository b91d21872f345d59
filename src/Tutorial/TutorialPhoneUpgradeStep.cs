/*
 * Runs a timed vibration sequence for a tutorial step. StartStep stores the completion callback,
 * then each StartVibration call takes the next vibration and pause from the front of their lists,
 * highlights the buttons while vibrating and schedules itself again until pauses run out, after
 * which the callback fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BAT.Tutorial 
{
    public class TutorialPhoneUpgradeStep : MonoBehaviour
    {
        Action _callback;
        public List<float> VibroDurations = new List<float>();
        public List<float> PauseDurations = new List<float>();
        public float EndStepOffset = 0.5f;
        public List<Animator> buttonAnimators = new List<Animator>();

        /// <summary>
        /// Must come before the final scheduled finish for the callback to run; a later call
        /// replaces the earlier callback.
        /// </summary>
        public void StartStep(Action callback)
        {
            _callback = callback;
        }

        public void StartVibration()
        {
            // Entries are removed as they are used, so the lists are consumed; an empty vibration
            // list ends the sequence without calling the callback, which also happens if pauses
            // outnumber vibrations.
            if (VibroDurations.Count == 0)
            {
                return;
            }

            float duration = VibroDurations[0];
            VibroDurations.RemoveAt(0);
            this.Vibrate(duration);
            HighlightButtons(true);
            if (PauseDurations.Count == 0)
            {
                this.InvokeAction(HighlightButtons, duration, false);
                this.InvokeAction(OnStepFinished, duration + EndStepOffset);
            }
            else
            {
                this.InvokeAction(HighlightButtons, duration, false);
                float pauseTime = PauseDurations[0];
                PauseDurations.RemoveAt(0);
                this.InvokeAction(StartVibration, pauseTime);
            }
        }

        void HighlightButtons(bool isHighlighted)
        {
            string animationName = isHighlighted ? "Pressed" : "Normal";
            foreach (var animator in buttonAnimators)
            {
                animator.Play(animationName);
            }
        }

        void OnStepFinished()
        {
            if (_callback != null)
            {
                _callback();
            }
        }
    }
}
