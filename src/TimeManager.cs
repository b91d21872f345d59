/*
 * Pauses by saving the current time scale and setting it to 0. Debug controls double or halve the
 * scale within 0.25 to 8 without undoing a pause. The animation speed is loaded lazily from
 * DataStorage and each change is written back.
 */
using BAT.Crypto;
using UnityEngine;

namespace BAT
{
    /// <summary>
    /// Game pause (time scale 0), the debug time scale, and the battle animation speed (1 normal,
    /// 2 fast), which is kept between sessions.
    /// </summary>
    public class TimeManager : Singleton<TimeManager>
    {
        private const string ANIMATION_SPEED_KEY = "AnimationSpeed";
        private const float MIN_TIME_SCALE = 0.25f;
        private const float MAX_TIME_SCALE = 8f;

        private float _scaleBeforePause = 1f;
        /// <summary>
        /// -1 marks the speed as not loaded; any value at or below 0 makes the getter load it, with
        /// a default of 1.
        /// </summary>
        private float _animationSpeed = -1f;

        public bool IsPause { get; private set; }

        public float AnimationSpeed
        {
            get
            {
                if (_animationSpeed <= 0f)
                {
                    _animationSpeed = DataStorage.GetValue(ANIMATION_SPEED_KEY, 1f);
                }
                return _animationSpeed;
            }
            set
            {
                _animationSpeed = value;
                DataStorage.SetValue(ANIMATION_SPEED_KEY, value);
            }
        }

        public void SetPause()
        {
            if (IsPause) return;
            IsPause = true;
            // Saved so that ResetPause restores the scale in effect before pausing.
            _scaleBeforePause = Time.timeScale;
            Time.timeScale = 0f;
        }

        public void ResetPause()
        {
            if (!IsPause) return;
            IsPause = false;
            Time.timeScale = _scaleBeforePause;
        }

        public void IncreaseTimeScale()
        {
            SetTimeScale(CurrentScale * 2f);
        }

        public void DecreaseTimeScale()
        {
            SetTimeScale(CurrentScale / 2f);
        }

        /// <summary>
        /// While paused, timeScale is 0 and doubling it would stay 0, so the saved scale is used.
        /// </summary>
        private float CurrentScale => IsPause ? _scaleBeforePause : Time.timeScale;

        /// <summary>
        /// While paused the new scale waits until the pause ends.
        /// </summary>
        private void SetTimeScale(float scale)
        {
            // Example: at 8, Increase gives 16, which is clamped back to 8; at 0.25, Decrease
            // gives 0.125, clamped to 0.25.
            scale = Mathf.Clamp(scale, MIN_TIME_SCALE, MAX_TIME_SCALE);
            if (IsPause)
            {
                _scaleBeforePause = scale;
            }
            else
            {
                Time.timeScale = scale;
            }
        }
    }
}
