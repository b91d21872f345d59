using System;

namespace BAT
{
    /// <summary>
    /// A part that stays on a fighter for durationTurns turns, after waiting delay turns. A
    /// duration of 1 is instant; a part with 0 turns is not alive and is never applied.
    /// </summary>
    [Serializable]
    public class sBuff : sMagicPart
    {
        public int durationTurns = 1;
        public int delay;

        public override bool IsAlive()
        {
            return durationTurns > 0;
        }

        /// <summary>
        /// One turn passes: the delay runs down first, then the duration.
        /// </summary>
        public void MakeTurn()
        {
            if (delay > 0)
            {
                delay--;
            }
            else
            {
                durationTurns--;
            }
        }
    }
}
