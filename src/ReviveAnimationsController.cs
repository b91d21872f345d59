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
        /// <summary>
        /// Longest a revive animation may take; characters still playing then count as done.
        /// </summary>
        public float MaxDuration = 3f;

        private readonly List<BattleCharacter> _playing = new List<BattleCharacter>();
        private Action _callback;
        private float _deadline;

        public void Animate(List<BattleCharacter> characters, Action callback)
        {
            ClearPlaying();
            _callback = callback;
            foreach (var character in characters)
            {
                if (character == null || _playing.Contains(character))
                    continue;
                var revived = character;
                _playing.Add(revived);
                revived.WhiteSetter.ReviveAnimCallback = () => OnRevived(revived);
            }

            _deadline = Time.time + MaxDuration / Singleton<TimeManager>.Instance.AnimationSpeed;
            if (_playing.Count == 0)
                Finish();
        }

        private void OnRevived(BattleCharacter character)
        {
            character.WhiteSetter.ReviveAnimCallback = null;
            _playing.Remove(character);
            if (_playing.Count == 0)
                Finish();
        }

        private void Update()
        {
            if (_callback != null && Time.time > _deadline)
            {
                ClearPlaying();
                Finish();
            }
        }

        private void ClearPlaying()
        {
            foreach (var character in _playing)
            {
                if (character != null)
                    character.WhiteSetter.ReviveAnimCallback = null;
            }
            _playing.Clear();
        }

        private void Finish()
        {
            var callback = _callback;
            _callback = null;
            callback?.Invoke();
        }
    }
}
