/*
 * Tracks the characters whose revive animations are playing, hooks each one's
 * WhiteSetter.ReviveAnimCallback, and calls the stored callback when the last of them reports
 * back. An empty list calls it at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Waits until every character's revive animation (started by
    /// BattleCharacter.StartReviveAnimation) has ended, then calls back once.
    /// </summary>
    public class ReviveAnimationsController : Singleton<ReviveAnimationsController>
    {
        private readonly List<BattleCharacter> _playing = new List<BattleCharacter>();
        private Action _callback;

        public void Animate(List<BattleCharacter> characters, Action callback)
        {
            _callback = callback;
            foreach (var character in characters)
            {
                var revived = character;
                _playing.Add(revived);
                revived.WhiteSetter.ReviveAnimCallback = () => OnRevived(revived);
            }

            if (_playing.Count == 0)
                Finish();
        }

        private void OnRevived(BattleCharacter character)
        {
            // The hook is unset so that a later animation end does not reach this controller
            // again.
            character.WhiteSetter.ReviveAnimCallback = null;
            _playing.Remove(character);
            if (_playing.Count == 0)
                Finish();
        }

        private void Finish()
        {
            // The callback is cleared before it is invoked, so a callback that starts another
            // Animate keeps its new callback.
            var callback = _callback;
            _callback = null;
            callback?.Invoke();
        }
    }
}
