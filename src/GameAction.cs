using System;

namespace BAT
{
    /// <summary>
    /// A timed battle action that reports its end through the callback.
    /// </summary>
    public abstract class GameAction
    {
        protected readonly Action callback;
        protected readonly float duration;

        protected GameAction(Action callback, float duration)
        {
            this.callback = callback;
            this.duration = duration;
        }
    }
}
