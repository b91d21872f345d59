using System;

namespace BAT
{
    /// <summary>
    /// A spell part that competes for the spell's priority and is aimed at a TypeOfTarget.
    /// </summary>
    [Serializable]
    public class sMagicPart : sLeveled
    {
        public int priority;
        public string target;
        /// <summary>
        /// Chance that the part takes effect when cast; 1 always lands.
        /// </summary>
        public float chance = 1f;

        public virtual bool IsPositive()
        {
            return true;
        }

        public virtual bool IsAlive()
        {
            return true;
        }

        public bool IsProc()
        {
            return chance >= 1f || UnityEngine.Random.value < chance;
        }
    }
}
