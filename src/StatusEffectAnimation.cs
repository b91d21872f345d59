/*
 * Drives a status effect's visual through timed states. Show starts an intro whose end time Update
 * checks each frame; the effect then idles (permanent) or goes straight into its outro (one-time).
 * Hide plays the outro, then deactivates the object and raises Hidden. Durations are divided by
 * TimeManager's AnimationSpeed, and each frame the object is moved onto its character's head, body
 * or root.
 */
using System;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// The visual of a status effect (or "dot") on a fighter: an intro, then an idle loop while the
    /// effect lasts (permanent) or nothing (one-time), and an outro when it ends.
    /// </summary>
    public class StatusEffectAnimation : MonoBehaviour
    {
        public string StatusEffect;
        public TypeOfBattleAnimation AnimationType = TypeOfBattleAnimation.permanent;
        public TypeOfStatusEffectPosition Position = TypeOfStatusEffectPosition.head;
        public float IntroDuration = 0.6f;
        public float OutroDuration = 0.3f;

        /// <summary>
        /// Raised when the outro ends, or at once when the outro is skipped; HideIdle never raises
        /// it.
        /// </summary>
        public Action<StatusEffectAnimation> Hidden;
        public Action<StatusEffectAnimation> IntroFinished;

        /// <summary>
        /// Time.time at which the current Intro or Outro ends; Update compares against it each
        /// frame.
        /// </summary>
        private float _stateEnd;

        public BattleCharacter Character { get; set; }
        public bool IsPermanent => AnimationType == TypeOfBattleAnimation.permanent;
        public TypeOfAnimationState State { get; private set; }

        public void Show()
        {
            gameObject.SetActive(true);
            Follow();
            // With the effects hidden nothing is seen, so there is no intro to wait for.
            if (!gameObject.activeInHierarchy)
            {
                EndIntro();
                return;
            }
            SetState(TypeOfAnimationState.Intro, IntroDuration);
        }

        public void ShowIdle()
        {
            gameObject.SetActive(true);
            Follow();
            State = TypeOfAnimationState.Idle;
        }

        public void Hide()
        {
            // A second Hide during or after the outro would restart the timer and raise Hidden
            // twice, so it is ignored.
            if (State == TypeOfAnimationState.Hidden || State == TypeOfAnimationState.Outro)
                return;
            // Update does not run while the object is inactive in the hierarchy, so the outro
            // would never end; finishing here still raises Hidden.
            if (!gameObject.activeInHierarchy)
            {
                EndOutro();
                return;
            }
            SetState(TypeOfAnimationState.Outro, OutroDuration);
        }

        /// <summary>
        /// Hides at once without reporting it (temporary hiding, or clearing a dead fighter).
        /// </summary>
        public void HideIdle()
        {
            State = TypeOfAnimationState.Hidden;
            gameObject.SetActive(false);
        }

        private void Update()
        {
            Follow();
            if (Time.time < _stateEnd)
                return;

            if (State == TypeOfAnimationState.Intro)
                EndIntro();
            else if (State == TypeOfAnimationState.Outro)
                EndOutro();
        }

        private void EndIntro()
        {
            // A one-time effect becomes Active so that the Hide below passes its guard and plays
            // the outro.
            State = IsPermanent ? TypeOfAnimationState.Idle : TypeOfAnimationState.Active;
            IntroFinished?.Invoke(this);
            if (!IsPermanent)
                Hide();
        }

        private void EndOutro()
        {
            State = TypeOfAnimationState.Hidden;
            gameObject.SetActive(false);
            Hidden?.Invoke(this);
        }

        private void SetState(TypeOfAnimationState state, float duration)
        {
            State = state;
            // Example: an outro of 0.3 s at speed 2 ends 0.15 s later. Time.time is scaled game
            // time, so a pause also holds the timer.
            _stateEnd = Time.time + duration / Singleton<TimeManager>.Instance.AnimationSpeed;
        }

        private void Follow()
        {
            if (Character == null)
                return;
            switch (Position)
            {
                case TypeOfStatusEffectPosition.head:
                    // Falls back to the character's root when the anchor is missing.
                    transform.position = Character.Head != null ? Character.Head.position : Character.Transf.position;
                    break;
                case TypeOfStatusEffectPosition.body:
                    transform.position = Character.Body != null ? Character.Body.position : Character.Transf.position;
                    break;
                default:
                    transform.position = Character.Transf.position;
                    break;
            }
        }
    }
}
